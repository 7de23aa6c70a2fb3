// Stand-in for Gamelogic Grids' PointyTriPoint, used here as the corners of a flat-topped hex grid.
// Each hex owns two corners, its east tip and its west tip (every other corner is a tip of a
// neighbour). X = 2 * hex column + (0 for the east tip, 1 for the west tip), Y = the hex's Y.
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	public struct PointyTriPoint : IVertex<FlatHexPoint>
	{
		private readonly int x;
		private readonly int y;

		public PointyTriPoint(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int X { get { return x; } }
		public int Y { get { return y; } }

		internal static PointyTriPoint EastTipOf(FlatHexPoint hex)
		{
			return new PointyTriPoint(2 * hex.X, hex.Y);
		}

		internal static PointyTriPoint WestTipOf(FlatHexPoint hex)
		{
			return new PointyTriPoint(2 * hex.X + 1, hex.Y);
		}

		/// <summary>The three hexes that meet at this corner.</summary>
		IEnumerable<FlatHexPoint> IVertex<FlatHexPoint>.GetVertexFaces()
		{
			var hex = new FlatHexPoint(x >> 1, y);

			return (x & 1) == 0
				? new[] { hex, hex + FlatHexPoint.NorthEast, hex + FlatHexPoint.SouthEast }
				: new[] { hex, hex + FlatHexPoint.NorthWest, hex + FlatHexPoint.SouthWest };
		}

		public static PointyTriPoint operator +(PointyTriPoint a, PointyTriPoint b)
		{
			return new PointyTriPoint(a.x + b.x, a.y + b.y);
		}
	}
}
