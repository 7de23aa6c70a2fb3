using UnityEngine;

namespace Assets.Scripts.Grid
{
	public static class GridBuilderUtils
	{
		/// <summary>
		/// The screen position as a point in root's own space, the space the board map lays the
		/// cells out in under root, so map[result] is the cell under the pointer.
		/// </summary>
		public static Vector3 ScreenToWorld(GameObject root, Vector3 screenPosition)
		{
			Vector3 world = Camera.main.ScreenToWorldPoint(screenPosition);
			return root.transform.InverseTransformPoint(world);
		}
	}
}
