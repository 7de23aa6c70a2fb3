// Stand-in for Gamelogic Grids' RectPoint: a cell of a square grid, X to the right and Y up.
using System;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	/// <summary>
	/// Unlike Gamelogic's RectPoint, which also offers Rotate90, Rotate180 and the library's point
	/// interfaces, this stub implements only IEquatable and has no other rotation than Rotate270.
	/// </summary>
	public struct RectPoint : IEquatable<RectPoint>
	{
		public static readonly RectPoint Zero = new RectPoint(0, 0);

		public static readonly RectPoint North = new RectPoint(0, 1);
		public static readonly RectPoint NorthEast = new RectPoint(1, 1);
		public static readonly RectPoint East = new RectPoint(1, 0);
		public static readonly RectPoint SouthEast = new RectPoint(1, -1);
		public static readonly RectPoint South = new RectPoint(0, -1);
		public static readonly RectPoint SouthWest = new RectPoint(-1, -1);
		public static readonly RectPoint West = new RectPoint(-1, 0);
		public static readonly RectPoint NorthWest = new RectPoint(-1, 1);

		public static readonly IEnumerable<RectPoint> MainDirections = new[] { East, North, West, South };

		public static readonly IEnumerable<RectPoint> MainAndDiagonalDirections = new[]
		{
			East, NorthEast, North, NorthWest, West, SouthWest, South, SouthEast
		};

		private readonly int x;
		private readonly int y;

		public RectPoint(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int X { get { return x; } }
		public int Y { get { return y; } }

		/// <summary>Steps along the grid lines: |X| + |Y|.</summary>
		public int Magnitude()
		{
			return Math.Abs(x) + Math.Abs(y);
		}

		public int DistanceFrom(RectPoint other)
		{
			return Subtract(other).Magnitude();
		}

		public RectPoint Negate()
		{
			return new RectPoint(-x, -y);
		}

		public RectPoint Subtract(RectPoint other)
		{
			return new RectPoint(x - other.x, y - other.y);
		}

		/// <summary>A quarter turn clockwise (270 degrees counter-clockwise): North becomes East.</summary>
		public RectPoint Rotate270()
		{
			return new RectPoint(y, -x);
		}

		public static RectPoint operator +(RectPoint a, RectPoint b)
		{
			return new RectPoint(a.x + b.x, a.y + b.y);
		}

		public static RectPoint operator -(RectPoint a, RectPoint b)
		{
			return a.Subtract(b);
		}

		public static RectPoint operator *(RectPoint a, int n)
		{
			return new RectPoint(a.x * n, a.y * n);
		}

		/// <summary>Multiplies component by component.</summary>
		public static RectPoint operator *(RectPoint a, RectPoint b)
		{
			return new RectPoint(a.x * b.x, a.y * b.y);
		}

		public static bool operator ==(RectPoint a, RectPoint b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(RectPoint a, RectPoint b)
		{
			return !a.Equals(b);
		}

		public bool Equals(RectPoint other)
		{
			return x == other.x && y == other.y;
		}

		public override bool Equals(object obj)
		{
			return obj is RectPoint && Equals((RectPoint)obj);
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
