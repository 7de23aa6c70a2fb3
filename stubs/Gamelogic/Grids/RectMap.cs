// Stand-in for Gamelogic Grids' RectMap: RectPoint (x, y) is centred at (x * width, y * height) of
// the cell dimensions, and a world position belongs to the cell whose square holds it.
using UnityEngine;

namespace Gamelogic.Grids
{
	public class RectMap : AbstractMap<RectPoint>
	{
		public RectMap(Vector2 cellDimensions) : base(cellDimensions)
		{
		}

		public override Vector2 GridToWorld(RectPoint point)
		{
			return new Vector2(point.X * cellDimensions.x, point.Y * cellDimensions.y);
		}

		public override RectPoint RawWorldToGrid(Vector2 point)
		{
			return new RectPoint(
				Mathf.FloorToInt(point.x / cellDimensions.x + 0.5f),
				Mathf.FloorToInt(point.y / cellDimensions.y + 0.5f));
		}
	}
}
