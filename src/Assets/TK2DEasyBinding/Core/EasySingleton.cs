using UnityEngine;

namespace Assets.TK2DEasyBinding.Core
{
	public class EasySingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T instance;

		/**
		 * Return the instance of the singleton with coresponding type from the scene.
		 */
		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					// The instance is looked up once and cached. When none exists, an error is
					// logged and null is returned.
					instance = (T)FindObjectOfType(typeof(T));
					if (instance == null)
					{
						Debug.LogError("An instance of " + typeof(T) + " is needed in the scene, but there is none.");
					}
				}

				return instance;
			}
		}
	}
}
