/*
 * Converts between flat-hex grid points and 2D world positions. Columns are three quarters of a
 * cell width apart, and each X step also raises the column by half a cell height.
 */
using UnityEngine;

namespace Gamelogic.Grids
{
	[Version(1, 0, 0)]
	public class FlatHexMap : AbstractMap<FlatHexPoint>
	{
		private readonly float hexWidth;

		#region Constructors
		public FlatHexMap(Vector2 cellDimensions) : base(cellDimensions)
		{
			// For example, a cell width of 2 gives a column spacing of 1.5.
			hexWidth = 1.5f * cellDimensions.x / 2;
		}
		#endregion

		#region Map Members
		public override Vector2 GridToWorld(FlatHexPoint point)
		{
			var x = point.X * hexWidth;
			var y = (point.X / 2f + point.Y) * cellDimensions.y;

			return new Vector2(x, y);
		}


		public override FlatHexPoint RawWorldToGrid(Vector2 point)
		{
			var crossLength = hexWidth / 1.5f;

			var ySkew = point.y / cellDimensions.y;

			var yp = point.x / crossLength;

			var a = Mathf.FloorToInt(yp - ySkew);
			var b = Mathf.FloorToInt(yp + ySkew);
			var c = Mathf.FloorToInt(-2 * ySkew);

			var x = Mathf.FloorToInt((a + c + 2) / 3f);
			var y = Mathf.FloorToInt((b - c + 1) / 3f);

			var z = -x - y;

			return new FlatHexPoint(-z, -x);
		}
		#endregion
	}
}
