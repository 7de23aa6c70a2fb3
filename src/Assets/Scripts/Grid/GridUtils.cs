/*
 * Returns the tk2d camera's native resolution as a rectangle centred on the origin. For example,
 * 1024x768 gives x=-512, y=-384. GridBuilder aligns the board inside it.
 */
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public static class GridUtils
	{
		public static Rect ScreenRect
		{
			get
			{
				float x = - tk2dCamera.Instance.nativeResolutionWidth / 2f;
				float y = - tk2dCamera.Instance.nativeResolutionHeight / 2f;

				float width = tk2dCamera.Instance.nativeResolutionWidth;
				float height = tk2dCamera.Instance.nativeResolutionHeight;

				return new Rect(x, y, width, height);
			}
		}
	}
}
