/*
 * Builds flat-hex grids whose cells sit in a width-by-height array, where a FlatHexPoint maps to
 * an array point by copying its X and Y unchanged. The public constructors chain into the last
 * one. That constructor passes the containment test, the point transform and its inverse, and the
 * neighbor directions to the base class. Static factories build shapes through a FlatHexOp that
 * BeginShape starts and EndShape finishes. The wrapped factories put such a grid inside a
 * WrappedGrid together with a wrapper. Vertex and edge grids are sized from the storage bounds of
 * every vertex or edge of the contained cells.
 */
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;
using static Gamelogic.Extensions.Algorithms.CollectionExtensions;

namespace Gamelogic.Grids
{
	[System.Serializable]
	[Version(1, 0, 0)]
	public class FlatHexGrid<TCell> : AbstractUniformGrid<TCell, FlatHexPoint>, IEvenGrid<TCell, FlatHexPoint, FlatHexPoint>, ISupportsVertexGrid<PointyTriPoint>, ISupportsEdgeGrid<FlatRhombPoint>
	{
		#region Members
		/// <summary>
		/// With no shape function, a point is inside only when its X is in 0..width-1 and its Y is
		/// in 0..height-1.
		/// </summary>
		public FlatHexGrid(int width, int height) : this(width, height, (x => DefaultContains(x, width, height))) { }
		/// <summary>
		/// Identity transforms mean that grid points and stored points are the same.
		/// </summary>
		public FlatHexGrid(int width, int height, System.Func<FlatHexPoint, bool> isInside) : this(width, height, isInside, x => x, x => x) { }

		/// <summary>
		/// MoveBy shifts points by the offset and MoveBackBy undoes the shift, so the two
		/// transforms must stay exact inverses.
		/// </summary>
		public FlatHexGrid(
			int width, 
			int height, 
			System.Func<FlatHexPoint, bool> isInside, 
			FlatHexPoint offset) : 
			this(width, height, isInside, x => x.MoveBy(offset), x => x.MoveBackBy(offset), FlatHexPoint.MainDirections)
		{

		}

		public FlatHexGrid(
			int width, 
			int height, 
			System.Func<FlatHexPoint, bool> isInside, 
			System.Func<FlatHexPoint, FlatHexPoint> gridPointTransform, 
			System.Func<FlatHexPoint, FlatHexPoint> inverseGridPointTransform) : 
			this(width, height, isInside, gridPointTransform, inverseGridPointTransform, FlatHexPoint.MainDirections) { }

		public FlatHexGrid(
			int width, 
			int height, 
			System.Func<FlatHexPoint, bool> isInside, 
			System.Func<FlatHexPoint, FlatHexPoint> gridPointTransform, 
			System.Func<FlatHexPoint, FlatHexPoint> inverseGridPointTransform,
			IEnumerable<FlatHexPoint> neighborDirections) 
			: base(width, height, isInside, gridPointTransform, inverseGridPointTransform, neighborDirections) { }
		#endregion

		#region Abstract Members
		protected override FlatHexPoint PointFromArrayPoint(int aX, int aY)
		{
			return GridPointFromArrayPoint(new ArrayPoint(aX, aY));
		}

		protected override ArrayPoint ArrayPointFromPoint(int hX, int hY)
		{
			return ArrayPointFromGridPoint(new FlatHexPoint(hX, hY));
		}

		protected override ArrayPoint ArrayPointFromPoint(FlatHexPoint hexPoint)
		{
			return ArrayPointFromGridPoint(hexPoint);
		}

		/// <summary>
		/// Array and grid coordinates are equal, so (3, -1) maps to array point (3, -1). Any shift
		/// comes from the transforms handed to the base constructor.
		/// </summary>
		public static FlatHexPoint GridPointFromArrayPoint(ArrayPoint point)
		{
			return new FlatHexPoint(point.X, point.Y);
		}

		public static ArrayPoint ArrayPointFromGridPoint(FlatHexPoint point)
		{
			return new ArrayPoint(point.X, point.Y);
		}

		public IEnumerable<FlatHexPoint> GetPrincipleNeighborDirections()
		{
			return NeighborDirections.TakeHalf();
		}

		[Version(1, 7, 0)]
		public static WrappedGrid<TCell, FlatHexPoint> HorizontallyWrappedRectangle(int width, int height)
		{
			var innerGrid = Rectangle(width, height);
			var gridWrapper = new FlatHexHorizontalWrapper(width);

			var grid = new WrappedGrid<TCell, FlatHexPoint>(innerGrid, gridWrapper);

			return grid;
		}

		protected override FlatHexPoint GridOrigin => PointTransform(FlatHexPoint.Zero);

		public override IGrid<TNewCellType, FlatHexPoint> CloneStructure<TNewCellType>()
		{
			// The new grid shares the containment test, transforms and neighbor directions but has
			// a new cell type. No cell values are carried over.
			return new FlatHexGrid<TNewCellType>(width, height, contains, PointTransform, InversePointTransform, NeighborDirections);
		}

		#endregion

		#region Constructors

		public static FlatHexOp<TCell> BeginShape()
		{
			return new FlatHexOp<TCell>();
		}
		#endregion

		#region Additional Members
		public override string ToString()
		{
			return this.ListToString();
		}
		#endregion
		#region IEvenGrid Members

		/// <summary>
		/// Returns the array-space bounding box of the points' base points as an offset and a size.
		/// Base points (1,2) and (3,0) give offset (1,0) and size (3,3). An empty sequence throws
		/// from First.
		/// </summary>
		public static IntRect CalculateStorage(IEnumerable<FlatHexPoint> points)
		{
			// The list is built once so that First and the loop both read it without enumerating
			// the source again.
			var enumerable = points.ToList();

			FlatHexPoint firstPoint = enumerable.First();

			ArrayPoint arrayPoint = ArrayPointFromGridPoint(firstPoint.BasePoint);

			int minX = arrayPoint.X;
			int maxX = arrayPoint.X;
			int minY = arrayPoint.Y;
			int maxY = arrayPoint.Y;

			foreach (var point in enumerable)
			{
				arrayPoint = ArrayPointFromGridPoint(point.BasePoint);

				minX = Mathf.Min(minX, arrayPoint.X);
				maxX = Mathf.Max(maxX, arrayPoint.X);
				minY = Mathf.Min(minY, arrayPoint.Y);
				maxY = Mathf.Max(maxY, arrayPoint.Y);
			}

			return new IntRect(new ArrayPoint(minX, minY), new ArrayPoint(maxX - minX + 1, maxY - minY + 1));
		}

	    #endregion

	    #region Factory Methods
		[Version(1, 7, 0)]
		[Experimental]
	    public IEnumerable<FlatHexPoint> GetSpiralIterator(int ringCount)
		{
			return GetSpiralIterator(FlatHexPoint.Zero, ringCount);
		}

	    [Version(1, 10, 0)]
		[Experimental]
	    public IEnumerable<FlatHexPoint> GetSpiralIterator(FlatHexPoint origin, int ringCount)
	    {
		    FlatHexPoint loc = origin;
			yield return loc;
		    
		    for (int i = 1; i < ringCount; i++)
		    {
				loc = origin;
				loc += SpiralIteratorDirections[4] * i;
		    
		    	for (int j = 0; j < 6; j++)
		    	{
					for (int k = 0; k < i; k++)
					{
						if (Contains(loc))
						{
							yield return loc;
						}

						loc += SpiralIteratorDirections[j];
					}
		    	}
	        }
	    }

	    /// <summary>
	    /// The order matters: starting at the SouthEast corner, these six turns, each taken i
	    /// times, trace the ring and end back at its start.
	    /// </summary>
	    private static readonly FlatHexPoint[] SpiralIteratorDirections =
	    {
		    FlatHexPoint.North,
		    FlatHexPoint.NorthWest, 
		    FlatHexPoint.SouthWest, 
		    FlatHexPoint.South, 
		    FlatHexPoint.SouthEast, 
		    FlatHexPoint.NorthEast, 
	    };

	    [Version(1, 7, 0)]
		public static WrappedGrid<TCell, FlatHexPoint> WrappedHexagon(int side)
		{
			var innergGrid = Hexagon(side);
			var gridWrapper = new FlatHexHexagonWrapper(side);
			var grid = new WrappedGrid<TCell, FlatHexPoint>(innergGrid, gridWrapper);
			return grid;
		}

		public static FlatHexGrid<TCell> Rectangle(int width, int height)
		{
			// Each shape factory builds its shape through FlatHexOp and returns the grid that
			// EndShape produces.
			return BeginShape().Rectangle(width, height).EndShape();
		}

		public static FlatHexGrid<TCell> FatRectangle(int width, int height)
		{
			return BeginShape().FatRectangle(width, height).EndShape();
		}

		public static FlatHexGrid<TCell> ThinRectangle(int width, int height)
		{
			return BeginShape().ThinRectangle(width, height).EndShape();
		}

		public static FlatHexGrid<TCell> Hexagon(int side)
		{
			return BeginShape().Hexagon(side).EndShape();
		}

		public static FlatHexGrid<TCell> Hexagon(FlatHexPoint centre, int side)
		{
			return BeginShape().Hexagon(centre, side).EndShape();
		}

		public static FlatHexGrid<TCell> LeftTriangle(int side)
		{
			return BeginShape().LeftTriangle(side).EndShape();
		}

		public static FlatHexGrid<TCell> RightTriangle(int side)
		{
			return BeginShape().RightTriangle(side).EndShape();
		}

		public static FlatHexGrid<TCell> Parallelogram(int width, int height)
		{
			return BeginShape().Parallelogram(width, height).EndShape();
		}

		public static FlatHexGrid<TCell> Diamond(int side)
		{
			return BeginShape().Diamond(side).EndShape();
		}

		public static FlatHexGrid<TCell> Default(int width, int height)
		{
			return BeginShape().Default(width, height).EndShape();
		}

		public static FlatHexGrid<TCell> Single()
		{
			return BeginShape().Single().EndShape();
		}

		/// <summary>
		/// For example, (2, 3) is inside a 3-by-4 grid and (3, 0) is not.
		/// </summary>
		public static bool DefaultContains(FlatHexPoint point, int width, int height)
		{
			var arrayPoint = ArrayPointFromGridPoint(point);
			return arrayPoint.X >= 0 && arrayPoint.X < width && arrayPoint.Y >= 0 && arrayPoint.Y < height;
		}

		public static WrappedGrid<TCell, FlatHexPoint> WrappedParallelogram(int width, int height)
		{
			var innergGrid = Parallelogram(width, height);
			var gridWrapper = new FlatHexParallelogramWrapper(width, height);
			var grid = new WrappedGrid<TCell, FlatHexPoint>(innergGrid, gridWrapper);
			return grid;
		}

		public static WrappedGrid<TCell, FlatHexPoint> HorizontallyWrappedParallelogram(int width, int height)
		{
			var innergGrid = Parallelogram(width, height);
			var gridWrapper = new FlatHexHorizontalWrapper(width);

			var grid = new WrappedGrid<TCell, FlatHexPoint>(innergGrid, gridWrapper);

			return grid;
		}

		public static WrappedGrid<TCell, FlatHexPoint> VerticallyWrappedParallelogram(int width, int height)
		{
			var innergGrid = Parallelogram(width, height);
			var gridWrapper = new FlatHexVerticalWrapper(height);

			var grid = new WrappedGrid<TCell, FlatHexPoint>(innergGrid, gridWrapper);

			return grid;
		}
		#endregion

		/// <summary>
		/// A vertex belongs to the vertex grid when any hex face around it is contained, so border
		/// vertices that touch a single cell are kept.
		/// </summary>
		private bool IsInsideVertexGrid(PointyTriPoint vertexPoint)
		{
			var faces = ((IVertex<FlatHexPoint>)vertexPoint).GetVertexFaces();

			return faces.Any(Contains);
		}

		private bool IsInsideEdgeGrid(FlatRhombPoint edgePoint)
		{
			var faces = ((IEdge<FlatHexPoint>)edgePoint).GetEdgeFaces();

			return faces.Any(Contains);
		}

		#region IVertexAndEdgeGrid Members

		public IGrid<TNewCell, PointyTriPoint> MakeVertexGrid<TNewCell>()
		{
			// Every vertex of every contained cell is collected, shared vertices repeated, only to
			// measure the storage bounds.
			var vertices = (from hexPoint in this from point in hexPoint.GetVertices() select point).ToList();

			var storageMine = PointyTriGrid<TNewCell>.CalculateStorage(vertices);

			// The lower corner of the bounds becomes the grid offset. The containment lambda adds
			// this offset back to each point before testing its faces.
			var gridOffset = PointyTriGrid<TNewCell>.GridPointFromArrayPoint(storageMine.offset);

			return new PointyTriGrid<TNewCell>(
				storageMine.dimensions.X, 
				storageMine.dimensions.Y, 
				x => IsInsideVertexGrid(x + gridOffset),
				gridOffset);
		}

		public IGrid<TNewCell, FlatRhombPoint> MakeEdgeGrid<TNewCell>()
		{
			var edges = (from hexPoint in this from point in hexPoint.GetEdges() select point).ToList();

			var storageMine = FlatRhombGrid<TNewCell>.CalculateStorage(edges);

			var gridOffset = FlatRhombGrid<TNewCell>.GridPointFromArrayPoint(storageMine.offset);

			// Each coordinate is rounded down to an even value, so offset (3, 4) has remainder (1,
			// 0) and becomes (2, 4).
			var remainder = new FlatHexPoint(GLMathf.Mod(gridOffset.X, 2), GLMathf.Mod(gridOffset.Y, 2));
			FlatHexPoint correctOffet = gridOffset.Subtract(remainder);

			// Rounding the offset down can move the start back by one per axis. The two extra
			// columns and rows keep the measured bounds inside the storage.
			return new FlatRhombGrid<TNewCell>(
				storageMine.dimensions.X + 2, 
				storageMine.dimensions.Y + 2, 
				IsInsideEdgeGrid,
				correctOffet);
		}
		#endregion
	}
}
