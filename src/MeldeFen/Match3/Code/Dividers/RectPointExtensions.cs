/*
 * Maps the four unit directions to distinct single-bit values: North 1, South 2, East 4, West 8.
 * Any other point gives 0.
 */
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Dividers
{
    public static class RectPointExtensions
    {
        public static int GetInt(this RectPoint point)
        {
            if (point.Equals(RectPoint.North))
            {
                return 1;
            }
            if (point.Equals(RectPoint.South))
            {
                return 2;
            }
            if (point.Equals(RectPoint.East))
            {
                return 4;
            }
            if (point.Equals(RectPoint.West))
            {
                return 8;
            }
            return 0;
        }
    }
}
