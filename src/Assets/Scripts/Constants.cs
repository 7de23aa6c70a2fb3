/*
 * Holds game-wide tuning values and static helpers that scenes call to refresh bound UI and run
 * shared tweens. Most helpers read shared state from StateHolder.Instance and InputController.save
 * and push results into views through EasyBinding, so they must run after those singletons and the
 * target views exist. Fade, SetAlpha, DOFadeTransform and FadeTransformNow form one path: the
 * transform helpers collect tk2d sprites and text meshes and pass each to Fade, which either sets
 * alpha at once or builds a DOTween tween. UpdateResourcesView keeps one static shake tween so the
 * shop counter icon is not shaken twice at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Assets.Scripts.Ads;
using Assets.Scripts.Grid;
using Assets.Scripts.LevelsView;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Common;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;
using I2.Loc;
using PathologicalGames;
using SimpleAndroidNotifications;
using State;
using tk2dRuntime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;
using SettingsView = View.SettingsView;

namespace Assets.Scripts {

	public static class Constants
	{
		/// <summary>
		/// 1500 seconds is 25 minutes between free lives.
		/// </summary>
		public const int FreeLifeEverySeconds = 1500;
		public const int LivesForNotification = 4;
		public const int FreeHintEveryHour = 4;
		public const int FreeShareEveryHours = 72;
		public const int FreeDLSEveryHour = 24;
		public const int FreeSyncEveryHour = 4;
		/// <summary>
		/// 168 hours is seven days.
		/// </summary>
		public const int WeMissYouEveryHours = 168;
		public const int CrownChallengeEveryDays = 10;
		public const int CrownChallengeDurationHours = 4;
		public const bool ShowBanner = true;
		public const int InterstitialInterval = 5;
		public const int InterstitialIntervalM3 = 15;
		public const int InitHints = 15;
		public const int PickaxesPrice = 14;
		public const int PickaxesAmount = 3;
		public const int RestoreLivesPrice = 250;
		public const int VideoAdsPerDay = 7;
		public const string HopoverLevelsScene = "HopoverLevelsScene";
		public const string HopoverScene = "HopoverScene";
		public const string M3Scene = "M3Scene";
		public const string SettingsScene = "SettingsScene";
		public const string TreeScene = "TreeScene";

		/// <summary>
		/// Maps a booster name to how many are granted and what they cost; "Bombs" gives 3 for a
		/// price of 12.
		/// </summary>
		public static readonly Dictionary<string, BoosterValue> BoosterValues = new Dictionary<string, BoosterValue>
		{
			{
				"Bombs",
				new BoosterValue(3, 12)
			},
			{
				"Rainbow",
				new BoosterValue(3, 10)
			},
			{
				"RainbowBomb",
				new BoosterValue(3, 14)
			}
		};

		public static readonly int[] AddMovesPrices = { 6, 9, 14 };

		public static string TitleScene1 = "TitleScene";

		public static string[] PackNames =
		{
			"forest",
			"beach",
			"desert",
			"north",
			""
		};
		/// <summary>
		/// Rewards rise by 4 per pack; pack 2 gives {9, 12, 16} and pack 0 gives {1, 4, 8}.
		/// </summary>
		public static int[] GetRewardsByPack(int packNumber){
			return new []{ 
				1+packNumber*4, 
				4+packNumber*4, 
				8+packNumber*4
			};
		}

		public static void ShowRateUsPrompt ()
		{
			// The second argument and the trailing false are passed straight to the message view;
			// both buttons close the prompt through it, and only "OK" runs an action.
			Views.Get<MessageViewHandler>().Open (
				                StateHolder.GetTranslation ("like_the_game") + "\n" + StateHolder.GetTranslation ("rate_it"), 
				false, 
				new[] {
					new ButtonValues {
						text = "OK",
						action = () => LevelsViewControllerHandler.GoToRateUs()
					},
					new ButtonValues {
						text = StateHolder.GetTranslation("dont_ask"),
						action = () => { }
					}
				}, false);
		}

		public static void UpdateLevelNameText ()
		{
			EasyBinding.Instance.SetText (() => BoardView.LevelNameText, Settings.Instance.GetBaseLevelName ());
		}

		public static void UpdateHintsText ()
		{
			// The hint count is refreshed before the pin ring is rebuilt, so the number updates
			// even when no puzzle is loaded.
			EasyBinding.Instance.SetText(() => BoardView.HintsText, StateHolder.Instance.Save.hints.ToString());

			var txt = GetHintsStatusText();
			// The status block is shown only when GetHintsStatusText returns a non-empty
			// "jumped/total" string.
			EasyBinding.Instance.SetVisible(() => BoardView.IsHintsUsed, !string.IsNullOrEmpty(txt));

			var solutionPinsParent = EasyBinding.Instance.Transform(() => BoardView.IsHintsUsed);
			// Old pins are always removed first, so calling this repeatedly never stacks rings,
			// and with no puzzle the ring stays empty.
			solutionPinsParent.DestroyChildren();

			if (StateHolder.Instance.HopoverPuzzle == null)
				return;

			var notJumpedEntityCount = InputController.Instance.GetNotJumpingMapEntities().Count;
			// Entities that never jump add pins on top of the solution steps; 5 solution steps and
			// 2 such entities give 7 pins.
			var solutionCount = StateHolder.Instance.HopoverPuzzle.solution.Count + notJumpedEntityCount;
			// A level with no saved progress counts as 0 jumps, so every pin starts OFF.
			var jumpedOnLevels = InputController.save.solutionOnLevels.ContainsKey(Settings.Instance.GetLevelName()) ? InputController.save.solutionOnLevels[Settings.Instance.GetLevelName()] : 0;
			for (int i = 0; i < solutionCount; i++) {
				var pinInstance = GameObject.Instantiate (Prefabs.Instance.solutionPin);
				pinInstance.transform.parent = solutionPinsParent;
				// Pins are spaced 20 degrees apart from 225 degrees on a radius of 150; pin 0 sits
				// near (-106, -106) and pin 1 at 245 degrees.
				var angle = 20 * i + 225;
				pinInstance.transform.localPosition = new Vector3 (Mathf.Sin (angle * Mathf.PI / 180) * 150, Mathf.Cos (angle * Mathf.PI / 180) * 150);
				// Pins are lit in order; 3 recorded jumps turn on pins 0, 1 and 2.
				var isOn = jumpedOnLevels > i;
				pinInstance.transform.Find ("ON").gameObject.SetActive (isOn);
				var sprite = pinInstance.transform.Find ("ON").GetComponent<tk2dBaseSprite> ();
				// The first notJumpedEntityCount pins use the background sprite, the rest the
				// normal pin sprite.
				sprite.SetSprite ( i < notJumpedEntityCount ? "SolutionPinBG" : "SolutionPin");
				pinInstance.transform.Find ("OFF").gameObject.SetActive (!isOn);
			}
		}

		public static string GetHintsStatusText() {
			// Returns empty when the level has no saved progress or no puzzle or solution is
			// loaded, which hides the status block in UpdateHintsText.
			if ((!InputController.save.solutionOnLevels.ContainsKey(Settings.Instance.GetLevelName())) || StateHolder.Instance.HopoverPuzzle == null || StateHolder.Instance.HopoverPuzzle.solution == null)
				return string.Empty;

			var jumpedOnLevels = InputController.save.solutionOnLevels[Settings.Instance.GetLevelName()];

			// With 3 recorded jumps and a 7-step solution this yields "3/7"; the non-jumping
			// entities counted for pins are not included here.
			return jumpedOnLevels + "/" + StateHolder.Instance.HopoverPuzzle.solution.Count;
		}

		/// <summary>
		/// Joins one fade per tk2d sprite or text mesh under the transform, so all children fade
		/// together and the returned sequence ends with the longest one.
		/// </summary>
		public static Tween DOFadeTransform(this Transform tr, float endValue, float duration = 0.3f, float delay = 0f)
		{
			var sq = DOTween.Sequence();
			var all = tr.GetComponentsInChildren<ISpriteCollectionForceBuild>();
			foreach (var child in all)
			{
				sq.Join(Constants.Fade(child, endValue, duration, delay));
			}
			return sq;
		}

		/// <summary>
		/// Applies the alpha instantly to every child sprite and text mesh by passing zero duration
		/// and delay to Fade.
		/// </summary>
		public static void FadeTransformNow (Transform win, float endValue)
		{
			var sprites = win.GetComponentsInChildren<tk2dBaseSprite>();
			foreach (var child in sprites)
			{
				Fade(child, endValue, 0, 0);
			}	
			var textMeshes = win.GetComponentsInChildren<tk2dTextMesh>();
			foreach (var child in textMeshes)
			{
				Fade(child, endValue, 0, 0);
			}
		}

		private static Tween shakeTween;

		/// <summary>
		/// Defaults differ from DOFadeTransform: 0.6 s duration after a 0.7 s delay.
		/// </summary>
		public static Tween Fade(ISpriteCollectionForceBuild obj, float endValue, float duration = .6f, float delay = .7f)
		{
			if (obj == null)
			{
				return null;
			}
			// When both duration and delay are effectively zero the alpha is set directly and no
			// tween is created, so callers get null.
			if (Math.Abs(delay) < 0.0001 && Math.Abs(duration) < 0.0001)
			{
				SetAlpha(obj, endValue);
				return null;
			}
			var textMesh = obj as tk2dTextMesh;
			if (textMesh != null)
			{
				var seq = DOTween.Sequence();
				seq.Join(DOTween.ToAlpha(() => textMesh.color, c => textMesh.color = c, endValue, duration));
				// Gradient text has a second colour that must fade too, or its lower half would
				// stay opaque.
				if (textMesh.useGradient)
				{
					seq.Join(DOTween.ToAlpha(() => textMesh.color2, c => textMesh.color2 = c, endValue, duration));
				}
				return seq.SetDelay (delay);
			}
			var baseSprite = obj as tk2dBaseSprite;
			if (baseSprite != null)
			{
				return DOTween.ToAlpha(() => baseSprite.color, c => baseSprite.color = c, endValue, duration).SetDelay (delay);
			}
			return null;
		}

		/// <summary>
		/// Colours are structs, so each is copied, its alpha changed, and written back to the
		/// component.
		/// </summary>
		public static void SetAlpha(ISpriteCollectionForceBuild obj, float value)
		{
			if (obj == null)
			{
				return;
			}
			var baseSprite = obj as tk2dBaseSprite;
			if (baseSprite != null)
			{
				var color = baseSprite.color;
				color.a = value;
				baseSprite.color = color;
				return;
			}
			var textMesh = obj as tk2dTextMesh;
			if (textMesh != null)
			{
				var color = textMesh.color;
				color.a = value;
				textMesh.color = color;
				if(!textMesh.useGradient)
					return;
				var gradientColor = textMesh.color2;
				gradientColor.a = value;
				textMesh.color2 = gradientColor;
			}
		}

		public static void UpdateResourcesView()
		{
			EasyBinding.Instance.SetText(() => View.LevelsView.Hints, StateHolder.Instance.Save.hints.ToString());
			EasyBinding.Instance.SetText(() => View.LevelsView.Coins, StateHolder.Instance.Save.coins.ToString());

			// Notification values mark whether the entry was viewed, so only false values count
			// toward the badge.
			var unviewedNotificationCount = StateHolder.Instance.Notifications.Count(pair => !pair.Value);
			EasyBinding.Instance.SetVisible(() => View.LevelsView.IsShopCounterVisible, unviewedNotificationCount > 0);
			EasyBinding.Instance.SetText(() => View.LevelsView.ShopCounterText, unviewedNotificationCount.ToString());
			var notifyIcon = EasyBinding.Instance.GameObject(() => View.LevelsView.IsShopCounterVisible).transform;

			// A new shake starts only when none is playing, so frequent refreshes don't restart or
			// stack the bounce.
			var isShaking = shakeTween != null && shakeTween.IsPlaying();
			if (unviewedNotificationCount > 0 && !isShaking)
			{
				shakeTween = LevelsViewHandler.ShakeScaleBounce(notifyIcon);
			}
		}

		public static void UpdateFreeHintNotification ()
		{
			// The free hint becomes available FreeHintEveryHour hours after the last free claim; a
			// claim at 10:00 UTC is due at 14:00 UTC.
			var lastSuccessDate = InputController.save.lastFreeDate.AddHours(Constants.FreeHintEveryHour);
			var totalSec = (lastSuccessDate - DateTime.UtcNow).TotalSeconds; 
			// The "free" key is added once; its viewed flag is true if the shop is already open,
			// so the badge doesn't count it then.
			if (totalSec <= 0 && !StateHolder.Instance.Notifications.ContainsKey("free")) {
				StateHolder.Instance.Notifications.Add("free", ShopViewHandler.Instance.IsVisible);
				UpdateResourcesView ();
			}
		}

		public static void UpdateLivesCountInM3StartView()
		{
			// Only runs in the match-3 scene, where the start view singleton is expected to exist.
			if (!M3Scene.Equals(SceneManager.GetActiveScene().name))
				return;

			var startViewHandler = AbstractMonoView<M3StartViewHandler>.Instance;
			var livesCounts = StateHolder.Instance.Save.lives;
			startViewHandler.SetLivesCountText();
			// Five lives is treated as full, and the timer text is replaced by the translated
			// "full" label.
			if (livesCounts >= 5)
				startViewHandler.SetLivesTimeText(StateHolder.GetTranslation ("full"));

			startViewHandler.UpdateLivesButtonVisiblity();
		}

		public static void UpdateRestoreLiveButton()
		{
			if (!M3Scene.Equals(SceneManager.GetActiveScene().name))
				return;

			var isFull = StateHolder.Instance.Save.lives >= 5;
			// The restore button shows only below five lives, when a rewarded video is loaded (or
			// in the editor) and the daily video allowance permits it.
			var isShow = !isFull && (StateHolder.Instance.IsRewardedVideoLoaded || Application.isEditor) && StateHolder.Instance.CanWatchRewardedVideo;

			var startViewHandler = AbstractMonoView<M3StartViewHandler>.Instance;
			startViewHandler.SetRestoreLiveButtonVisible(isShow);
		}

		public static void UpdateSoundButtonsView() {
			EasyBinding.Instance.SetVisible(() => SettingsView.IsSoundOff, StateHolder.Instance.Save.isSoundOff);
			EasyBinding.Instance.SetVisible(() => SettingsView.IsMusicOff,  StateHolder.Instance.Save.isMusicOff);
		}

		public static void SetupSoundButtonsBinding() {
			// Each toggle flips the saved flag, applies it to audio, refreshes the icons and
			// saves, so the change survives a restart.
			EasyBinding.Instance.SetOnClick(() => SettingsView.SoundButton, () => {
				StateHolder.Instance.Save.isSoundOff = !StateHolder.Instance.Save.isSoundOff;
				AudioManager.Instance.EnableFx(!StateHolder.Instance.Save.isSoundOff);
				UpdateSoundButtonsView();
				// Only the sound toggle updates ad volume; the music toggle does not.
				StateHolder.Instance.UpdateAdsVolume();
				StateHolder.Instance.SaveGame();
			});
			EasyBinding.Instance.SetOnClick(() => SettingsView.MusicButton, () => {
				StateHolder.Instance.Save.isMusicOff = !StateHolder.Instance.Save.isMusicOff;
				AudioManager.Instance.EnableMusic(!StateHolder.Instance.Save.isMusicOff);
				UpdateSoundButtonsView();
				StateHolder.Instance.SaveGame();
			});
		}

		/// <summary>
		/// Spawns a pooled text mesh and plays a 2.2 s sequence: instant fade to zero, grow to 1.8
		/// scale in 0.1 s while fading in, rise 100 units over 1.5 s, then fade out over 0.6 s.
		/// </summary>
		public static void ShowFloatingText(string text, Vector3 initPos, string prefabName) {
			var pool = SharedPool.Instance.Pool;
			var tr = pool.Spawn (prefabName);
			var mesh = tr.GetComponent<tk2dTextMesh> ();
			mesh.text = text;
			tr.position = initPos;
			var endYPos = initPos.y;
			var seq = DOTween.Sequence ();
			// Scale is reset to 1.5 at start because pooled instances keep the scale left by their
			// previous run.
			seq.OnStart(() => {
				tr.SetLocalZ(-50);
				var scale = mesh.scale;
				scale.x = 1.5f;
				scale.y = 1.5f;
				mesh.scale = scale;
				mesh.Commit();
				mesh.gameObject.SetActive (true);
			});
			seq.Append (mesh.DOFade(0,0));
			seq.Append (DOTween.To(() => mesh.scale, x => {
				var s = mesh.scale;
				s.x = x.x;
				s.y = x.y;
				s.z = x.z;
				mesh.scale = s;
			}, new Vector3 (1.8f, 1.8f, 1), 0.1f));
			seq.Join (mesh.DOFade(1,0.1f));
			seq.Append (tr.DOMoveY (endYPos + 100, 1.5f));
			seq.Append (mesh.DOFade(0,0.6f));
			// With DOTween's auto-kill, completion is followed by kill, so both callbacks can
			// fire; nulling tr ensures the instance is despawned only once.
			seq.OnKill (() => {
				if (tr != null){
					pool.Despawn(tr);
					tr = null;
				}
			});
			seq.OnComplete (() => {
				if (tr != null){
					pool.Despawn(tr);
					tr = null;
				}
			});
		}

		public static void BackToHopoverLevelsScene() {
			AdMob.Instance.HideBanner ();
			AbstractLazySingleton<AudioManager>.Instance.StopAllMusic ();
			// GridBuilder.Clear is passed to the fader so the grid is cleared as part of the scene
			// change.
			Fader.Instance.LoadScene(Constants.HopoverLevelsScene, GridBuilder.Clear);
		}
		public static int GetTotalM3PuzzlesCount() {
			// Counts puzzle JSON files directly on disk under the project's Resources folder, top
			// level only.
			var levelsPath = Application.dataPath + "/Resources/" + "M3Puzzles";
			var levels = System.IO.Directory.GetFiles(levelsPath, "puzzle-*.json",
				System.IO.SearchOption.TopDirectoryOnly);
			int totalCount = levels.Length;
			return totalCount;
		}

		public static Tween ShakeScale(float endValue, Transform win) {
			// Finishing any running tween first stops it from fighting the new scale; the
			// transform then snaps to 0.8 and eases out to endValue over 0.35 s.
			win.DOComplete();
			win.SetScaleXYZ(0.8f, 0.8f, 1);
			return win.DOScale(new Vector3(endValue, endValue, 1), .35f).SetEase(Ease.OutCirc);
		}

		public static Sequence ShowCloseAnimation(List<AnimationBundle> animationBundles, Action closeCallback, float duration = 0.45f) {
			var sq = DOTween.Sequence();
			foreach (var animationBundle in animationBundles) {
				// Each bundle's duration is overwritten so all close animations run in step.
				animationBundle.Duration = duration;
				sq.Join(animationBundle.Tween());
			}
			// The close callback runs when the sequence is killed, which under DOTween's default
			// auto-kill also follows completion; bundles then get their own cleanup.
			sq.OnKill(() => {
				if (closeCallback != null) {
					closeCallback();
				}
				foreach (var animationBundle in animationBundles) {
					animationBundle.OnKill();
				}
			});
			return sq;
		}

		public const string IabKey = "YOUR_IAB_PUBLIC_KEY";

		public static string GetPlatformDependentLocalization (string key)
		{
			string translation = StateHolder.GetTranslation (key);
			// In English only, one fixed word is swapped for another in both lowercase and
			// capitalised form.
			if ("English".Equals (LocalizationManager.CurrentLanguage)) {
				translation = translation.Replace ("evdero", "cuties");
				translation = translation.Replace ("Evdero", "Cuties");
			}
			return translation;
		}

		public static void UnlockAchievment (string achievementId)
		{
			// Achievements are not reported from the editor.
			if (Application.isEditor)
				return;

			// Saved events act as a local record so an achievement is reported only until one
			// report succeeds.
			if (StateHolder.Instance.Save.Events.Contains (achievementId))
				return;

			Social.ReportProgress (achievementId, 100, success => {
				if (success) {
					// The id is recorded only on success, so a failed report is retried on the
					// next call.
					StateHolder.Instance.Save.Events.Add (achievementId);
				}
			});
		}
	}

	/// <summary>
	/// Immutable amount and price pair used as the value type in BoosterValues.
	/// </summary>
	public class BoosterValue {
		public readonly int Amount;
		public readonly int Price;

		public BoosterValue(int amount, int price) {
			Amount = amount;
			Price = price;
		}
	}
}
