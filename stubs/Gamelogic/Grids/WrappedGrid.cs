// Stand-in for Gamelogic Grids' WrappedGrid: a grid seen through a point wrapper, so points past
// an edge fold back onto the grid (e.g. a cylinder or torus).
using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	public interface IPointWrapper<TPoint>
	{
		TPoint Wrap(TPoint point);
	}

	public class WrappedGrid<TCell, TPoint> : IGrid<TCell, TPoint>
	{
		private readonly IGrid<TCell, TPoint> grid;
		private readonly IPointWrapper<TPoint> wrapper;

		public WrappedGrid(IGrid<TCell, TPoint> grid, IPointWrapper<TPoint> wrapper)
		{
			this.grid = grid;
			this.wrapper = wrapper;
		}

		public TCell this[TPoint point]
		{
			get { return grid[wrapper.Wrap(point)]; }
			set { grid[wrapper.Wrap(point)] = value; }
		}

		public bool Contains(TPoint point)
		{
			return grid.Contains(wrapper.Wrap(point));
		}

		/// <summary>The wrapped grid's own points.</summary>
		public IEnumerator<TPoint> GetEnumerator()
		{
			return grid.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
