using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.MonoView
{
	/// <summary>
	/// One view of type T: the cached one (inactive views included), else the active one in the
	/// scene. A second view of the same type that wakes while the first lives destroys itself.
	/// </summary>
	public abstract class AbstractMonoView<T> : MonoAchetype where T : MonoAchetype
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = (T) FindObjectOfType(typeof(T));
				}

				return _instance;
			}
		}

		public override void CacheInstance()
		{
			if (_instance == null)
			{
				_instance = this as T;
			}
		}

		protected virtual void Awake()
		{
			CacheInstance();
			if (_instance != this)
			{
				Destroy(gameObject);
				return;
			}

			OnCreated();
		}

		protected virtual void OnCreated()
		{
		}
	}
}
