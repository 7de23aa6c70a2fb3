/*
 * A cat whose helmet takes the first jump-over. The first PuffOnJumpOver calls the fx controller's
 * HelmetFall, sets hatTaken and, where undo is active, queues an undo action. Later jump-overs use
 * the normal puff. CreateHelmet spawns a pooled helmet under Body in its resting pose.
 * PlayHelmetFall detaches the helmet and despawns it after one second. PlayHelmetFallBackwards
 * spawns a new helmet and plays the fall clip in reverse.
 */
using System;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Fx;
using Assets.Scripts.Input;
using Assets.Scripts.Undo;
using Assets.Scripts.Utils;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using PathologicalGames;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public class DoubleCatController : CatController
	{
		private Animation helmet;
		
		public override void PuffOnJumpOver(Action callback)
		{
			if (!hatTaken)
			{
				Singleton<InputController>.Instance.fxController.HelmetFall(this, callback);
			
				
				SetHatTaken(true);
				if (Singleton<InputController>.Instance.fxController is FxController)
				{
				
				
					// The point is copied now. On undo, the action looks the cat up at this cell
					// on the Top layer, replays the helmet and clears hatTaken.
					RectPoint p = point;
					Singleton<InputController>.Instance.steps.Last().AddAction(() =>
					{
						var doubleCat = SimpleSingleton<EntitiesController>.Instance.GetByPoint(p, MapLayer.Top, null) as DoubleCatController;
						doubleCat.PlayHelmetFallBackwards();
						doubleCat.SetHatTaken(false);
					});
				}
			}
			else
			{
				base.PuffOnJumpOver(callback);
			}
		}

		private bool hatTaken = false;
		
		public void SetHatTaken(bool isHatTaken)
		{
			this.hatTaken = isHatTaken;
		}

		public override void Init()
		{
			base.Init();
			CreateHelmet();
			hatTaken = false;
		}

		private void CreateHelmet()
		{
			if (helmet == null)
			{
				 // A helmet is spawned only when none is held. PlayHelmetFall sets the field to
				 // null, so the next call spawns a new one.
				 helmet = PoolManager.Pools["CommonPool"].Spawn(Singleton<Prefabs>.Instance.helmet).GetComponent<Animation>();
			}

			helmet.transform.localScale = GridBuilder.scale;
				
			helmet.transform.parent = transform.Find("Body");
			helmet.transform.SetLocalXYZ(0, 89, 0.1f);
				
			// Sampling frame 0 puts the helmet in the clip's starting pose.
			helmet.GetClip("HelmetFalling").SampleAnimation(helmet.gameObject,0);
		}

		public void PlayHelmetFallBackwards()
		{

			print("play backwards");
			CreateHelmet();
			// Starting at 1s and playing at speed -5 runs the clip backwards to 0 in about 0.2s.
			helmet["HelmetFalling"].time = 1f;
			helmet["HelmetFalling"].speed = -5f;

			helmet.Play("HelmetFalling");
		}
		public void PlayHelmetFall(float time = 0)
		{
			helmet.transform.parent = null;
			
			helmet["HelmetFalling"].time = time;
			helmet["HelmetFalling"].speed = 1f;
			
			helmet.Play("HelmetFalling");
			
			var fallingHelmet = helmet;

			helmet = null;
			
			// A local copy keeps the helmet for the despawn, because the field is set to null
			// above.
			Timer.Instance.DoAfterTime(1, () => PoolManager.Pools["CommonPool"].Despawn(fallingHelmet.transform));
			
		}

		public bool IsHatTaken()
		{
			return hatTaken;
		}
	}
}
