using UnityEngine;

namespace Items.Common
{
	/// <summary>
	/// One row of an ItemsController list.
	/// </summary>
	public class ItemController : MonoBehaviour
	{
	}
}
