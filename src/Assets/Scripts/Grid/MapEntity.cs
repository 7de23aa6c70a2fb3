/*
 * The base class for grid pieces. It holds a RectPoint position, layer and flags, plus virtual
 * hooks that subclasses override. FillPossibleMoves lists jumps for movable cats: over an adjacent
 * obstacle onto a free cell two steps away, in any of eight directions. Slide may record an undo
 * step, updates the entity registry, then hands the animation to the fx controller. Rotation is
 * kept only in the transform's z angle, which GetArrowVector, GetAngle and ToJson read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.Fx;
using Assets.Scripts.Input;
using Assets.Scripts.Nodes;
using Assets.Scripts.Undo;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public abstract class MapEntity : MonoBehaviour
	{
		public RectPoint point;

		private RectPoint[] directions = { RectPoint.North,
			RectPoint.NorthEast, RectPoint.East, RectPoint.SouthEast,
			RectPoint.South, RectPoint.SouthWest, RectPoint.West,
			RectPoint.NorthWest
		};

		public virtual void OnHoppedOver(Action callback)
		{
			callback();
		}

		public virtual MapLayer Layer
		{
			get { return MapLayer.Top; }
		}

		public virtual bool IsRotatable
		{
			get { return false; }
		}

		public virtual bool IsObstacle
		{
			get { return false; }
		}

		public void FillPossibleMoves(RectGrid<CellController> grid,
		                              List<MoveAction> possibleMoves)
		{
			// Only cats that are not FixedCatController get moves. For example, a cat at (2,2)
			// checking East needs an obstacle at (3,2) and no obstacle at (4,2).
			if (!(this is CatController) || this is FixedCatController)
			{
				return;
			}

			foreach (RectPoint direction in directions)
			{
				CheckDirection(grid, direction, possibleMoves);
			}
		}

		private void CheckDirection(RectGrid<CellController> grid, RectPoint direction,
		                            List<MoveAction> possibleMoves)
		{
			RectPoint checkPoint1 = point + direction;
			// Points off the grid count as null, so no move can land beyond the edge.
			CellController cell1 = grid.Contains(checkPoint1) ? grid[checkPoint1] : null;

			RectPoint checkPoint2 = checkPoint1 + direction;
			CellController cell2 = grid.Contains(checkPoint2) ? grid[checkPoint2] : null;

			if (cell1 != null && cell2 != null)
			{
				bool hasObstacle1 = cell1.HasObstacle;
				bool hasObstacle2 = cell2.HasObstacle;

				if (hasObstacle1 && !hasObstacle2)
				{
					possibleMoves.Add(new MoveAction {point1 = point, point2 = checkPoint2});
				}
			}
		}

		public void Slide(Vector3 newPosition, RectPoint p1, RectPoint p2, bool ignoreUndo, Action callback, float duration = 0.3f)
		{
			// An undo step is recorded only when the fx controller is the concrete FxController.
			if (!ignoreUndo)
			{
				if (Singleton<InputController>.Instance.fxController is FxController)
				{
					MapEntity entity = SimpleSingleton<EntitiesController>.Instance.GetByPoint(p1, MapLayer.Bg, null);
					// The undo record swaps p1 and p2, so replaying it slides the entity back. It
					// also notes whether the origin's Bg cell held a SimpleArrowController, and
					// that entity's angle.
					Singleton<InputController>.Instance.steps.Last().AddSlide(new SlideStep
					                                                    {
							                                                    p1 = p2
							                                                    , p2 = p1
							                                                    , hasSimpleArrow = entity is SimpleArrowController
							                                                    , arrowAngle =
									                                                    entity == null ? 0 : SimpleSingleton<EntitiesController>.Instance.GetByPoint(p1, MapLayer.Bg, null)
											                                                    .GetAngle()
					                                                    });
				}
			}

			InputController input = Singleton<InputController>.Instance;
			// The registry is updated before the animation starts, so lookups see the new point
			// while the tween runs.
			SimpleSingleton<EntitiesController>.Instance.MoveToOnlyPoint(GridBuilder.map[newPosition], this);
			input.fxController.Slide(this, newPosition, callback, duration);
		}

		public virtual void KillTweens()
		{
		}

		public virtual void UpdateView()
		{
		}

		public virtual void Init()
		{
		}

		public Vector3 GetPosition()
		{
			return GridBuilder.map[point];
		}

		private readonly RectPoint[] Vectors = new[]
		                               {
				                               RectPoint.West, RectPoint.South
				                               , RectPoint.East, RectPoint.North
		                               };

		public RectPoint GetArrowVector()
		{
			var degrees = transform.localEulerAngles.z;

			// z is in [0, 360): 0 gives West, 90 gives South, 180 gives East and 270 gives North.
			// Fractions truncate, so 89.9 gives West.
			int i = (int)((degrees / 90) % 4);
			
			return Vectors[i];
		}

		public virtual void Rotate()
		{
			Vector3 localEulerAngles = transform.localEulerAngles;
			// Each call turns the entity by -90 degrees. z 0 reads back as 270, which moves the
			// arrow from West to North.
			localEulerAngles.z = (localEulerAngles.z - 90);
			transform.localEulerAngles = localEulerAngles;
		}

		public float GetAngle()
		{
			return transform.localEulerAngles.z%360;
		}

		public JsonMapEntity ToJson()
		{
			return new JsonMapEntity
			       {
			       		name = GetName()
					       , position = new []
					                    {
					                    point.X
							                    , point.Y
					                    }
					       , arrowAngle = GetAngle()
			       };
		}

		public String GetName()
		{
			// For example, HeavyGunController gives "HeavyGun". The name is used in the JSON form.
			return GetType().Name.Replace("Controller", string.Empty);
		}
	}
}
