// Stand-in for Gamelogic Grids' maps: a map turns grid points into world positions (the centre of
// the cell) and world positions back into grid points. WithWindow(...).AlignXxx(grid) moves a map so
// the grid's cells sit in the window, and To3DXY gives the map in the XY plane of 3D space.
using System.Collections.Generic;
using UnityEngine;

namespace Gamelogic.Grids
{
	public abstract class AbstractMap<TPoint>
	{
		protected readonly Vector2 cellDimensions;

		protected AbstractMap(Vector2 cellDimensions)
		{
			this.cellDimensions = cellDimensions;
		}

		public abstract Vector2 GridToWorld(TPoint point);

		public abstract TPoint RawWorldToGrid(Vector2 point);

		public WindowedMap<TPoint> WithWindow(Rect window)
		{
			return new WindowedMap<TPoint>(this, cellDimensions, window);
		}

		public IMap3D<TPoint> To3DXY()
		{
			return new Map3DXY<TPoint>(this);
		}
	}

	/// <summary>A map with a window to align a grid in.</summary>
	public class WindowedMap<TPoint>
	{
		private readonly AbstractMap<TPoint> map;
		private readonly Vector2 cellDimensions;
		private readonly Rect window;

		internal WindowedMap(AbstractMap<TPoint> map, Vector2 cellDimensions, Rect window)
		{
			this.map = map;
			this.cellDimensions = cellDimensions;
			this.window = window;
		}

		/// <summary>Moves the map so the box around the grid's cells is centred in the window.</summary>
		public AbstractMap<TPoint> AlignMiddleCenter(IEnumerable<TPoint> grid)
		{
			var box = BoxAround(grid);
			return new TranslatedMap<TPoint>(map, cellDimensions, window.center - box.center);
		}

		/// <summary>
		/// Moves the map so the box around the grid's cells is centred across the window and its top
		/// edge is the window's top (yMax, as Y points up).
		/// </summary>
		public AbstractMap<TPoint> AlignTopCenter(IEnumerable<TPoint> grid)
		{
			var box = BoxAround(grid);
			var offset = new Vector2(window.center.x - box.center.x, window.yMax - box.yMax);
			return new TranslatedMap<TPoint>(map, cellDimensions, offset);
		}

		/// <summary>The smallest box that holds every cell, each cell cellDimensions around its centre.</summary>
		private Rect BoxAround(IEnumerable<TPoint> grid)
		{
			float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;

			foreach (var point in grid)
			{
				var centre = map.GridToWorld(point);
				xMin = Mathf.Min(xMin, centre.x - cellDimensions.x / 2);
				yMin = Mathf.Min(yMin, centre.y - cellDimensions.y / 2);
				xMax = Mathf.Max(xMax, centre.x + cellDimensions.x / 2);
				yMax = Mathf.Max(yMax, centre.y + cellDimensions.y / 2);
			}

			return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
		}
	}

	/// <summary>Another map moved by offset.</summary>
	internal class TranslatedMap<TPoint> : AbstractMap<TPoint>
	{
		private readonly AbstractMap<TPoint> map;
		private readonly Vector2 offset;

		public TranslatedMap(AbstractMap<TPoint> map, Vector2 cellDimensions, Vector2 offset) : base(cellDimensions)
		{
			this.map = map;
			this.offset = offset;
		}

		public override Vector2 GridToWorld(TPoint point)
		{
			return map.GridToWorld(point) + offset;
		}

		public override TPoint RawWorldToGrid(Vector2 point)
		{
			return map.RawWorldToGrid(point - offset);
		}
	}

	/// <summary>Grid points to positions (x, y, 0), and positions to grid points by their x and y.</summary>
	public interface IMap3D<TPoint>
	{
		Vector3 this[TPoint point] { get; }

		TPoint this[Vector3 point] { get; }
	}

	internal class Map3DXY<TPoint> : IMap3D<TPoint>
	{
		private readonly AbstractMap<TPoint> map;

		public Map3DXY(AbstractMap<TPoint> map)
		{
			this.map = map;
		}

		public Vector3 this[TPoint point]
		{
			get
			{
				var position = map.GridToWorld(point);
				return new Vector3(position.x, position.y, 0);
			}
		}

		public TPoint this[Vector3 point]
		{
			get { return map.RawWorldToGrid(new Vector2(point.x, point.y)); }
		}
	}
}
