/*
 * Marker component: EasyBinding registers the bindings under each active marked object on Awake.
 */
using UnityEngine;


namespace Assets.TK2DEasyBinding.Core
{
	public class EasyBindingRoot : MonoBehaviour
	{
		
	}
}
