/*
 * Generic base for singletons that survive scene loads and own one child view. Awake keeps the
 * first instance and destroys the game object of any later one. Setup reuses a child named
 * ViewName, or loads that view from the Core resources folder, parents it and calls OnSetupDone.
 */
using UnityEngine;

namespace Fx
{
	public abstract class AbstractHolder<T> : MonoBehaviour  where T : Component
	{
		protected Transform _childTransform;

		private static T _instance;
		
		protected abstract void OnSetupDone();
		protected abstract string ViewName { get; }
		
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = (FindObjectOfType(typeof(T)) as T) ??
					            new GameObject(typeof(T).Name).AddComponent<T>();
				}

				return _instance;
			}
		}

		private void Awake()
		{
			if (_instance == null)
			{
				_instance = this as T;
			}
			else if (_instance != this)
			{
				Destroy(gameObject);
				return;
			}

			Setup();
		}

		private void Setup()
		{
			if (_childTransform == null)
			{
				_childTransform = transform.Find(ViewName);
			}

			if (_childTransform == null)
			{
				var view = (GameObject) Instantiate(Resources.Load("Core/" + ViewName));
				view.name = ViewName;
				_childTransform = view.transform;
				view.transform.parent = transform;
				// Runs only when the view was created here, not when a child with that name
				// already existed.
				OnSetupDone();
			}
			
			DontDestroyOnLoad(gameObject);
		}

	}
}
