/*
 * Does the same work as the animated effects controller, but with no animation or sound. Each
 * method applies its end state at once and calls the callback right away. Puff and Disappear
 * destroy the entity directly instead of despawning it after a tween. Slide snaps to the new
 * position. AddSleepy makes the cell fixed but writes nothing to the save data.
 */
using System;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using UnityEngine;

namespace Assets.Scripts.Fx
{
	public class NullFxController : IFxController
	{
		public void Puff(CatController catController, Action callback)
		{
			var point = catController.point;
			
			SimpleSingleton<EntitiesController>.Instance.DestroyByPoint(point, MapLayer.Top);
			
			callback();
		}

		public void Slide(MapEntity mapEntity, Vector3 newPosition, Action callback, float duration = 0.6F)
		{
			mapEntity.transform.position = newPosition;
			callback();
		}

		/// <summary>
		/// Has no visual or state effect, so a shot leaves the board unchanged.
		/// </summary>
		public void Boom(GunController gunController)
		{

		}

		/// <summary>
		/// Moves no finish entity here; only the callback runs.
		/// </summary>
		public void PutNewFinish(Gamelogic.Grids.RectPoint prevPoint, Gamelogic.Grids.RectPoint point, Action callback)
		{
			callback();
		}

		public void Disappear(MapEntity mapEntity)
		{
			var point = mapEntity.point;
			SimpleSingleton<EntitiesController>.Instance.DestroyByPoint(point, MapLayer.Bg);
		}

		public void HelmetFall(CatController catController, Action callback)
		{
			callback();
		}

		public void AddSleepy(Gamelogic.Grids.RectPoint point)
		{
			SimpleSingleton<EntitiesController>.Instance.ReplaceWithFixed(point);
		}
	}
}
