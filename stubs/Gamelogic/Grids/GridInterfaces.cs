// Stand-in for Gamelogic Grids' grid interfaces: a grid maps each point it contains to a cell.
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	/// <summary>Enumerates the points it contains.</summary>
	public interface IGrid<TCell, TPoint> : IEnumerable<TPoint>
	{
		TCell this[TPoint point] { get; set; }

		bool Contains(TPoint point);
	}

	/// <summary>A grid whose points are all of one kind (TBasePoint is their base point type).</summary>
	public interface IEvenGrid<TCell, TPoint, TBasePoint> : IGrid<TCell, TPoint>
	{
	}

	/// <summary>A grid that can make a grid of its cells' corners.</summary>
	public interface ISupportsVertexGrid<TVertexPoint>
	{
		IGrid<TNewCell, TVertexPoint> MakeVertexGrid<TNewCell>();
	}

	/// <summary>A grid that can make a grid of its cells' sides.</summary>
	public interface ISupportsEdgeGrid<TEdgePoint>
	{
		IGrid<TNewCell, TEdgePoint> MakeEdgeGrid<TNewCell>();
	}
}
