/*
 * Runs the tree screen as a singleton. It keeps the list of cat controllers, whose first entry is
 * the template each new cat is cloned from. A static set of lock owners turns scrolling off and
 * blocks the tasks and settings buttons while any lock is held. When the tree controller reports
 * it is ready, the view jumps to the active floor, places the main cat there and spawns the other
 * saved cats. Scroll tweens hold a lock while they run, and HideUI and ShowUI slide the button
 * bars out and back for popups.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;
using State;
using Tree.Code;
using Core;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;
using View.Challenge;
using Random = UnityEngine.Random;


namespace Tree
{
	public class TreeView : Singleton<TreeView>
	{
		#region Child items
		public tk2dUIItem TasksButton, SettingsButton;
		public TreeTasksView TasksView;
		public FixView FixView;
		public ClockView ClockView;
		public FloorClearedView FloorClearedView;
		public IntroView IntroView;
		public List<BlackieInTreeController> Evdero;
		public tk2dUIScrollableArea ScrollableArea;
		public tk2dTextMesh StarsText;
		public TreeController TreeController;
		#endregion


		public Transform Stars, Buttons, M3, Hopover;

		/// <summary>
		/// Played when a cat arrives with the arrival effect.
		/// </summary>
		public AudioClip NewEvdeRoound;

		/// <summary>
		/// Its length caps the apparel index picked for new cats.
		/// </summary>
		public GameObject[] Apparels;

		private KeyListener _keyListener;
		/// <summary>
		/// Owners of current locks. Because it is a set, one Unlock per owner releases it, however
		/// many times that owner locked.
		/// </summary>
		private static readonly HashSet<object> locks = new HashSet<object>();

		public static void Lock(object obj)
		{
			locks.Add(obj);
			Instance.ScrollableArea.enabled = false;
		}
		public static void Unlock(object obj)
		{
			locks.Remove(obj);
			// Scrolling returns only after the last owner has unlocked.
			if (locks.IsEmpty())
			{
				Instance.ScrollableArea.enabled = true;
			}
		}

		/// <summary>
		/// The main cat. It is also the template cloned by AddByJson and by the tasks view's
		/// counter icon.
		/// </summary>
		public BlackieInTreeController Blackie { get { return Evdero[0]; } }

		private void Awake()
		{
				// Cached here because Unity runs Awake before OnEnable, and OnEnable subscribes to
				// this listener.
				_keyListener = KeyListener.Instance;
		}

		public void UpdateMetaStarsView()
		{
			StarsText.text = StateHolder.Instance.Save.MetaStars.ToString();
		}

			
		private void OnEnable()
		{
			TasksButton.OnClick += ShowTasks;
			_keyListener.EscapeButtonEvent += OnEscape;
			TreeController.InitializedEvent += OnTreeInitialized;
			SettingsButton.OnClick += OpenSettings;
		}

		private void OnDisable()
		{
			TasksButton.OnClick -= ShowTasks;
			_keyListener.EscapeButtonEvent -= OnEscape;
			TreeController.InitializedEvent -= OnTreeInitialized;
			SettingsButton.OnClick -= OpenSettings;
		}

		private void OnTreeInitialized()
		{
			UpdateMetaStarsView();
			if (StateHolder.Instance.Save.currentM3Puzzle <= 1)
			{
				IntroView.Open();
			}
			//jump to active floor and send blackie there
			ScrollToActiveFloorAndDo(MoveBlackieToActiveRoom, speed: -1);
			Blackie.SayHelloOnStart();
			AddOtherEvdero();
		}

		private void OpenSettings()
		{
			if (IsLocked)
			{
				return;
			}
			DOTween.KillAll();
			Fader.Instance.LoadScene("SettingsScene");
		}

		private void AddOtherEvdero()
		{
			var treeState = StateHolder.Instance.Save.TreeState;
			// Starts at 1, so the first saved entry gets no new controller here.
			for (var i = 1; i < treeState.Evdero.Count; i++)
			{
				AddByJson(treeState.Evdero[i]);
			}
		}

		public void MoveBlackieToActiveRoom()
		{
			if (Blackie == null)
			{
				return;
			}
			Blackie.gameObject.SetActive(true);
			var catTr = Blackie.transform;
			catTr.SetParent(FloorController.ActiveRoomHanlder.transform);
			catTr.SetLocalXYZ(0, -220, -5);
		}

		public void AddByJson(BlackieInTreeJson json, bool showFx = false)
		{
			var index = FloorController.RoomKeyToIndexMap[json.RoomKey];
			//load new blackie
			var blackie = Instantiate(Blackie);
			// The new cat joins the list at once, so later counts of Evdero include it.
			Evdero.Add(blackie);
			blackie.gameObject.SetActive(true);
			blackie.transform.SetParent(FloorController.GetByIndex(index).transform);
			// The random x runs from -100 to 99, because the integer range excludes its upper
			// bound. The y and z values match MoveBlackieToActiveRoom.
			blackie.transform.SetLocalXYZ(Random.Range(-100, 100), -220f, -5);
			blackie.Cat.ResetPupils(Vector3.back);
			blackie.LoadArgs(json);
			//start fx if blackie arrives new
			if (showFx)
			{
				blackie.Say(new BlackieInTreeController.BlackieIntent
				{
					sheetName = "Greetings",
					msg = "hello"
				});
				blackie.Puff();
				AudioManager.Instance.PlayOneShot(NewEvdeRoound);
			}
			else
			{
				// Without the arrival effect, each cat has an even chance of starting asleep.
				blackie.SetSleeping(Random.Range(0f, 1f) > 0.5f);
			}
		}

		private void OnEscape(List<object> handlers)
		{
			// Registers itself as a handler before it ends the process, which happens only outside
			// the editor.
			handlers.Add(this);
			if (!Application.isEditor) System.Diagnostics.Process.GetCurrentProcess().Kill();
		}

		private void ShowTasks()
		{
			if (IsLocked)
			{
				return;
			}
			DOTween.Kill("TutorialAnimation");
			TasksView.Open();
		}

		public static bool IsLocked { get { return !locks.IsEmpty(); } }

		public void ScrollToActiveFloorAndDo(Action callback = null, float speed = 6)
		{
			var index = RoomHanlder.GetActiveIndex();
			ScrollToFloorAndDo(index, callback, speed);
		}

		public void ScrollToFloorAndDo(int targetIndex, Action callback = null, float speed = 6)
		{
			var value = TreeController.scrollableArea.Value;
			var target = TreeController.GetOffset(targetIndex);
			// The distance is taken before the target is clamped into 0..1, so an offset out of
			// range still lengthens the tween.
			var distance = Mathf.Abs(target - value);
			target = Mathf.Clamp01(target);
			if (speed < 0)
			{
				TreeController.scrollableArea.Value = target;
				if (callback != null) callback();
				return;
			}
			// The duration is distance times speed. For example, going from 0.2 to 0.7 at speed 6
			// takes 3 seconds.
			var time = distance * speed;
			// OnKill runs when the finished tween is auto-killed as well as on an early kill.
			// Either way the lock is released and the callback is called.
			DOTween.To(v => TreeController.scrollableArea.Value = v, value, target, time)
				.OnStart(() => Lock(this))
				.OnKill(() => { Unlock(this); if (callback != null) callback(); });
		}

		private Sequence _hideSequence;

		public Transform DownFinger;

		public void HideUI()
		{
			// The colliders go off first, so the buttons can't be tapped while they slide out.
			TasksButton.GetComponent<CircleCollider2D>().enabled = false;
			SettingsButton.GetComponent<CircleCollider2D>().enabled = false;
			_hideSequence = Assets.Scripts.Constants.ShowCloseAnimation(new List<AnimationBundle>
			{
				new YOffsetAnimationBundle {Transform = Buttons, Y = 350},
				new YOffsetAnimationBundle {Transform = M3, Y = -350},
				new YOffsetAnimationBundle {Transform = Hopover, Y = -350}
			}, () =>
			{
				Buttons.gameObject.SetActive(false);
				M3.gameObject.SetActive(false);
				Hopover.gameObject.SetActive(false);
				_hideSequence = null;
			}, 0.45f);
		}

		public void ShowUI()
		{
			// Killing a pending hide skips its completion callback. Otherwise that callback would
			// deactivate the bars after they had been shown.
			if (_hideSequence != null) _hideSequence.Kill();
			TasksButton.GetComponent<CircleCollider2D>().enabled = true;
			SettingsButton.GetComponent<CircleCollider2D>().enabled = true;
			Assets.Scripts.Constants.ShowCloseAnimation(new List<AnimationBundle>
			{
				new YOffsetAnimationBundle {Transform = Buttons, Y = 350, IsBackward = true},
				new YOffsetAnimationBundle {Transform = M3, Y = -350, IsBackward = true},
				new YOffsetAnimationBundle {Transform = Hopover, Y = -350, IsBackward = true}
			}, () => {}, 0.45f);
			// Activated at once, so the bars are visible while they slide back.
			Buttons.gameObject.SetActive(true);
			M3.gameObject.SetActive(true);
			Hopover.gameObject.SetActive(true);
		}
	}
}
