// Stand-in for Gamelogic Grids' FlatHexPoint: a cell of a flat-topped hex grid. X counts columns to
// the right, Y counts cells up a column, and each column sits half a cell higher than the one to its
// left, so NorthEast is (1, 0) and SouthEast is (1, -1).
using System;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	public struct FlatHexPoint : IEquatable<FlatHexPoint>
	{
		public static readonly FlatHexPoint Zero = new FlatHexPoint(0, 0);

		public static readonly FlatHexPoint North = new FlatHexPoint(0, 1);
		public static readonly FlatHexPoint NorthEast = new FlatHexPoint(1, 0);
		public static readonly FlatHexPoint SouthEast = new FlatHexPoint(1, -1);
		public static readonly FlatHexPoint South = new FlatHexPoint(0, -1);
		public static readonly FlatHexPoint SouthWest = new FlatHexPoint(-1, 0);
		public static readonly FlatHexPoint NorthWest = new FlatHexPoint(-1, 1);

		/// <summary>The six neighbour steps, counter-clockwise from NorthEast.</summary>
		public static readonly IEnumerable<FlatHexPoint> MainDirections = new[]
		{
			NorthEast, North, NorthWest, SouthWest, South, SouthEast
		};

		private readonly int x;
		private readonly int y;

		public FlatHexPoint(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int X { get { return x; } }
		public int Y { get { return y; } }

		/// <summary>Every cell is its own base point: this grid has one cell per lattice point.</summary>
		public FlatHexPoint BasePoint { get { return this; } }

		public FlatHexPoint MoveBy(FlatHexPoint translation)
		{
			return this + translation;
		}

		public FlatHexPoint MoveBackBy(FlatHexPoint translation)
		{
			return new FlatHexPoint(x - translation.x, y - translation.y);
		}

		/// <summary>The six corners: east tip, top right, top left, west tip, bottom left, bottom right.</summary>
		public IEnumerable<PointyTriPoint> GetVertices()
		{
			return new[]
			{
				PointyTriPoint.EastTipOf(this),
				PointyTriPoint.WestTipOf(this + NorthEast),
				PointyTriPoint.EastTipOf(this + NorthWest),
				PointyTriPoint.WestTipOf(this),
				PointyTriPoint.EastTipOf(this + SouthWest),
				PointyTriPoint.WestTipOf(this + SouthEast)
			};
		}

		/// <summary>The six sides, one toward each neighbour.</summary>
		public IEnumerable<FlatRhombPoint> GetEdges()
		{
			var edges = new List<FlatRhombPoint>();

			foreach (var direction in MainDirections)
			{
				edges.Add(FlatRhombPoint.Between(this, this + direction));
			}

			return edges;
		}

		public static FlatHexPoint operator +(FlatHexPoint a, FlatHexPoint b)
		{
			return new FlatHexPoint(a.x + b.x, a.y + b.y);
		}

		public static FlatHexPoint operator *(FlatHexPoint a, int n)
		{
			return new FlatHexPoint(a.x * n, a.y * n);
		}

		public bool Equals(FlatHexPoint other)
		{
			return x == other.x && y == other.y;
		}

		public override bool Equals(object obj)
		{
			return obj is FlatHexPoint && Equals((FlatHexPoint)obj);
		}

		public override int GetHashCode()
		{
			return x * 397 ^ y;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
}
