// Stand-in for Gamelogic Grids' ArrayPoint and IntRect: a slot of a grid's storage array, and a
// block of such slots.
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	public struct ArrayPoint
	{
		private readonly int x;
		private readonly int y;

		public ArrayPoint(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int X { get { return x; } }
		public int Y { get { return y; } }
	}

	public struct IntRect
	{
		public ArrayPoint offset;
		public ArrayPoint dimensions;

		public IntRect(ArrayPoint offset, ArrayPoint dimensions)
		{
			this.offset = offset;
			this.dimensions = dimensions;
		}

		/// <summary>The smallest block holding every point; the sequence must not be empty.</summary>
		internal static IntRect Around(IEnumerable<ArrayPoint> points)
		{
			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;

			foreach (var point in points)
			{
				if (point.X < minX) minX = point.X;
				if (point.Y < minY) minY = point.Y;
				if (point.X > maxX) maxX = point.X;
				if (point.Y > maxY) maxY = point.Y;
			}

			return new IntRect(new ArrayPoint(minX, minY), new ArrayPoint(maxX - minX + 1, maxY - minY + 1));
		}
	}
}
