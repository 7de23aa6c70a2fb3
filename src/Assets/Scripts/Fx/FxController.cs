/*
 * Plays the visual and sound effects for board events (helmet falls, puffs, slides, shots, finish
 * moves and fades) and tells the caller when each one is done. Most methods take a callback that
 * the game logic waits on. Pooled transforms go back to the "CommonPool" only after their tweens
 * finish. Positions come from the shared `GridBuilder.map`, so the grid must be built before any
 * effect runs. Puff also adds an undo action to the last input step, and AddSleepy saves sleepy
 * cells to the save data for each level.
 */
using System;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Assets.Scripts.Undo;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using PathologicalGames;
using State;
using UnityEngine;

namespace Assets.Scripts.Fx
{
	public class FxController : IFxController
	{
		public void HelmetFall(CatController catController, Action callback)
		{
			(catController as DoubleCatController).PlayHelmetFall(0f);
			
			AbstractMonoView<BoardViewHandler>.Instance.PlayMetal();
			
			callback();
		}

		public void AddSleepy(RectPoint point)
		{
			// Everything after the nightcap animation runs in its callback: the cat becomes fixed,
			// then the point is saved.
			Views.Get<BoardViewHandler>().LaunchNightcap(SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Top), () =>
			{
				SimpleSingleton<EntitiesController>.Instance.ReplaceWithFixed(point);

				var levelName = AbstractLazySingleton<Settings>.Instance.GetLevelName();
				
				// The save keeps one sleepy list per level name, created on first use, and each
				// entry is an X, Y pair.
				if (!InputController.save.sleepyLists.ContainsKey(levelName))
				{
					InputController.save.sleepyLists.Add(levelName, new SleepyList());
				}

				InputController.save.sleepyLists[levelName].list.Add(new[] {point.X, point.Y});

				// The game is saved at once, so a sleepy cell stays even if the level is left
				// right away.
				AbstractLazySingleton<StateHolder>.Instance.SaveGame();

				MonoBehaviour.print("sleepy added");
            
			});
		}

		public void Puff(CatController catController, Action callback)
		{
			var puffPs = catController.puff;

			var transform = catController.transform;
			var point = catController.point;

			//hack for nightcap.
			var withoutHelmet = catController is DoubleCatController && ((DoubleCatController) catController).IsHatTaken();
			
			// Registers on the most recent input step, so undoing that step recreates the same cat
			// prefab at the same point. `Last()` throws if no step has been recorded yet.
			Singleton<InputController>.Instance.steps.Last().AddAction(() =>
			{
				var newCat = SimpleSingleton<EntitiesController>.Instance.CreateMapEntity(point, Singleton<Prefabs>.Instance.GetByName(catController.GetName())) as CatController;

				if (withoutHelmet)
				{
					MonoBehaviour.print("without helmet");
					var doubleCatController = (DoubleCatController) newCat;
					doubleCatController.PlayHelmetFall(1);
					doubleCatController.SetHatTaken(true);
				}
			});
			
			puffPs.Play();

			SimpleSingleton<EntitiesController>.Instance.ReparentByPoint(point, MapLayer.Top);
			
			// The callback fires before the puff animation ends, so game logic goes on while the
			// cat is still being hidden and despawned.
			callback();

			AbstractMonoView<BoardViewHandler>.Instance.PlayWoosh();

			var puffTween = DOTween.Sequence();
			
			// Both tweens move the particle system to the z it already has, so nothing visibly
			// moves; they work as timers. The body and shadow hide after 0.01 s, and the transform
			// is despawned about 1 s later.
			puffTween.Append(puffPs.transform.DOLocalMoveZ(puffPs.transform.localPosition.z, 0.01f).OnComplete(() =>
			{
				transform.Find("Body").gameObject.SetActive(false);
				transform.Find("Shadow").gameObject.SetActive(false);
			}));
			
			puffTween.Append(puffPs.transform.DOLocalMoveZ(puffPs.transform.localPosition.z, 1f));
			
			puffTween.OnComplete(() =>
			{
				PoolManager.Pools["CommonPool"].Despawn(transform);
			});
		}

		public void Slide(MapEntity mapEntity, Vector3 newPosition, Action callback, float duration)
		{
			AbstractMonoView<BoardViewHandler>.Instance.PlaySlide();
			mapEntity.transform.DOMove(newPosition, duration).OnComplete(() => { callback(); });
		}

		public void Boom(GunController gunController)
		{
			AbstractMonoView<BoardViewHandler>.Instance.PlayShot();
			
			gunController.boom.Play();
		}

		public void PutNewFinish(RectPoint prevPoint, RectPoint point, Action callback)
		{
			SimpleSingleton<EntitiesController>.Instance.DestroyByPoint(prevPoint, MapLayer.Fin);
			var finish = SimpleSingleton<EntitiesController>.Instance.CreateMapEntity(point, Singleton<Prefabs>.Instance.GetByName("Finish"));
			finish.transform.position = GridBuilder.map[prevPoint];

			var appearTween = DOTween.Sequence();

			var dest = GridBuilder.map[point];
			var distance = Vector3.Distance(dest, finish.transform.position);
			// The duration grows with distance at 300 units per second, so a move of 600 units
			// takes 2 s. If the two points are the same, it takes 0 s.
			var timeLen = distance / 300f;
			
			appearTween.Append(finish.transform.DOMove(dest, timeLen));
			
			appearTween.OnComplete(() => { callback(); });
		}

		public void Disappear(MapEntity mapEntity)
		{
			var point = mapEntity.point;
			SimpleSingleton<EntitiesController>.Instance.ReparentByPoint(point, MapLayer.Bg);

			// Fades the whole transform to alpha 0 over 0.3 s, and only then returns it to the
			// pool.
			var disappearTween = Constants.DOFadeTransform(mapEntity.transform, 0, duration: 0.3f);

			disappearTween.OnComplete(() =>
			{
				PoolManager.Pools["CommonPool"].Despawn(mapEntity.transform);
			});
		}
	}
}
