// Stand-in for Gamelogic Extensions' GLMonoBehaviour: the MonoBehaviour base of Gamelogic's
// behaviours. The game calls GLMonoBehaviour.Instantiate(prefab), which is UnityEngine.Object's.
using UnityEngine;

namespace Gamelogic.Extensions
{
	public class GLMonoBehaviour : MonoBehaviour
	{
	}
}
