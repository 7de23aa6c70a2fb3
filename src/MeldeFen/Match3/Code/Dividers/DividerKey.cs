/*
 * Key for the edge between two grid points, treating the pair as unordered. Equals accepts either
 * order, and GetHashCode orders the points by their coordinates before combining.
 */
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Dividers
{
    public struct DividerKey
    {
        private readonly RectPoint _point1;
        private readonly RectPoint _point2;

        public DividerKey(RectPoint point1, RectPoint point2)
        {
            _point1 = point1;
            _point2 = point2;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            var key = (DividerKey) obj;

            return key._point1.Equals(_point1) && key._point2.Equals(_point2) ||
                   key._point1.Equals(_point2) && key._point2.Equals(_point1);
        }

        public override int GetHashCode()
        {
            // For neighbours in one row or column, both orders pick the same first point:
            // (2,3),(2,4) and (2,4),(2,3) both take (2,4).
            bool swapped = _point1.X > _point2.X || _point1.Y > _point2.Y;
            RectPoint first = swapped ? _point1 : _point2;
            RectPoint second = swapped ? _point2 : _point1;
            
            return first.GetHashCode() * 397 ^ second.GetHashCode();
        }
    }
}
