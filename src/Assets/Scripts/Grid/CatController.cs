/*
 * A cat that acts as an obstacle. It shows eye and pupil sprites chosen per level and grid point,
 * and it animates jumps, squeeze and idle clips, pupil glances and a selection marker. Awake
 * caches the Eyes and Pupils sprites. Each Init turns Body and Shadow back on, hides the selection
 * and picks sprites. Jump chooses a tween shape by comparing the two grid points and calls the
 * caller's callback when the tween ends. EyesMotion, SetPupilsLerp and the OnKill handler share
 * eyesMotionSequence, so starting one glance stops the last.
 */
using System;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;


namespace Assets.Scripts.Grid
{
	public class CatController : MapEntity
	{
		public ParticleSystem puff;

		public Transform      Selection;

		// pupils
		public Sequence eyesMotionSequence;

		/// <summary>
		/// This stays null if the cat has no Body/Eyes child, and EyesMotion and Randomize then
		/// skip their sprite work.
		/// </summary>
		private tk2dBaseSprite eyes;

		public override bool IsObstacle
		{
			get { return true; }
		}

		public tk2dBaseSprite Pupils
		{
			get { return pupils; }
		}

		private tk2dBaseSprite pupils;

		// cat jump
		public Sequence JumpSequence;


		private void Awake()
		{
			Transform eyesTransform = transform.Find("Body/Eyes");
			if (eyesTransform)
			{
				eyes = eyesTransform.GetComponent<tk2dBaseSprite>();
			}
			
			if (eyesTransform)
			{
				// Pupils is looked up only when Eyes exists, so later Pupils calls in this class
				// are guarded by either an eyes check or a Pupils check.
				pupils = transform.Find("Body/Eyes/Pupils").GetComponent<tk2dBaseSprite>();
			}
			
			// EnableHighlight reads Selection with no null check, so Selection must be assigned
			// before Awake runs.
			EnableHighlight(false);
		}

		public override void Init()
		{
			base.Init();
			
			// Init forces Body and Shadow back on, so the cat is visible whatever state this
			// object was left in.
			transform.Find("Body").gameObject.SetActive(true);
			transform.Find("Shadow").gameObject.SetActive(true);

			EnableHighlight(false);
			
			Randomize();
		}

		public void PuffOnShot(Action callback)
		{
			// Both puff variants hand the callback to the fx controller, which is expected to call
			// it when the effect ends. DoubleCatController overrides only PuffOnJumpOver.
			Singleton<InputController>.Instance.fxController.Puff(this, callback);
		}

		public virtual void PuffOnJumpOver(Action callback)
		{
			Singleton<InputController>.Instance.fxController.Puff(this, callback);
		}

		public override void KillTweens()
		{
			// Kills tweens whose target is the pupils transform or the cat's own transform.
			if (Pupils)
			{
				Pupils.transform.DOKill();
			}
			transform.DOKill();
		}

		public void EnableHighlight(bool isEnable)
		{
			Selection.gameObject.SetActive(isEnable);
		}

		public void EyesMotion()
		{
			if (!eyes)  {return;}
			
			// kill eyes
			if (eyesMotionSequence != null)
			{
				eyesMotionSequence.Kill();
			}
			
			// The OnKill handler clears the field and snaps the pupils back to centre, so stopping
			// the glance early still leaves the eyes centred. Steps: centre in 0.1s, look left to
			// x -15 in 0.2s, wait 0.5s then look right in 0.3s, wait 0.5s then return to 0 in
			// 0.2s, about 1.8s in all.
			eyesMotionSequence = DOTween.Sequence()
			   .OnKill(() =>
			   {
				   eyesMotionSequence = null;
				   Pupils.transform.localPosition = Vector3.back * 0.05f;
			   })
			   .Append(Pupils.transform.DOLocalMove(Vector3.back * 0.05f, 0.1f))
					.Append(Pupils.transform.DOLocalMoveX(-15, 0.2f))
					.Append(Pupils.transform.DOLocalMoveX(15, 0.3f).SetDelay(0.5f))
					.Append(Pupils.transform.DOLocalMoveX(0, 0.2f).SetDelay(0.5f));
		}


		private void Randomize()
		{			
			// Fixed cats keep the sprites set on their prefab.
			if (this is FixedCatController) {return;}
			
			// Element 0 picks the eye set and element 1 picks the pupil variant. For example, {2,
			// 3} gives "Eyes2" and "Eyes2Pupils3".
			int[] eyesValues = CachedSettings.GetEyesValues(Settings.Instance.GetLevelName(), point);
			
			string eyesName = "Eyes" + eyesValues[0];
			
			// EYES	
			if (eyes)
			{
				eyes.SetSprite(eyesName);
			}
			
			// PUPILS
			if (eyes)
			{
				
				// The pupil sprite name builds on the eye name, so the pupils always come from the
				// same set as the eyes.
				string pupilsName = eyesName + "Pupils"  + eyesValues[1];

				Pupils.SetSprite(pupilsName);
			}
		}
		
		// jump
		
		private float gravity = 13500f;
		/// <summary>
		/// gravity and jumpSpeedY drive the frame-by-frame motion in Update. Update lowers
		/// jumpSpeedY each frame.
		/// </summary>
		private float jumpSpeedY = 2250f;


		/// <summary>
		/// Only SetPositionVersion sets isJumping to true, and until then Update returns at once.
		/// </summary>
		private bool  isJumping;
		private float targetX;
		private float directionX;
		private float diffX;

		
		
		private float initX;

		private Action jumpCallback;

		public void Jump(Vector3 newPosition, RectPoint p1, RectPoint p2 , Action callback, float duration = 0.25F)
		{
			JumpStartSound();

			// Z -5 draws the cat in front of other pieces while it jumps. The done callback puts Z
			// back to 0 before it runs the caller's callback.
			transform.SetLocalZ(-5);

			// blocks any interactions
			TweenCallback done = () =>
			                     {
				                     transform.SetLocalZ(0);
				                     JumpEndSound();
				                     callback();
			                     };

			// Same row gives an arc through TweenVersion. Same column gives a two-stage vertical
			// move. Any other pair gives a diagonal move.
			if (p1.Y == p2.Y)
			{
				TweenVersion(newPosition, done, duration);
			}
			else if (p1.X == p2.X)
			{
				float startY = transform.position.y;

				Sequence verticalSequence = DOTween.Sequence();
				float durationDown = duration / 2f;

				float deltaY = newPosition.y - startY;

				// For example, with start y 0, target y 300 and duration 0.25: the cat eases in to
				// y 150 over 0.125s, then moves to 300 with an OutBack overshoot, and done fires
				// at the end.
				verticalSequence.Append(transform.DOMoveY(newPosition.y - deltaY / 2f, durationDown).SetEase(Ease.InCirc))
				               .Append(transform.DOMoveY(newPosition.y, durationDown).SetEase(Ease.OutBack).OnComplete(done));
			}
			else
			{
				Sequence sequence = DOTween.Sequence();
				float startY = transform.position.y;

				float deltaY = newPosition.y - startY;

				
				// y jump
				Sequence ySequence = DOTween.Sequence();
				
				// startY + deltaY equals newPosition.y, so Y goes straight to the target over the
				// full duration. Y runs alongside the linear X move, and done fires when X
				// completes.
				ySequence.Append(transform.DOMoveY(startY + deltaY, duration).SetEase(Ease.OutFlash));

				// x move
				
				sequence.Append(transform.DOMoveX(newPosition.x, duration)
				                         .SetEase(Ease.Linear).OnComplete(done))
				             .Join(ySequence);
			}
		}

		public void TweenVersion(Vector3            newPosition, TweenCallback tweenCallback,
		                         float              duration)
		{
			// JumpSequence is public and set to null on kill, so callers can test for a running
			// row jump or stop it. Only this row path stores its sequence.
			JumpSequence = DOTween.Sequence();

			JumpSequence.OnKill(() => { JumpSequence = null; });

			float startY = transform.position.y;


			// y jump
			
			Sequence ySequence = DOTween.Sequence();
			
			// The arc rises 200 units over half the duration and falls back to startY over the
			// other half. For example, duration 0.25 gives 0.125s up and 0.125s down.
			float initialJump = 200f;

			float durationHalf = duration / 2f;
			ySequence.Append(transform.DOMoveY(startY + initialJump, durationHalf).SetEase(Ease.OutFlash));
			ySequence.Append(transform.DOMoveY(startY, durationHalf).SetEase(Ease.InFlash));

			// x move
			
			JumpSequence.Append(transform.DOMoveX(newPosition.x, duration)
			                             .SetEase(Ease.Linear).OnComplete(tweenCallback))
			            .Join(ySequence);
		}

		public void Squeeze()
		{
			GetComponent<Animation>()
					.Play("CatSqueeze");
		}

		public void WarmUpPuff()
		{
			puff.Play();
		}
		
		public void Idle()
		{
			GetComponent<Animation>()
					.Play("CatIdle");
		}
		
		public void JumpStartSound()
		{
			GetComponent<Animation>()
					.Play("CatJumpStart");
		}
		public void JumpEndSound()
		{
			GetComponent<Animation>()
					.Play("CatJumpEnd");
		}
		/// <summary>
		/// Saves the target and the direction of travel that Update uses. The callback is wrapped
		/// so Update can call it once.
		/// </summary>
		private void SetPositionVersion(Vector3 newPosition, TweenCallback tweenCallback)
		{
			jumpCallback = () => { tweenCallback(); };

			targetX = newPosition.x;

			diffX = targetX - transform.position.x;

			initX = transform.position.x;

			directionX = (targetX > transform.position.x ? 1 : -1);
			isJumping = true;
		}

		void Update()
		{
			if (!isJumping)
			{
				return;
			}

			bool isComplete;
			// The jump is complete once x reaches or passes targetX in the direction of travel, so
			// overshooting within one frame still ends the jump.
			if (directionX > 0)
			{
				isComplete = transform.position.x >= targetX;
			}
			else
			{
				isComplete = transform.position.x <= targetX;
			}

			if (isComplete)
			{
				if (isJumping)
				{
					jumpCallback();
					isJumping = false;
				}

				return;
			}


			// Velocity combines a fixed horizontal 1500 units per second with the current vertical
			// jumpSpeedY. The next position is taken by moving velocity × deltaTime from the
			// current one.
			Vector2 speed = new Vector2(1500, 0);
			Vector2 vel = new Vector2(speed.x, speed.y + jumpSpeedY);

			// apply speed!
			Vector3 newPos = transform.position + (Vector3) (vel * Time.deltaTime);

			transform.position = newPos;

			// jump speed increases over time (gravity takes over)

			jumpSpeedY -= gravity * Time.deltaTime;
		}

		public void SetPupilsLerp(Vector3 newPos)
		{
			// Steering the pupils by hand stops any scripted glance first. Its OnKill snaps the
			// pupils to centre before the lerp runs. A factor of 5 × deltaTime moves about 8% of
			// the remaining distance per frame at 60 fps.
			if (eyesMotionSequence != null)
			{
				eyesMotionSequence.Kill();
			}
			if (Pupils)
			{
				Pupils.transform.localPosition = Vector3.Lerp(Pupils.transform.localPosition, 
						newPos, 5 * Time.deltaTime);
			}
		}

		public void ResetPupils(Vector3 newPos)
		{
			if (Pupils)
			{
				// ResetPupils does not kill eyesMotionSequence, so a running glance can still be
				// moving the pupils during this 0.3s tween.
				Pupils.transform.DOLocalMove(newPos, 0.3f);
			}
		}

		public bool IsSelected()
		{
			// Selection state is read from the marker's active flag, so EnableHighlight is the
			// only switch for it.
			return Selection.gameObject.activeSelf;
		}
	}
}
