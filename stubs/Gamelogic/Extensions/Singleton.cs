// Stand-in for Gamelogic Extensions' Singleton: a behaviour of which the scene holds one. Instance
// finds the active object of type T, keeps it, and finds it again once the kept one is destroyed.
using UnityEngine;

namespace Gamelogic.Extensions
{
	public class Singleton<T> : GLMonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		/// <summary>The active T in the scene, or null when there is none.</summary>
		public static T Instance
		{
			get
			{
				// A destroyed object compares equal to null.
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}

				return instance;
			}
		}
	}
}
