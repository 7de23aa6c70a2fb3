/*
 * A gun with the "ICE" postfix. When hopped over, it slides one cell against its firing direction
 * if that cell is on the grid and has no obstacle. Otherwise it calls back at once.
 */
using System;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace Assets.Scripts.Grid
{
	public class HeavyGunController : GunController
	{
		public override void OnHoppedOver(Action callback)
		{
			RectPoint arrowVector = GetArrowVector();

			var oppositeVector = arrowVector.Negate();

			// For example, a gun facing East at (3,2) targets (2,2).
			RectPoint oppositeCellPosition = point + oppositeVector;

			if (GridBuilder.grid.Contains(oppositeCellPosition)
			    && !GridBuilder.grid[oppositeCellPosition].HasObstacle)
			{
				Slide(GridBuilder.map[oppositeCellPosition], point, oppositeCellPosition, false, callback, .3f);
			}
			else
			{
				callback();
			}
		}

		public override string GetPostfix()
		{
			return "ICE";
		}
	}
}
