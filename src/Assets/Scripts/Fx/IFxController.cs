/*
 * Declares the effects applied to grid entities: a puff, a slide to a new position over a
 * duration, a boom on a gun, a helmet fall, disappearing, placing a new finish and marking a
 * sleepy point. Several take a callback argument.
 */
using Assets.Scripts.Grid;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Fx
{
	public interface IFxController
	{
		void Puff(CatController catController, System.Action callback);
		void Slide(MapEntity mapEntity, Vector3 newPosition, System.Action callback, float duration);
		void Boom(GunController gunController);
		void PutNewFinish(RectPoint prevPoint, RectPoint point, System.Action callback);
		void Disappear(MapEntity mapEntity);
		void HelmetFall(CatController catController, System.Action callback);
		void AddSleepy(RectPoint point);
	}
}
