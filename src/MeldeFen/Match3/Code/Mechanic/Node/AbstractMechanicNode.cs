/*
 * Lazily provides one shared node per type T; the static field is per closed generic type, so each
 * node class has its own. Instance first searches the scene. Failing that, it loads a prefab from
 * Resources, trying Control.NodesFolder, then "Mechanics/", then the bare type name. It
 * instantiates the prefab under "M3/MECHANICS" and calls OnMechanicLoaded once for each lookup
 * that fills the cache.
 */
using System.Diagnostics;
using Gamelogic.Extensions;
using Debug = UnityEngine.Debug;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public abstract class AbstractMechanicNode<T> : AbstractMechanicBehaviour where T : AbstractMechanicBehaviour
	{
		private static T _instance;

		protected AbstractMechanicNode()
		{}

		protected virtual void OnMechanicLoaded()
		{}

		public static T Instance
		{
			get
			{
				// Unity's null check also treats a destroyed instance as null, so that instance is
				// looked up again.
				if (_instance == null)
				{
					var objName = typeof(T).Name;
					_instance = FindObjectOfType(typeof(T)) as T;

					if (_instance == null)
					{
						var instName = "[" + objName + "]*mono";
						UnityEngine.Object instProto = null;
                        if (Singleton<M3Core>.Instance.Control != null)
						{
							instProto = UnityEngine.Resources.Load(Singleton<M3Core>.Instance.Control.NodesFolder + "/" + objName);
						}
						if (instProto == null)
						{
							instProto = UnityEngine.Resources.Load("Mechanics/" + objName);
						    if (instProto == null)
						    {
                                instProto = UnityEngine.Resources.Load(objName);
						    }
						}
						if (instProto == null)
						{
							Debug.LogError("No such view in Resources directory: " + objName);
							// Failures log and return null without caching anything, so the next
							// access tries again.
							return null;
						}
						var go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(instProto);
						go.transform.parent = UnityEngine.GameObject.Find("M3/MECHANICS").transform;
						go.name = instName;
						_instance = go.GetComponent<T>();
						
						if (_instance == null)
						{
							Debug.LogError("No ViewHandler component attached to the view: " + objName);
							return null;
						}
					}


					if (_instance is AbstractMechanicNode<T> node)
					{
						node.OnMechanicLoaded();
					}
				}
				return _instance;
			}
		}
	}
}
