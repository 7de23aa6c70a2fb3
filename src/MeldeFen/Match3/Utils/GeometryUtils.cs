using UnityEngine;

namespace MeldeFen.Match3.Utils
{
    public static class GeometryUtils
    {
        /// <summary>
        /// The screen as a rectangle around the origin, in the camera's units (one a pixel), so a
        /// grid aligned to its middle sits in the centre of its parent.
        /// </summary>
        public static Rect ScreenRect
        {
            get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height); }
        }
    }
}
