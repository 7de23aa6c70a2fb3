// Stand-in for Gamelogic Grids' AbstractUniformGrid: cells kept in a width x height array. A grid
// point p is stored at ArrayPointFromPoint(InversePointTransform(p)); the storage point
// InversePointTransform(p) is in the grid when it lies in the array and `contains` accepts it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	public abstract class AbstractUniformGrid<TCell, TPoint> : IGrid<TCell, TPoint>
	{
		protected readonly int width;
		protected readonly int height;
		protected readonly Func<TPoint, bool> contains;

		private readonly TCell[,] cells;

		protected AbstractUniformGrid(
			int width,
			int height,
			Func<TPoint, bool> isInside,
			Func<TPoint, TPoint> gridPointTransform,
			Func<TPoint, TPoint> inverseGridPointTransform,
			IEnumerable<TPoint> neighborDirections)
		{
			this.width = width;
			this.height = height;
			contains = isInside;
			PointTransform = gridPointTransform;
			InversePointTransform = inverseGridPointTransform;
			NeighborDirections = neighborDirections;
			cells = new TCell[width, height];
		}

		/// <summary>Storage point to grid point.</summary>
		protected Func<TPoint, TPoint> PointTransform { get; private set; }

		/// <summary>Grid point to storage point.</summary>
		protected Func<TPoint, TPoint> InversePointTransform { get; private set; }

		protected IEnumerable<TPoint> NeighborDirections { get; private set; }

		protected abstract TPoint GridOrigin { get; }

		public TCell this[TPoint point]
		{
			get
			{
				var slot = ArrayPointFromPoint(InversePointTransform(point));
				return cells[slot.X, slot.Y];
			}
			set
			{
				var slot = ArrayPointFromPoint(InversePointTransform(point));
				cells[slot.X, slot.Y] = value;
			}
		}

		public bool Contains(TPoint point)
		{
			var storagePoint = InversePointTransform(point);
			var slot = ArrayPointFromPoint(storagePoint);

			return slot.X >= 0 && slot.X < width && slot.Y >= 0 && slot.Y < height && contains(storagePoint);
		}

		/// <summary>Row by row from the bottom (array Y), left to right (array X).</summary>
		public IEnumerator<TPoint> GetEnumerator()
		{
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					var storagePoint = PointFromArrayPoint(x, y);

					if (contains(storagePoint))
					{
						yield return PointTransform(storagePoint);
					}
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public abstract IGrid<TNewCellType, TPoint> CloneStructure<TNewCellType>();

		protected abstract TPoint PointFromArrayPoint(int aX, int aY);

		protected abstract ArrayPoint ArrayPointFromPoint(int hX, int hY);

		protected abstract ArrayPoint ArrayPointFromPoint(TPoint point);
	}
}
