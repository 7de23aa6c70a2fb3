// Stand-in for Gamelogic Grids' FlatHexOp: collects the cells of a FlatHexGrid shape. Each shape
// call adds its cells; EndShape makes the grid, stored from the shape's lowest corner.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Grids
{
	public class FlatHexOp<TCell>
	{
		private readonly HashSet<FlatHexPoint> points = new HashSet<FlatHexPoint>();

		/// <summary>
		/// Columns 0 to width - 1 with height cells each; odd columns sit half a cell higher, so a
		/// row is the points with Y + X / 2 equal.
		/// </summary>
		public FlatHexOp<TCell> Rectangle(int width, int height)
		{
			return Columns(width, x => -(x / 2), x => height);
		}

		/// <summary>As Rectangle, with one more cell at the bottom of each odd column.</summary>
		public FlatHexOp<TCell> FatRectangle(int width, int height)
		{
			return Columns(width, x => -(x / 2) - x % 2, x => height + x % 2);
		}

		/// <summary>As Rectangle, with one cell fewer at the top of each odd column.</summary>
		public FlatHexOp<TCell> ThinRectangle(int width, int height)
		{
			return Columns(width, x => -(x / 2), x => height - x % 2);
		}

		/// <summary>Every point with 0 &lt;= X &lt; width and 0 &lt;= Y &lt; height.</summary>
		public FlatHexOp<TCell> Parallelogram(int width, int height)
		{
			return Columns(width, x => 0, x => height);
		}

		/// <summary>The shape of FlatHexGrid.DefaultContains: the parallelogram.</summary>
		public FlatHexOp<TCell> Default(int width, int height)
		{
			return Parallelogram(width, height);
		}

		/// <summary>The cells fewer than side steps from Zero; side 1 is one cell.</summary>
		public FlatHexOp<TCell> Hexagon(int side)
		{
			return Hexagon(FlatHexPoint.Zero, side);
		}

		public FlatHexOp<TCell> Hexagon(FlatHexPoint centre, int side)
		{
			for (int x = 1 - side; x < side; x++)
			{
				for (int y = 1 - side; y < side; y++)
				{
					if (Math.Abs(x + y) < side)
					{
						points.Add(centre + new FlatHexPoint(x, y));
					}
				}
			}

			return this;
		}

		/// <summary>Upright side on the left at column 0 (side cells), one cell fewer each column.</summary>
		public FlatHexOp<TCell> LeftTriangle(int side)
		{
			return Columns(side, x => 0, x => side - x);
		}

		/// <summary>One cell at column 0, one more each column, upright side on the right.</summary>
		public FlatHexOp<TCell> RightTriangle(int side)
		{
			return Columns(side, x => -x, x => x + 1);
		}

		/// <summary>side steps NorthEast by side steps NorthWest from Zero.</summary>
		public FlatHexOp<TCell> Diamond(int side)
		{
			for (int a = 0; a < side; a++)
			{
				for (int b = 0; b < side; b++)
				{
					points.Add(FlatHexPoint.NorthEast * a + FlatHexPoint.NorthWest * b);
				}
			}

			return this;
		}

		public FlatHexOp<TCell> Single()
		{
			points.Add(FlatHexPoint.Zero);
			return this;
		}

		/// <summary>
		/// FlatHexGrid is compiled with the game (src/Gamelogic/Grids), which references this
		/// assembly, so it is found by name; the result is dynamic and the grid's factory methods
		/// convert it back to FlatHexGrid&lt;TCell&gt;.
		/// </summary>
		public dynamic EndShape()
		{
			var shape = new HashSet<FlatHexPoint>(points);
			var storage = IntRect.Around(shape.Select(point => new ArrayPoint(point.X, point.Y)));
			var offset = new FlatHexPoint(storage.offset.X, storage.offset.Y);
			Func<FlatHexPoint, bool> isInside = point => shape.Contains(point.MoveBy(offset));

			var gridType = AppDomain.CurrentDomain.GetAssemblies()
				.Select(assembly => assembly.GetType("Gamelogic.Grids.FlatHexGrid`1"))
				.First(type => type != null)
				.MakeGenericType(typeof(TCell));

			return Activator.CreateInstance(gridType, storage.dimensions.X, storage.dimensions.Y, isInside, offset);
		}

		/// <summary>Columns 0 to width - 1; column x holds count(x) cells upward from Y = start(x).</summary>
		private FlatHexOp<TCell> Columns(int width, Func<int, int> start, Func<int, int> count)
		{
			for (int x = 0; x < width; x++)
			{
				for (int i = 0; i < count(x); i++)
				{
					points.Add(new FlatHexPoint(x, start(x) + i));
				}
			}

			return this;
		}
	}
}
