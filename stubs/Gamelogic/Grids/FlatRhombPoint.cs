// Stand-in for Gamelogic Grids' FlatRhombPoint, used here as the sides of a flat-topped hex grid.
// A side between hexes a and b is stored as a + b (twice its midpoint), so at least one of X and Y
// is odd; a point with both even is no side.
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	public struct FlatRhombPoint : IEdge<FlatHexPoint>
	{
		private readonly int x;
		private readonly int y;

		public FlatRhombPoint(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int X { get { return x; } }
		public int Y { get { return y; } }

		internal static FlatRhombPoint Between(FlatHexPoint a, FlatHexPoint b)
		{
			return new FlatRhombPoint(a.X + b.X, a.Y + b.Y);
		}

		/// <summary>
		/// Takes a step off these coordinates, as a FlatHexPoint; FlatHexGrid uses the result as the
		/// storage offset of its side grid.
		/// </summary>
		public FlatHexPoint Subtract(FlatHexPoint other)
		{
			return new FlatHexPoint(x - other.X, y - other.Y);
		}

		/// <summary>The two hexes on either side, or none when this is no side.</summary>
		IEnumerable<FlatHexPoint> IEdge<FlatHexPoint>.GetEdgeFaces()
		{
			bool oddX = (x & 1) != 0;
			bool oddY = (y & 1) != 0;

			if (!oddX && !oddY)
			{
				return new FlatHexPoint[0];
			}

			var step = !oddX ? FlatHexPoint.North : (!oddY ? FlatHexPoint.NorthEast : FlatHexPoint.SouthEast);
			var first = new FlatHexPoint((x - step.X) / 2, (y - step.Y) / 2);

			return new[] { first, first + step };
		}
	}
}
