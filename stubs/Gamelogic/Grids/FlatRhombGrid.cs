// Stand-in for Gamelogic Grids' FlatRhombGrid, here the grid of a flat hex grid's sides
// (FlatHexGrid.MakeEdgeGrid). Storage point s is grid point s + offset; the offset comes as a
// FlatHexPoint because that is how MakeEdgeGrid computes it. Unlike the other grids, isInside is
// asked about grid points, as MakeEdgeGrid passes a test of grid points.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Grids
{
	public class FlatRhombGrid<TCell> : AbstractUniformGrid<TCell, FlatRhombPoint>
	{
		private readonly Func<FlatRhombPoint, bool> isInside;
		private readonly FlatHexPoint offset;

		public FlatRhombGrid(int width, int height, Func<FlatRhombPoint, bool> isInside, FlatHexPoint offset)
			: base(
				width,
				height,
				point => isInside(new FlatRhombPoint(point.X + offset.X, point.Y + offset.Y)),
				point => new FlatRhombPoint(point.X + offset.X, point.Y + offset.Y),
				point => new FlatRhombPoint(point.X - offset.X, point.Y - offset.Y),
				new FlatRhombPoint[0])
		{
			this.isInside = isInside;
			this.offset = offset;
		}

		public static IntRect CalculateStorage(IEnumerable<FlatRhombPoint> points)
		{
			return IntRect.Around(points.Select(point => new ArrayPoint(point.X, point.Y)));
		}

		public static FlatRhombPoint GridPointFromArrayPoint(ArrayPoint point)
		{
			return new FlatRhombPoint(point.X, point.Y);
		}

		protected override FlatRhombPoint GridOrigin { get { return PointTransform(new FlatRhombPoint(0, 0)); } }

		public override IGrid<TNewCellType, FlatRhombPoint> CloneStructure<TNewCellType>()
		{
			return new FlatRhombGrid<TNewCellType>(width, height, isInside, offset);
		}

		protected override FlatRhombPoint PointFromArrayPoint(int aX, int aY)
		{
			return new FlatRhombPoint(aX, aY);
		}

		protected override ArrayPoint ArrayPointFromPoint(int hX, int hY)
		{
			return new ArrayPoint(hX, hY);
		}

		protected override ArrayPoint ArrayPointFromPoint(FlatRhombPoint point)
		{
			return new ArrayPoint(point.X, point.Y);
		}
	}
}
