/*
 * Drives the title screen. Opening it binds progress texts, play buttons, the language indicator,
 * sound buttons and share visibility, then shortly after checks for an update reward. Play buttons
 * route to the Hopover, match-3 or digger modes; the first two are refused while the tree view is
 * locked. Sharing sends a Firebase invite, and a successful send stamps the share time, hides
 * sharing for 72 hours and grants a hint. Rewards go through AcquireRewardedHint, which saves and
 * animates the gain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Handler;
using Assets.Scripts.View.Attribute;
using UnityEngine;
using DG.Tweening;
using Analytics;
using Firebase.Invites;
using Fx;
using State;
using System.Threading.Tasks;
using MeldeFen.TK2DEasyBinding.MonoView;
using Assets.MeldeFen.Common.Utils;
using View;
using View.MonoView;
using Debug = UnityEngine.Debug;

namespace View
{
	
	/// <summary>
	/// Static binding keys for title-screen elements, referenced by expression rather than value.
	/// </summary>
	public class TitleVM
	{
		public static object IsVisible;

		public static object Play;	
		public static object PlayM3;	
		public static object M3Puzzle;	
		public static object OpenSettings;	
		public static object IsEnglish;
		public static object ProgressText;
		public static object PlayDigger;
		public static object M3Lives;
		public static object M3Progress;
		public static object ShareTheGame;
	}
	
	[BindingValue("TitleView")]
	public class TitleViewHandler : MyViewHandler<TitleViewHandler>
	{
		public AudioClip BgMusic;
		public tk2dUIItem HopoverPlayButton;
		
		protected override Expression<Func<object>> propertyExpression
		{
			// Ties this handler's visibility to the TitleVM.IsVisible binding key.
			get { return () => TitleVM.IsVisible; }
		}

		void Start()
		{
			Views.Get<TitleViewHandler>().Open();
			AbstractLazySingleton<AudioManager>.Instance.PlayInBackground(0, BgMusic);
		}

		public override bool OnBackButton()
		{
			GATracker.StopSession();

			// Kills tweens without completing them; outside the editor the process is then killed
			// outright.
			DOTween.KillAll(false);
			if (!Application.isEditor)
				Process.GetCurrentProcess().Kill();
			return true;
		}

		public override void Open()
		{
			base.Open ();
			// The Hopover button appears only after at least one puzzle is completed, because Play
			// starts level 1 directly otherwise.
			HopoverPlayButton.gameObject.SetActive(save.completed.Count > 0);
			UptadeTexts();
			UpdateShareView();

			// The indicator shows only when this translation equals the literal exactly.
			binding.SetVisible(() => TitleVM.IsEnglish, "Evdero".Equals(StateHolder.GetTranslation("title_no_eng")));
			binding.SetOnClickOnce(() => TitleVM.Play, Play);	
			binding.SetOnClickOnce(() => TitleVM.PlayM3, PlayM3);	
			binding.SetOnClickOnce(() => TitleVM.PlayDigger, PlayDigger);	
			binding.SetOnClick(() => TitleVM.ShareTheGame, ShareTheGame);

			Constants.SetupSoundButtonsBinding();
			Constants.UpdateSoundButtonsView();

			// The 0.3 s delay runs the update reward check after the view has finished opening.
			DOTween.Sequence().SetDelay(0.3f).AppendCallback(GiveUpdateReward);
		}

		static void OpenMsg(string text)
		{
			// Shows a message with one button that only logs the text.
			AbstractMonoView<MessageViewHandler>.Instance.Open(new MessageViewParams
			{
				Text = text,
				Values = new ButtonValues[]
				{
					new ButtonValues
					{
						action = delegate {
							MonoBehaviour.print("click "+text);
						}
					}
				}
			});
		}

		static void SendInvite()
		{
			var invite = new Invite
			{
				TitleText = StateHolder.GetTranslation("share_the_game"),
				MessageText = StateHolder.GetTranslation("share_msg_1"),
				CallToActionText = StateHolder.GetTranslation("install_msg"),
				DeepLinkUrl = new System.Uri("http://google.com/abc"),
			};

			// The continuation runs on the synchronization context captured at call time, which is
			// where it updates save data and bindings; a cancel or fault is only logged.
			FirebaseInvites.SendInviteAsync (invite).ContinueWith(delegate(Task<SendInviteResult> sendTask) {
				if (sendTask.IsCanceled) {
					Debug.Log ("Invitation canceled.");
				} else if (sendTask.IsFaulted) {
					Debug.Log ("Invitation encountered an error:");
					Debug.Log (sendTask.Exception.ToString ());
				} else if (sendTask.IsCompleted) {
					int invitesSent = new List<string> (sendTask.Result.InvitationIds).Count;
					// A reward is granted only when at least one invitation id came back.
					if (invitesSent > 0)
					{
						save.lastShareDate = DateTime.UtcNow;
						UpdateShareView();
						AcquireRewardedHint();
						GATracker.Instance.LogEvent("UI", "Invite", "InviteSent", invitesSent);
					}
					Debug.Log("SendInvite: " + invitesSent + " invites sent successfully.");

					foreach (string id in sendTask.Result.InvitationIds) {
						Debug.Log("SendInvite: Invite code: " + id);
					}
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		public static void ShareTheGame()
		{
			// A single priced-text button starts the invite.
			AbstractMonoView<MessageViewHandler>.Instance.Open (StateHolder.GetTranslation ("invite_friends"), false, new ButtonValues[] {
				new ButtonValues { 
					action = delegate {
						SendInvite();
					}, hasPriceText = true
				}
			});
		}

		public static void UpdateShareView()
		{
			DateTime shareAgainDate = save.lastShareDate;
			shareAgainDate = shareAgainDate.AddHours(72);
			// Sharing after lastShareDate plus 72 hours is re-enabled, e.g. sharing at hour 0
			// keeps the button hidden until hour 72, and only while Firebase is enabled.
			bool visible = shareAgainDate < DateTime.UtcNow && AbstractLazySingleton<StateHolder>.Instance.IsFirebaseEnabled;
			binding.SetVisible(() => SettingsView.IsShareVisible, visible);
		}

		public static void UptadeTexts()
		{
			int completedPuzzles = save.completed.Count;
			int totalPuzzles = AbstractLazySingleton<StateHolder>.Instance.Index.GetStarsNumber ();
			// For example, 7 completed of 30 gives 23.33, rounded to 23, shown as "7/30 (23%)".
			int progress = Mathf.RoundToInt ((float)completedPuzzles / totalPuzzles * 100f);
			binding.SetText(() => TitleVM.ProgressText, completedPuzzles+"/"+totalPuzzles+" ("+progress+"%)");
			binding.SetText(() => TitleVM.M3Puzzle, save.currentM3Puzzle.ToString());
			binding.SetText(() => TitleVM.M3Lives, save.lives.ToString());

			string textContent = StateHolder.GetTranslation("completed_text");
			// currentM3Puzzle is the next puzzle, so one is subtracted; current 11 of 40 gives
			// floor(10*100/40) = 25.
			double percent = Math.Floor((save.currentM3Puzzle - 1) * 100f / AbstractLazySingleton<StateHolder>.Instance.Index.totalM3Puzzles);
			// Translations with a {0} placeholder get the bare number; others get it appended with
			// a percent sign.
			string result = textContent.Contains("{0}") ? string.Format(textContent, percent) : textContent + " " + percent + "%";
			binding.SetText(() => TitleVM.M3Progress, result);
		}

		static void GiveUpdateReward()
		{
			int bunldeVersionCode = AbstractLazySingleton<StateHolder>.Instance.BuildValues.bundleVersionCode;
			// Only a build newer than the stored code qualifies.
			if (bunldeVersionCode > save.bunldeVersionCode)
			{
				// Players with progress get a thank-you hint. The stored code advances only when
				// that button's action runs, so until then the check passes again on each Open.
				if (save.completed.Count > 0)
					Views.Get<MessageViewHandler>().Open(StateHolder.GetTranslation("thank_you_for_update")+"\n"+StateHolder.GetTranslation("we_love_you"), false, new ButtonValues[] {
						new ButtonValues { 
							action = delegate {
								save.bunldeVersionCode = bunldeVersionCode;
								AcquireRewardedHint();
							}, hasPriceText = true
						}
					}, true);
				else
				{
					// New players get no reward; the code is just recorded and saved.
					save.bunldeVersionCode = bunldeVersionCode;
					AbstractLazySingleton<StateHolder>.Instance.SaveGame();
				}
			}
		}
		public static void AcquireRewardedHint()
		{
			int reward = 1;
			// Saved immediately so the hint survives a quit before the next save.
			save.AddHints(reward);
			AbstractLazySingleton<StateHolder>.Instance.SaveGame();
			AbstractMonoView<ResourceEmitterView>.Instance.EmitResources(new Vector3(0,0,-10), new Vector3(800,-400,-10), "Hints", reward, false, false, delegate {});
		}

		void PlayM3()
		{
			if (Tree.TreeView.IsLocked)
				return;

			// Past the last puzzle there is nothing to load, so a notice is shown instead.
			if (save.currentM3Puzzle > AbstractLazySingleton<StateHolder>.Instance.Index.totalM3Puzzles)
			{
				ShowComingSoonMessage();
				return;
			}

			Fader.Instance.LoadScene("M3Scene");
		}

		static void ShowComingSoonMessage()
		{
			Views.Get<MessageViewHandler>().Open(StateHolder.GetTranslation("new_levels_coming_soon"), false, new ButtonValues[] {
				new ButtonValues { 
					action = delegate {
					}, text = "OK"
				}
			});
		}

		void Play()
		{
			if (Tree.TreeView.IsLocked)
				return;

			// With nothing completed, the player goes straight to level 1 rather than the level
			// picker.
			if (save.completed.Count == 0)
			{
				Settings.Instance.levelNumber = 1;
				Fader.Instance.LoadScene("HopoverScene");
				return;
			}
			else
				Fader.Instance.LoadScene("HopoverLevelsScene");
		}

		void PlayDigger()
		{
			// Closing the title view and opening the digger board happen mid-fade, hidden from the
			// player.
			Fader.Instance.FadeInOut (delegate {
				Close();
				Views.Get<DiggerBoardViewHandler> ().Open ();
			}, 0.2f);
		}
	}
}
