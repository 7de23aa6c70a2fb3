/*
 * Shows the end-of-level victory popup and drives its animations, button handlers and saving. Open
 * lays out a row of stars, or a single crown, on an arc via PrepareStars and GetStarLocalPosition.
 * It then builds one intro sequence that slides the plate and bottom parts in, fades in the shine
 * and plays the earned-star animation from MakeStarActvie. It also wires the Back, more-stars and
 * next clicks, records the level as completed and shows the coin reward. Killing the intro
 * sequence saves the game locally and to the cloud. Close finishes the intro, tweens everything
 * back out, and calls the base Close only when that exit sequence completes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;
using Assets.Scripts.LevelsView;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.VictoryViewBehaviour;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Fx;
using Gamelogic;
using Gamelogic.Extensions;
using PathologicalGames;
using UnityEngine;

namespace Assets.Scripts.View
{
	[BindingValue("VictoryView")]
	public class VictoryViewHandler : MyViewHandler<VictoryViewHandler>
	{
		public Transform VictoryBottomStars;

		public ParticleSystem Confetti;

		public tk2dSprite Star;

		public tk2dSprite Crown;

		public Transform Shine;

		public Transform ShineShadow;

		public Transform VictoryPlate;

		public Transform StarsRoot;

		public GameObject MoreSolutionsButton;

		public ParticleSystem CrownExplosion;

		/// <summary>
		/// Set from the open arguments; makes PrepareStars show a single crown even when not every
		/// variant is saved as completed.
		/// </summary>
		private bool _forceCrown;

		public Transform[] BottomParts;

		/// <summary>
		/// The intro tween, reset to null in its OnKill so OnClickNext and Close can tell whether
		/// it is still alive.
		/// </summary>
		private Sequence openSeq;

		/// <summary>
		/// Sprites spawned by PrepareStars, indexed by star number; MakeStarActvie reads
		/// stars[currentStar], so currentStar must be below the count.
		/// </summary>
		private List<tk2dBaseSprite> stars = new List<tk2dBaseSprite>();

		private int currentStar;

		/// <summary>
		/// Radius of the star arc in local units, used by GetStarLocalPosition.
		/// </summary>
		private int radius = 250;

		/// <summary>
		/// Angular spacing in degrees between neighbouring stars on the arc.
		/// </summary>
		private int width = 26;

		/// <summary>
		/// Number of stars to show; overwritten from the open arguments and forced to 1 by
		/// PrepareStars when a crown replaces the row.
		/// </summary>
		private int amount = 2;

		private IVictoryViewBehavior _behaviour;

		protected override Expression<Func<object>> propertyExpression
		{
			get
			{
				return () => VictoryView.IsVisible;
			}
		}

		public override bool OnBackButton()
		{
			return true;
		}

		public override int ZOrder
		{
			get
			{
				return 1;
			}
		}

		public override void Open()
		{
			// The star count is the solution count clamped to 1..3, so no puzzle still gives one
			// star and five solutions give three.
			Open(
				new VictoryViewArgs()
				{
					amount = Mathf.Clamp(puzzle == null ? 0 : puzzle.solutions.Count, 1, 3),
					currentStar = Settings.Instance.solutionVariant
				},
				SimpleSingleton<HopOverVictoryViewBehavior>.Instance
			);
		}

		public void Open(VictoryViewArgs args, IVictoryViewBehavior behaviour)
		{
			_behaviour = behaviour;
			gameObject.SetActive(true);
			SimpleSingleton<AdMob>.Instance.HideBanner();
			behaviour.TryToShowRateUsPrompt();

			amount = args.amount;
			currentStar = args.currentStar;
			_forceCrown = args.forceCrown;

			// difference counts the stars after the current one, so amount 3 with currentStar 0
			// gives 2. The save lookup runs before CompleteCurrentLevel below, so it sees the save
			// as it was before this win.
			int difference = amount - (currentStar + 1);
			bool containsMoreStars = difference > 0 && !save.completed.ContainsKey(Settings.Instance.GetLevelNameWithVariant(currentStar));
			MoreSolutionsButton.SetActive(containsMoreStars);

			// Must run before MakeStarActvie, which indexes the stars built here; it may also
			// reset amount to 1.
			bool currentIsCrown = PrepareStars();

			openSeq = DOTween.Sequence();
		    
			// The bottom parts snap to zero and rise 354 units together, because the second tween
			// is joined to the first; at least two parts are required.
			foreach (var tr in BottomParts)
			{
				tr.DOComplete(false);
				tr.localPosition = new Vector3(0, 0, 0);
			}
			openSeq.Append(BottomParts[0].DOLocalMoveY(BottomParts[0].localPosition.y + 354, 0.3f));
			openSeq.Join(BottomParts[1].DOLocalMoveY(BottomParts[1].localPosition.y + 354, 0.3f));
		    
			var plate = VictoryPlate;
			plate.DOComplete(false);
			// The plate starts at y 1700 and bounces down to 965 over 0.7 s, alongside the bottom
			// parts.
			plate.localPosition = new Vector3(0, 1700, -11);
			openSeq.Join(plate.DOLocalMoveY(965, 0.7f).SetEase(Ease.OutBounce));

			var shine = Shine;
			var shineShadow = ShineShadow;

			// Both shine layers are made transparent at once and fade in after the slide-in group:
			// the shine to full and its shadow to 0.5625.
			shine.DOFadeTransform(0, 0, 0);
			shineShadow.DOFadeTransform(0, 0, 0);

			float duration = 0.7f;
			openSeq.Append(shine.DOFadeTransform(1, duration, 0));
			openSeq.Join(shineShadow.DOFadeTransform(0.5625f, duration, 0));

			if (!currentIsCrown)
				openSeq.Join(MakeStarActvie());
			else
				behaviour.PlayCrownSound();

			PlayConfetti();
			binding.SetOnClick(() => VictoryView.Back, Close);
			binding.SetOnClick(() => VictoryView.ClickMoreStars, () =>
			{
				// Advances only while another solution exists and the variant is below 2, which
				// matches the three-star cap. With 3 solutions, variant 1 moves to 2, while
				// variant 2 prints instead. The finish marker then animates to the new finish
				// point before the puzzle reloads behind a fade.
				if(Settings.Instance.solutionVariant < ((puzzle == null ? 0 : puzzle.solutions.Count) - 1) && Settings.Instance.solutionVariant<2)
				{
					Close();
					var cameFrom = puzzle.GetSolutionFinishPoint(Settings.Instance.solutionVariant);
					Settings.Instance.solutionVariant += 1;
					var curPoint = puzzle.GetSolutionFinishPoint(Settings.Instance.solutionVariant);
					InputController inputController = Singleton<InputController>.Instance;
					inputController.fxController.PutNewFinish(cameFrom, curPoint, () =>
					{
						Fader.Instance.FadeInOut(() => Singleton<InputController>.Instance.LoadPuzzle(false), 0.2f, false);
					});
				}
				else
				{
					print("no more stars");
				}
			});
			binding.SetOnClick(() => VictoryView.Click, () => OnClickNext());

			// The reward is read at index solutionVariant + 1, so variant 0 uses rewards[1]; coins
			// and bottom stars are drawn only when that index is in range.
			int[] rewards = Constants.GetRewardsByPack(Settings.Instance.GetPack());
			int solutionVariantPlusOne = Settings.Instance.solutionVariant + 1;

			if (puzzle != null)
			{
				InputController.save.CompleteCurrentLevel();
				if (solutionVariantPlusOne < rewards.Length)
				{
					int reward = rewards[solutionVariantPlusOne];
					binding.SetText(() => VictoryView.Coins, reward.ToString());
					LevelsViewControllerHandler.DrawStars(Settings.Instance.GetPack(),
						Settings.Instance.GetNumber(), VictoryBottomStars, puzzle.solutions.Count, Star, Crown, false, true);
				}
			}
			
			// Killing the intro, for example from OnClickNext, clears openSeq and saves the game
			// locally and to the cloud.
			openSeq.OnKill(() =>
			{
                openSeq = null;
				AbstractLazySingleton<State.StateHolder>.Instance.SaveGame();
				Platform.Platf.Inst.SaveGameInCloud();
			});
		}

		void OnClickNext()
		{
		    // Killing first runs the intro's OnKill save before the behaviour moves on.
		    if (openSeq != null)
		        openSeq.Kill();
			_behaviour.OnClickNext();
		}

		void PlayConfetti()
		{
			Confetti.gameObject.SetActive(true);
			Confetti.Play();
		}

		bool PrepareStars()
		{
			tk2dSprite sprite = Star;

			// Active stars from an earlier showing go back to the shared pool before new ones
			// spawn.
			SpawnPool pool = PoolManager.Pools["CommonPool"];

            foreach (Transform tr in StarsRoot.GetChildren())
            {
                if (!tr.gameObject.activeSelf)
                    continue;
                pool.Despawn(tr);
            }

			stars.Clear();

			// Counts variants 0..amount-1 saved under the base level name. If all are saved, or a
			// crown is forced, one crown replaces the row; for example, amount 2 with both saved
			// gives a crown and amount 1.
			var completedDictionary = InputController.save.completed;
			string baseLevelName = Settings.Instance.GetBaseLevelName();
			int completedCount = 0;
			for (int i = 0; i < amount; i++)
			{
				if (completedDictionary.ContainsKey(baseLevelName + "-" + i))
				{
					completedCount++;
				}
			}

			bool currentIsCrown = false;

			if (completedCount == amount || _forceCrown)
			{
				sprite = Crown;
				amount = 1;
				currentIsCrown = true;
			}

			for (int i = 0; i < amount; i++)
			{
				var star = pool.Spawn(sprite.transform);
				star.SetScaleXYZ(1, 1, 1);
				star.parent = StarsRoot;
				star.transform.localPosition = GetStarLocalPosition(i, amount);

				var spriteStar = star.GetComponent<tk2dBaseSprite>();
                
				if (sprite != Crown)
				{
					// A star is full when it comes before the current one or its variant is
					// already saved; the current star stays hollow until MakeStarActvie fills it.
					string spriteName = i < currentStar || save.completed.ContainsKey(
						Settings.Instance.GetLevelNameWithVariant(i)) ? 
						"IconStarFull" : "IconStarHollow";
					spriteStar.SetSprite(spriteName);
				}

				spriteStar.scale = new Vector3(1.6f, 1.6f, 1);
				spriteStar.color = Color.white;
				stars.Add(spriteStar);
			}
			return currentIsCrown;
		}

		Vector3 GetStarLocalPosition(int current, int amountArg)
		{
			// Angles spread symmetrically around 0 using integer division. For amount 3 the offset
			// is 39 - 13 = 26, giving -26, 0 and 26; amount 2 gives -13 and 13. Sine drives x and
			// cosine drives y, so angle 0 sits straight up at (0, 250, -1).
			int angle = current * width - (((amountArg) * width / 2) - width / 2);
			var vectorPos =
				new Vector3(
					(Mathf.Sin(angle * Mathf.PI / 180f) * radius), 
					(Mathf.Cos(angle * Mathf.PI / 180f) * radius),
					-1
					);
			return vectorPos;
		}

		Tween MakeStarActvie()
		{
			var center = GetStarLocalPosition(0, 1);

			tk2dBaseSprite sprite = stars[currentStar];

			// A spare full star is spawned over the current one, one unit lower in z, and grows
			// from zero. When it finishes, the real star switches to full and the overlay drops
			// back to scale zero.
			var achieved = (PoolManager.Pools["CommonPool"].Spawn(Star.transform)).GetComponent<tk2dBaseSprite>();
			achieved.transform.parent = sprite.transform.parent;

			achieved.transform.position = sprite.transform.position;
			achieved.transform.localScale = sprite.transform.localScale;
			achieved.scale = sprite.scale;
			achieved.color = Color.white;
			var position = achieved.transform.position;
			position.z -= 1;
			achieved.transform.position = position;
			achieved.SetSprite("IconStarFull");

			var sequence = DOTween.Sequence();

			var win = achieved.transform;
			win.DOComplete(false);
			win.SetScaleXYZ(0, 0, 1);
			sequence.Append(win.DOScale(new Vector3(1, 1, 1), 0.9f).SetEase(Ease.OutElastic)
				.SetDelay(0.1f).OnStart(() =>
				{
					if (puzzle != null)
						BoardViewHandler.Instance.PlayStar(currentStar);
				}).OnComplete(() =>
				{
					sprite.SetSprite("IconStarFull");
					win.SetScaleXYZ(0, 0, 1);
				}));

			// When the earned star is the last one (currentStar 2 of amount 3), all stars slide to
			// center and shrink. The overlay, already at zero scale, stays hidden for 0.3 s while
			// its start moves it to center, turns it into the crown and fires the explosion; it
			// then grows back.
			if (currentStar + 1 == amount)
			{
				var moveSequence = DOTween.Sequence();
				for (int i = 0; i < stars.Count; i++)
				{
					var seq = DOTween.Sequence();
					seq.Append(stars[i].transform.DOLocalMove(center, 0.35f));
					seq.Append(stars[i].transform.DOScale(Vector3.zero, 0.2f));
					moveSequence.Join(seq);
				}
				sequence.Append(moveSequence);
				sequence.Append(win.DOScale(new Vector3(0, 0, 1), 0.3f).SetEase(Ease.Linear)
					.OnStart(() =>
					{
						var newPosition = center + Vector3.back;
						win.localPosition = newPosition;
						achieved.SetSprite("IconCrown");
						CrownExplosion.Play(true);
						if (puzzle != null)
							BoardViewHandler.Instance.PlayStar(3);
					}));
				sequence.Append(win.DOScale(new Vector3(1, 1, 1), 0.8f)
					.SetEase(Ease.OutElastic));
			}
			return sequence.SetDelay(0.2f);
		}

		public override void Close()
		{
			if (gameObject == null)
				return;
			// Completing the intro with its callbacks snaps its tweens to their end before the
			// exit tweens start.
			if (openSeq != null && openSeq.IsActive())
				openSeq.Complete(true);
			var seq = DOTween.Sequence();
		    
			foreach (var tr in BottomParts)
			{
				tr.DOComplete(false);
				// These moves run on their own tweens, outside seq.
				tr.DOLocalMoveY(0, 0.4f);
			}

			VictoryPlate.DOComplete(false);
			seq.Join(VictoryPlate.DOLocalMoveY(1700, 0.7f));

			var shine = Shine;
			var shineShadow = ShineShadow;
			seq.Join(shine.DOFadeTransform(0, 0.35f, 0));
			seq.Join(shineShadow.DOFadeTransform(0, 0.35f, 0));
			// If seq is killed before finishing, the plate and parts snap to their closed
			// positions; the base Close runs only on completion.
			seq.OnKill(() =>
			{
				if (!seq.IsComplete())
				{
					VictoryPlate.SetLocalY(1700);
					foreach (var tr in BottomParts)
						tr.SetLocalY(0);
				}
			});
			seq.OnComplete(() =>
			{
				base.Close();
			});
		}
	}
}
