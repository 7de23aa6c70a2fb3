using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.MonoView
{
	/// <summary>
	/// A singleton created on first use: the object already in the scene, or a new GameObject
	/// holding T. Instance is set before Setup runs, so Setup may reach code that reads Instance
	/// again.
	/// </summary>
	public abstract class AbstractLazySingleton<T> : MonoBehaviour where T : AbstractLazySingleton<T>
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					var found = (T) FindObjectOfType(typeof(T));
					if (found == null)
					{
						found = new GameObject(typeof(T).Name).AddComponent<T>();
					}
					found.Init();
				}

				return _instance;
			}
		}

		protected virtual void Awake()
		{
			Init();
		}

		private void Init()
		{
			// Awake and the first read of Instance both come here; Setup runs once.
			if (_instance == this)
				return;
			_instance = (T) this;
			Setup();
		}

		protected virtual void Setup()
		{
		}
	}
}
