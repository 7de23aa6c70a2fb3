// Stand-in for Gamelogic Grids' PointyTriGrid, here the grid of a flat hex grid's corners
// (FlatHexGrid.MakeVertexGrid). Storage point s is grid point s + offset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Grids
{
	/// <summary>
	/// Unlike the library's triangle grid, whose points carry a third index for each triangle's
	/// orientation, points here are two numbers, and the grid is built with an empty direction
	/// list.
	/// </summary>
	public class PointyTriGrid<TCell> : AbstractUniformGrid<TCell, PointyTriPoint>
	{
		private readonly PointyTriPoint offset;

		public PointyTriGrid(int width, int height, Func<PointyTriPoint, bool> isInside, PointyTriPoint offset)
			: base(
				width,
				height,
				isInside,
				point => point + offset,
				point => new PointyTriPoint(point.X - offset.X, point.Y - offset.Y),
				new PointyTriPoint[0])
		{
			this.offset = offset;
		}

		public static IntRect CalculateStorage(IEnumerable<PointyTriPoint> points)
		{
			return IntRect.Around(points.Select(point => new ArrayPoint(point.X, point.Y)));
		}

		public static PointyTriPoint GridPointFromArrayPoint(ArrayPoint point)
		{
			return new PointyTriPoint(point.X, point.Y);
		}

		protected override PointyTriPoint GridOrigin { get { return PointTransform(new PointyTriPoint(0, 0)); } }

		public override IGrid<TNewCellType, PointyTriPoint> CloneStructure<TNewCellType>()
		{
			return new PointyTriGrid<TNewCellType>(width, height, contains, offset);
		}

		protected override PointyTriPoint PointFromArrayPoint(int aX, int aY)
		{
			return new PointyTriPoint(aX, aY);
		}

		protected override ArrayPoint ArrayPointFromPoint(int hX, int hY)
		{
			return new ArrayPoint(hX, hY);
		}

		protected override ArrayPoint ArrayPointFromPoint(PointyTriPoint point)
		{
			return new ArrayPoint(point.X, point.Y);
		}
	}
}
