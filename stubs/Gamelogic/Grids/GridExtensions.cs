// Stand-in for Gamelogic Grids' grid extension methods.
using System;

namespace Gamelogic.Grids
{
	public static class GridExtensions
	{
		/// <summary>Calls action with the cell at each point of the grid.</summary>
		public static void Apply<TCell, TPoint>(this IGrid<TCell, TPoint> grid, Action<TCell> action)
		{
			foreach (var point in grid)
			{
				action(grid[point]);
			}
		}
	}
}
