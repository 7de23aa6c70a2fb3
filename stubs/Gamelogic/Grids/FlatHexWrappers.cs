// Stand-in for Gamelogic Grids' flat hex point wrappers, used by FlatHexGrid's wrapped grids.
using System;
using System.Linq;
using Gamelogic.Extensions;

namespace Gamelogic.Grids
{
	/// <summary>Folds X into 0 .. width - 1.</summary>
	public class FlatHexHorizontalWrapper : IPointWrapper<FlatHexPoint>
	{
		private readonly int width;

		public FlatHexHorizontalWrapper(int width)
		{
			this.width = width;
		}

		public FlatHexPoint Wrap(FlatHexPoint point)
		{
			return new FlatHexPoint(GLMathf.Mod(point.X, width), point.Y);
		}
	}

	/// <summary>Folds Y into 0 .. height - 1.</summary>
	public class FlatHexVerticalWrapper : IPointWrapper<FlatHexPoint>
	{
		private readonly int height;

		public FlatHexVerticalWrapper(int height)
		{
			this.height = height;
		}

		public FlatHexPoint Wrap(FlatHexPoint point)
		{
			return new FlatHexPoint(point.X, GLMathf.Mod(point.Y, height));
		}
	}

	/// <summary>Folds X into 0 .. width - 1 and Y into 0 .. height - 1.</summary>
	public class FlatHexParallelogramWrapper : IPointWrapper<FlatHexPoint>
	{
		private readonly int width;
		private readonly int height;

		public FlatHexParallelogramWrapper(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public FlatHexPoint Wrap(FlatHexPoint point)
		{
			return new FlatHexPoint(GLMathf.Mod(point.X, width), GLMathf.Mod(point.Y, height));
		}
	}

	/// <summary>
	/// Folds any point into the hexagon of cells fewer than side steps from Zero. Copies of that
	/// hexagon tile the plane around it, centred on the six points below and their sums; a point is
	/// moved by the nearest centre until it lies inside.
	/// </summary>
	public class FlatHexHexagonWrapper : IPointWrapper<FlatHexPoint>
	{
		private readonly int radius;
		private readonly FlatHexPoint[] copyCentres;

		public FlatHexHexagonWrapper(int side)
		{
			radius = side - 1;
			int r = radius;

			copyCentres = new[]
			{
				new FlatHexPoint(2 * r + 1, -r),
				new FlatHexPoint(r + 1, -2 * r - 1),
				new FlatHexPoint(-r, -r - 1),
				new FlatHexPoint(-2 * r - 1, r),
				new FlatHexPoint(-r - 1, 2 * r + 1),
				new FlatHexPoint(r, r + 1)
			};
		}

		public FlatHexPoint Wrap(FlatHexPoint point)
		{
			while (Distance(point) > radius)
			{
				var p = point;
				point = copyCentres.Select(centre => p.MoveBackBy(centre)).OrderBy(Distance).First();
			}

			return point;
		}

		private static int Distance(FlatHexPoint point)
		{
			return Math.Max(Math.Max(Math.Abs(point.X), Math.Abs(point.Y)), Math.Abs(point.X + point.Y));
		}
	}
}
