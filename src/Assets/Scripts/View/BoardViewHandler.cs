/*
 * Runs the in-game board screen. Start requests ads, dismisses the victory view, sets up mouse
 * input, opens this view and loads the puzzle, in that order. Open binds the hint, pause and undo
 * buttons; the hint handler picks between showing the walkthrough, spending a hint, or reloading
 * the puzzle first. End-of-level effects (CreateCoins, LaunchFirework, LaunchNightcap) run DOTween
 * sequences and report back through callbacks, with InGameMouseHandler.canDoActions blocking input
 * while they run. SetUpFirework must run before LaunchFirework because it sets fireworkNumber.
 */
using System;
using System.Linq;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Assets.Scripts.View.Handler;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using PathologicalGames;
using UnityEngine;
using Assets.Scripts.Ads;
using System.Linq.Expressions;
using State;
using Assets.Scripts.LevelsView;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding;
using Assets.MeldeFen.Common.Utils;

namespace Assets.Scripts.View {
	[Attribute.BindingValue("BoardView")]
	public class BoardViewHandler : MyViewHandler<BoardViewHandler> {
		public AudioClip HopoverMusic;
		public AudioClip DefaultSoundscape;
		public AudioClip[] Stars;
		public AudioClip WooshAudioClip;
		public AudioClip BoomAudioClip;
		public AudioClip LaunchAudioClip;
		public AudioClip SlideAudioClip;
		public AudioClip ShotAudioClip;
		public AudioClip NoMovesAudioClip;
		public AudioClip PopAudioClip;
		public AudioClip MetalAudioClip;
		public AudioClip GetCoinAudioClip;

		public Transform FireworkPaths;
		public Transform NightcapPath;

		string CoinsTargetPath = "UI/BoardResourcesBlock/CoinsTarget";

		/// <summary>
		/// Index of the rocket chosen by SetUpFirework, or -1 when no firework should play; the
		/// scene objects are named with index + 1 (index 0 is "Firework1").
		/// </summary>
		int fireworkNumber;

		/// <summary>
		/// Pooled tutorial finger; null whenever it is not shown, so HideTutorial despawns it only
		/// once.
		/// </summary>
		Transform tutorialFinger;
		/// <summary>
		/// Looked up on first use in SetBoardTexture and cached after that.
		/// </summary>
		tk2dSpriteFromTexture boardSprite;
		/// <summary>
		/// Kept so a new title animation can complete the running one before starting.
		/// </summary>
		Sequence titleSeq;
		/// <summary>
		/// Lets the CreateCoins callback run once, even though every coin's tween schedules it.
		/// </summary>
		bool callbackFired;

		protected override Expression<Func<object>> propertyExpression {
			get { return () => BoardView.IsVisible; }
		}

		/// <summary>
		/// The mouse handler is set up and the view opened before the puzzle is loaded.
		/// </summary>
		void Start() {
			AdMob.Instance.RequestBanner();
			AdMob.Instance.RequestInterstitial();

			VictoryViewHandler.Instance.OnBackButton();

			InputController.Instance.SetUpMouseHandler();

			Open();

			InputController.Instance.LoadPuzzle();
		}

		/// <summary>
		/// Back always opens the pause view and returns true in every case.
		/// </summary>
		public override bool OnBackButton() {
			Views.Get<PauseViewHandler>().Open();

			return true;
		}

		/// <summary>
		/// number indexes Stars directly, so it must be within the array bounds.
		/// </summary>
		public void PlayStar(int number) {
			AudioManager.Instance.PlayOneShot(Stars[number], 1.4f);
		}

		public void PlayWoosh() {
			AudioManager.Instance.PlayOneShot(WooshAudioClip, 1f);
		}

		public void PlaySlide() {
			AudioManager.Instance.PlayOneShot(SlideAudioClip, 1f);
		}

		public void PlayMetal() {
			AudioManager.Instance.PlayOneShot(MetalAudioClip, 1f);
		}

		public void PlayShot() {
			AudioManager.Instance.PlayOneShot(ShotAudioClip, 0.3f);
		}

		public void PlayNoMoves() {
			AudioManager.Instance.PlayOneShot(NoMovesAudioClip, 1f);
		}

		public void PlayBoom() {
			AudioManager.Instance.PlayOneShot(BoomAudioClip, 1f);
		}

		public void PlayGetCoin() {
			AudioManager.Instance.PlayOneShot(GetCoinAudioClip, 1f);
		}

		public void PlayLaunch() {
			AudioManager.Instance.PlayOneShot(LaunchAudioClip, 1f);
		}

		public void PlayPop() {
			AudioManager.Instance.PlayOneShot(PopAudioClip, 1f);
		}

		/// <summary>
		/// Runs on every open: it restarts the music, resets the resources block and rebinds all
		/// button handlers.
		/// </summary>
		public override void Open() {
			AudioManager.Instance.PlayInBackground(1, HopoverMusic);

			OpenSelf();

			Views.Get<BoardResourcesViewHandler>().Reset();
			Views.Get<BoardResourcesViewHandler>().UpdateAmountText(() => save.coins);

			HideRestartHighlight();

			// Ignored while actions are blocked or a solution is playing. Past step 0 of playing
			// along the solution, the OneMore view opens instead. At puzzle step 0 the walkthrough
			// shows directly if already opened; otherwise one hint is spent to open a step.
			// Mid-puzzle, the puzzle is reloaded before the walkthrough is shown.
			binding.SetOnClick(() => BoardView.Hint, () => {
				if (!InGameMouseHandler.canDoActions) {
					return;
				}

				if (InputController.Instance.showingSolution) {
					return;
				}

				var messageView = Views.Get<MessageViewHandler>();
				var buttonText = StateHolder.GetTranslation("get_hint");
				var withWalkthroughText = StateHolder.GetTranslation("restart_and_see_walkthrough");

				if (InputController.Instance.playingAlongSoulution && InputController.Instance.stepAlongSolutionNumber > 0) {
					Views.Get<OneMoreViewHandler>().Open();

					return;
				}

				if (InputController.Instance.stepInPuzzle == 0) {
					// The step checked is the solution length plus the number of non-jumping map
					// entities.
					if (HasSolutionOnStep(puzzle.solution.Count + InputController.Instance.GetNotJumpingMapEntities().Count)) {
						print("all walkthrough is opened");
						ShowWalkthrough();

						return;
					}
					if (HasSolutionAndAlreadyOpened) {
						ShowWalkthrough();
					} else {
						messageView.Open(buttonText, () => {
							// The walkthrough step is added and shown only inside the
							// TrySpendHints callback.
							save.TrySpendHints(1, () => {
								AddOneWalkthroughStep();

								ShowWalkthrough();
							});
						}, true);
					}
				} else {
					if (HasSolutionAndAlreadyOpened) {
						messageView.Open(withWalkthroughText, () => {
							// stepInPuzzle is not 0 here, so the puzzle is reloaded to its start
							// before the walkthrough plays.
							InputController.Instance.LoadPuzzle();

							ShowWalkthrough();
						}, false);
					} else {
						messageView.Open(buttonText, () => {
							save.TrySpendHints(1, () => {
								InputController.Instance.LoadPuzzle();

								AddOneWalkthroughStep();

								ShowWalkthrough();
							});
						}, true);
					}
					print("it's not the beginning");
				}
			});

			binding.SetOnClick(() => BoardView.Pause, Views.Get<PauseViewHandler>().Open);

			binding.SetOnClick(() => BoardView.Undo, () => {
				if (!InGameMouseHandler.canDoActions) {
					return;
				}

				InputController.Instance.Undo();
			});

			// Releasing undo resets the mouse handler's hold timer to zero.
			binding.SetOnClick(() => BoardView.UndoRelease, () => {
				InGameMouseHandler.undoButtonTimer = 0f;
			});

		    Constants.UpdateLevelNameText();
		}

		public void SetUndoVisible(bool isVisible) {
			binding.SetVisible(() => BoardView.IsUndoVisible, isVisible);
		}

		public void HideRestartHighlight() {
			binding.Close(() => BoardView.IsRestartHighlighted);
		}

		public void HighlightRestartButton() {
			binding.Open(() => BoardView.IsRestartHighlighted);
		}

		/// <summary>
		/// The title is made fully visible at once, then shake-scaled for 1s, then faded out over
		/// 0.6s after a 2s delay.
		/// </summary>
		public void ShowLevelTitle() {
			if (titleSeq != null) {
				titleSeq.Complete();
			}
			titleSeq = DOTween.Sequence();

			var levelTitle = gameObject.transform.Find("LevelTitle");

			Constants.FadeTransformNow(levelTitle, 1f);

			titleSeq.Append(Constants.ShakeScale(1f, levelTitle));
			titleSeq.Append(Constants.DOFadeTransform(levelTitle, 0f, 0.6f).SetDelay(2f));
		}

		/// <summary>
		/// A null texture is ignored. ForceBuild is called after assigning the texture so the
		/// sprite is rebuilt from it.
		/// </summary>
		public void SetBoardTexture(Texture texture) {
			if (texture == null) {
				return;
			}

			if (boardSprite == null) {
				boardSprite = GameObject.Find("UI/BoardView/Sprite0").GetComponent<tk2dSpriteFromTexture>();
			}

			boardSprite.texture = texture;
			boardSprite.ForceBuild();
		}

		public void UpdateStarsOnLevelTitle() {
			var stars = gameObject.transform.Find("LevelTitle/Stars");
			var star = Singleton<Prefabs>.Instance.star;
			var crown = Singleton<Prefabs>.Instance.crown;
			var number = Settings.Instance.GetNumber();
			var currentPack = Settings.Instance.GetPack();
			var solutionsCount = puzzle.solutions.Count;
			var withTotal = true;
			var noAnimation = false;

			LevelsViewControllerHandler.DrawStars(currentPack, number, stars, solutionsCount, star, crown, withTotal, noAnimation);
		}

		/// <summary>
		/// Undo is hidden first. Outside warm-up, an already completed level runs the callback at
		/// once and grants nothing. In warm-up the coins start at the origin with z 50, the
		/// resources block opens with 5000 instead of 630, and save.coins is left unchanged.
		/// </summary>
		public void CreateCoins(System.Action callback, bool isWarmUp=false) {
			Views.Get<BoardViewHandler>().SetUndoVisible(false);

			if (!isWarmUp && save.IsCurrentLevelCompleted()) {
				callback();

				return;
			}

            callbackFired = false;
			var coin = Singleton<Prefabs>.Instance.coin;
			var angle = 100;
			var rewards = Constants.GetRewardsByPack(Settings.Instance.GetPack());
			// The reward comes from the current pack's table, indexed by solutionVariant.
			var earnedCoins = rewards[Settings.Instance.solutionVariant];

			// Only the number of flying coins is capped: 25 earned shows 10 coins but still adds
			// 25.
			var coinsCount = Mathf.Clamp(earnedCoins, 0, 10);
			var pool = PoolManager.Pools["CommonPool"];

			// To coins target
			var targetPosition = BoardResourcesViewHandler.Instance.CoinsTarget.position;

			var startTargetCalculatedDistance = 630;

			var finEntity = EntitiesController.Instance.Entities.Find(entity => entity.Layer == MapLayer.Fin);
			// Outside warm-up a Fin entity must exist, or reading finEntity.point fails.
			Vector3 startTargetPosition = isWarmUp ? Vector3.zero : GridBuilder.map[finEntity.point];

			var zDistance = isWarmUp ? 50 : -7;

			startTargetPosition.z = zDistance;
			targetPosition.z = zDistance;

			Views.Get<BoardResourcesViewHandler>().Open(isWarmUp? 5000: startTargetCalculatedDistance, "IconGold", () => save.coins);
			var tweenAmountTime = 0.65f;
			var delayAnimationTime = 0.5f;
			// The counter animates from the old total to the old total plus earned coins over
			// 0.65s, after a 0.5s delay.
			ShopViewHandler.RunNumbers(save.coins, save.coins + earnedCoins,
				binding.GameObject(() => BoardResourcesView.Amount).GetComponent<tk2dTextMesh>(), tweenAmountTime, delayAnimationTime);

			if (!isWarmUp) {
				PlayGetCoin();
				// Coins are added after RunNumbers has read the old save.coins value.
				save.coins += earnedCoins;
				Constants.ShowFloatingText("+" + earnedCoins, startTargetPosition, "FloatingText");
			}

			for (int i = 0; i < coinsCount; i++) {
				var tr = pool.Spawn(coin.transform);

                // A reused pooled coin may still carry tweens from an earlier run, so they are
                // killed before it is reused.
                tr.DOKill(false);
                DoKill(tr);

				tr.transform.position = startTargetPosition;

				Constants.FadeTransformNow(tr, 1f);

				// Fans the coins around 0. With angle 100 and 3 coins, the offset is 300/2 - 50 =
				// 100, giving -100, 0 and 100 degrees. With 4 coins it is 150, giving -150, -50,
				// 50 and 150.
				var rotationAngle = i * angle - (coinsCount * angle / 2 - angle / 2);

				// Each coin bursts 150 units out along its angle, plus a jitter of 10 to 40 on
				// each axis (Random.Range over 1 to 4).
				var firstPosition = new Vector3(Mathf.Sin(rotationAngle * Mathf.PI / 180)*150 + 10*UnityEngine.Random.Range(1, 5), Mathf.Cos(rotationAngle * Mathf.PI / 180)*150 + 10*UnityEngine.Random.Range(1, 5));
				firstPosition += startTargetPosition;

				var seq = DOTween.Sequence();

				seq.Append(
					tr
					.DOMove(firstPosition, 0.3f)
					.SetEase(Ease.OutCirc)
						.OnComplete(() => {
							// Delay.
							DOTween.Sequence().SetDelay(0.5f).AppendCallback(() => {
                                // Fires 0.5s after the first coin reaches its burst point; the
                                // flag stops later coins from repeating it.
                                if (!callbackFired) {
                                    callback();
                                    callbackFired = true;
								}
							});
						}
					)
				);

				// The flight to the counter takes between 0.6s and 0.9s.
				seq.Append(
					tr
					.DOMove(targetPosition, 0.5f + 0.1f*UnityEngine.Random.Range(1, 5))
					.SetEase(Ease.InCubic)
				);

				seq.Append(
					Constants.DOFadeTransform(tr, 0f, 0.2f)
				);

				// The coin goes back to the pool only after its fade has finished.
				seq.OnComplete(() => {
					pool.Despawn(tr);
				});
			}

			Views.Get<BoardResourcesViewHandler>().Close(2f);
		}

		/// <summary>
		/// Slides the panel up to local y 375 over 0.3s and completes any tweens on the title
		/// transform.
		/// </summary>
		public void HideTopPanel() {
			var topPanel = gameObject.transform.Find("TopPanel");

			topPanel
				.DOLocalMoveY(375f, 0.3f);

			gameObject.transform.Find("LevelTitle")
				.DOComplete();
		}

		public void ShowTopPanel() {
			var topPanel = gameObject.transform.Find("TopPanel");

			topPanel
				.DOLocalMoveY(0f, 0.3f);
		}

		/// <summary>
		/// Blocks input; this method does not re-enable it. With no firework chosen (-1) the
		/// callback runs at once. The path comes from the FireworkPaths child named by the 0-based
		/// index.
		/// </summary>
		public void LaunchFirework(Action callback) {
			InGameMouseHandler.canDoActions = false;

			if (fireworkNumber < 0) {
				callback();

				return;
			}

			var fireworkName = "Firework" + (fireworkNumber + 1);

			var firework = gameObject.transform.Find("Fireworks/" + fireworkName + "/Rocket");
			var blow = 
				gameObject
				.transform.Find("Fireworks/" + fireworkName + "/Rocket/HappyNewYear/confetti")
				.GetComponent<ParticleSystem>();
			var fire = 
				gameObject
				.transform.Find("Fireworks/" + fireworkName + "/Rocket/fireBreathBase/fireBreath")
				.GetComponent<ParticleSystem>();

			// Resets the rocket the same way ResetFirework does, so a second launch starts from
			// the base.
			firework.localPosition = Vector3.zero;
			firework.localEulerAngles = new Vector3(0, 0, 90);

			firework.DOFadeTransform(1, 0);

			fire.Play();

			Instance.PlayLaunch();

			// The 2s flight follows a Catmull-Rom curve through the path child positions. When it
			// ends, the flame stops, the rocket fades over 0.3s, and the confetti and boom play.
			var path = GetTweenPath(FireworkPaths.Find(fireworkNumber.ToString()));

			var seq = DOTween.Sequence();
			seq.Append(
				firework.DOPath(
					path,
					2f,
					PathType.CatmullRom,
					PathMode.TopDown2D,
					10,
					Color.blue
				)
				.SetEase(Ease.InFlash)
				.SetLookAt(0.2f)
				.OnComplete(() => {
					fire.Stop();

					firework.DOFadeTransform(0, 0.3f);

					blow.Play();

					PlayBoom();
				})
			);

			seq.Append(
				firework.DOMoveX(firework.position.x, 0.5f)
				.OnComplete(() => {
					callback();
				})
			);
		}

		/// <summary>
		/// The target is pulled 15 units toward negative z during the flight and restored on
		/// completion, which also despawns the cap, plays the pop, runs the callback and re-enables
		/// input.
		/// </summary>
		public void LaunchNightcap(MapEntity target, Action callback) {
			InGameMouseHandler.canDoActions = false;

			var pos = target.GetPosition();
			pos.z -= 15;
			target.transform.position = pos;
			PlayWoosh();
			var pool = PoolManager.Pools["CommonPool"];
			var nightCap = pool.Spawn(Singleton<Prefabs>.Instance.nightcap.transform);
			var path = GetTweenPath(NightcapPath).ToList();

			// The path ends 70 units above the target, at the z of the first path point.
			var end = pos;
			end.y += 70;
			end.z = path[0].z;
			path.Add(end);
			nightCap.position = path[0];

			// Speed is 600 units per second: a 1200-unit span takes 2s. The scale rises to 1.5 in
			// the first third of that time and settles back over the rest, in parallel with the
			// path tween.
			float time = Vector3.Distance(path[0], path.Last()) / 600;
			var seq = DOTween.Sequence();
			seq.Append(nightCap.DOScale(new Vector3(1.5f, 1.5f, 1f), time / 3f));
			seq.Append(nightCap.DOScale(new Vector3(1.0f, 1.0f, 1f), 2 * time / 3f));
			nightCap.DOPath(
					path.ToArray(),
					time,
					PathType.CatmullRom,
					PathMode.TopDown2D,
					10,
					Color.blue
				)
				.OnComplete(() => {
					pos.z += 15;
					target.transform.position = pos;
					pool.Despawn(nightCap);
					Instance.PlayPop();
					callback();
					InGameMouseHandler.canDoActions = true;
				})
				.SetEase(Ease.OutFlash);
		}

		/// <summary>
		/// Path points are the world positions of root's children, in child order.
		/// </summary>
		Vector3[] GetTweenPath(Transform root) {
			return root.GetChildren().Select(tr => tr.position).ToArray();
		}

		public void ResetFirework(int number, bool isActive) {
			var fireworkName = "Firework" + (number + 1);

			var firework = gameObject.transform.Find("Fireworks/" + fireworkName + "/Rocket");
			var fireworkObject = gameObject.transform.Find("Fireworks/" + fireworkName);

			firework.localPosition = Vector3.zero;
			firework.localEulerAngles = new Vector3(0, 0, 90);
			
			firework.DOFadeTransform(1, 0);

			fireworkObject.gameObject.SetActive(isActive);
		}

		/// <summary>
		/// All four rockets are disabled first. One is enabled only when currentStar is positive
		/// and exactly one star remains; for example 2 of 3 qualifies. The per-level number must
		/// fall within 0 to 3.
		/// </summary>
		public void SetUpFirework() {
			print("setup firework");
			for (int i = 0; i < 4; i++) {
				ResetFirework(i, false);
			}

			var input = InputController.Instance;

			bool levelComplete =
				input.currentStar > 0 &&
				input.currentStar + 1 == input.totalStars;
			int number = CachedSettings.GetFireworkNumber(levelName);
			fireworkNumber = levelComplete ? number : -1;

			if (fireworkNumber < 0) {
				return;
			}

			ResetFirework(fireworkNumber, true);
		}

		/// <summary>
		/// Hides any existing finger first so repeated calls never spawn a second one. It shows
		/// only on level "1-1-0", at grid cell (0, 0).
		/// </summary>
		public void ShowTutorial() {
			HideTutorial();

			// hardcode
			if (!levelName.Equals("1-1-0")) {
				return;
			}

			var pool = PoolManager.Pools["CommonPool"];

			tutorialFinger = pool.Spawn(Singleton<Prefabs>.Instance.tutorialFinger);

			tutorialFinger.position = GridBuilder.map[new RectPoint(0, 0)];
		}

		public void HideTutorial() {
			if (tutorialFinger == null) {
				return;
			}

			var pool = PoolManager.Pools["CommonPool"];

			pool.Despawn(tutorialFinger);

			tutorialFinger = null;
		}

		tk2dUIItem undoButton;

		/// <summary>
		/// After the base close, the banner is hidden and all music is stopped.
		/// </summary>
		public override void Close() {
			base.Close();

			AdMob.Instance.HideBanner();

			AudioManager.Instance.StopAllMusic();
		}
	}
}
