// Stand-in for Gamelogic Grids' RectGrid: a grid of square cells, stored with RectPoint (x, y) in
// array slot (x, y).
namespace Gamelogic.Grids
{
	public class RectGrid<TCell> : AbstractUniformGrid<TCell, RectPoint>
	{
		private RectGrid(int width, int height)
			: base(width, height, point => true, point => point, point => point, RectPoint.MainDirections)
		{
		}

		/// <summary>Every point with 0 &lt;= X &lt; width and 0 &lt;= Y &lt; height.</summary>
		public static RectGrid<TCell> Rectangle(int width, int height)
		{
			return new RectGrid<TCell>(width, height);
		}

		public int Width { get { return width; } }
		public int Height { get { return height; } }

		protected override RectPoint GridOrigin { get { return RectPoint.Zero; } }

		public override IGrid<TNewCellType, RectPoint> CloneStructure<TNewCellType>()
		{
			return new RectGrid<TNewCellType>(width, height);
		}

		protected override RectPoint PointFromArrayPoint(int aX, int aY)
		{
			return new RectPoint(aX, aY);
		}

		protected override ArrayPoint ArrayPointFromPoint(int hX, int hY)
		{
			return new ArrayPoint(hX, hY);
		}

		protected override ArrayPoint ArrayPointFromPoint(RectPoint point)
		{
			return new ArrayPoint(point.X, point.Y);
		}
	}
}
