/*
 * Drives the cat on the tree screen. Pressing and releasing on the cat squeezes it and makes it
 * hop sideways. A short tap on the background sends its pupils toward the tap. It also shows timed
 * speech bubbles. Input comes from the cat's own UI item and from the tree view's background item,
 * wired in OnEnable and removed in OnDisable. Say shows one bubble at a time and queues later
 * intents. Each bubble's OnKill, which runs when the bubble completes or is killed, shows the next
 * one. On start, the save state chooses between a greeting with three timed jumps and a
 * room-fixing tutorial.
 */
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using State;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Tree
{
    public class BlackieInTreeController : MonoBehaviour
    {
        /// <summary>
        /// Indexed by PupilsIndex in LoadArgs, so stored indices must be 0 to 2.
        /// </summary>
        public static readonly string[] pupils = { "Eyes1Pupils1", "Eyes2Pupils1", "Eyes1Pupils2" };

        /// <summary>
        /// Each entry is a localization key, then '!', then a sprite index appended to the bubble.
        /// For example "!14" splits into "" and "14", so the bubble shows only the sprite. With 4
        /// null entries out of 11, a jump that lands has about a one in three chance of saying
        /// nothing.
        /// </summary>
        private static readonly string[] SimpleMessages = { "hop!8", "like_to_jump!0", "hope_devs!11", "whoop!1", null, null, null, "!14", "!3", "!7", "!4" };
        /// <summary>
        /// Same key!sprite format, looked up in the Greetings sheet.
        /// </summary>
        private static readonly string[] GreetingsMessages = { "bravo!11", "bellissimo!0", "excellent!11" };

        /// <summary>
        /// One bubble request. msg is the key within sheetName. action runs when the bubble is
        /// actually shown, not when it is queued. appendSprite -1 means no sprite.
        /// </summary>
        public class BlackieIntent {
            internal string msg;
            internal Action action;

            internal string sheetName = "Tree";
            internal int appendSprite = -1;
        }

        public tk2dUIItem UIItem;
        public TextMeshPro MessageText;
        public GameObject MessageGO;
        public GameObject SleepingOverlayGO;

        public AudioClip Woosh;
        public Transform ApparelRoot;

        private CatController _cat;
        public CatController Cat { get {
            if (_cat == null) {
                _cat = GetComponent<CatController>();
            }
            return _cat;
        } }

        private tk2dUIItem _backgroundUIItem;
        /// <summary>
        /// Multiplier on the 200-unit hop; it takes the x of the normalized swipe, so it can be
        /// anywhere from -1 to 1.
        /// </summary>
        private float _direction = 1;
        private Vector3 _bgDownPos;

        void Start()
        {
            // The bubble is hidden at start unless a message has already begun before Start ran.
            if (_msgSeq == null)
            {
                MessageGO.SetActive(false);
            }
        }

        void OnEnable()
        {
            UIItem.OnRelease += OnRelease;
            UIItem.OnDown += OnDown;

            // Kept in a field so OnDisable unsubscribes from the same object it subscribed to.
            _backgroundUIItem = Singleton<TreeView>.Instance.ScrollableArea.backgroundUIItem;
            _backgroundUIItem.OnDown += OnBgDown;
            _backgroundUIItem.OnRelease += OnBgRelease;
        }

        void OnDisable()
        {
            UIItem.OnRelease -= OnRelease;
            UIItem.OnDown -= OnDown;


            _backgroundUIItem.OnDown -= OnBgDown;
            _backgroundUIItem.OnRelease -= OnBgRelease;
        }

		void OnBgDown()
		{
			_bgDownPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		}

        void OnBgRelease()
        {
			Vector3 bgReleasePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			// A release more than 50 world units from the press is treated as a drag of the scroll
			// area, not a tap.
			if (Vector3.Distance (bgReleasePos, _bgDownPos) > 50f)
				return;
			
            var fromTap = Cat.transform.position - bgReleasePos;
            // This angle makes the offset below point from the cat toward the tap, 14 units long.
            // For a tap straight to the right, fromTap is (-d, 0), atan2 gives 180, the angle is
            // 90, and the pupils go to (14, 0).
            float angle = 270 - Mathf.Atan2(fromTap.y, fromTap.x) * Mathf.Rad2Deg;
            Vector3 toPosition = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * 14f, Mathf.Cos(angle * Mathf.Deg2Rad) * 14f, -1);

            if (Cat.eyesMotionSequence != null)
                Cat.eyesMotionSequence.Kill();

            // Any running look is killed first so two tweens never move the pupils at once. The
            // new one snaps near the center, glides 2.5 s toward the tap, holds 3 s, then returns
            // over 2 s. OnKill resets the pupils if the look is interrupted.
            Cat.eyesMotionSequence = DOTween.Sequence().OnKill(() =>
            {
                Cat.eyesMotionSequence = null;
                Cat.Pupils.transform.localPosition = Vector3.back * 0.05f;
            }).Append(Cat.Pupils.transform.DOLocalMove(Vector3.back * 0.05f, 0.1f))
                .Append(Cat.Pupils.transform.DOLocalMove(toPosition, 2.5f))
                .AppendInterval(3f)
                .Append(Cat.Pupils.transform.DOLocalMove(Vector3.zero, 2f));
        }

        void OnDown()
        {
            SetSleeping(false);
            Cat.Squeeze();

            StopAnyActions();

            // Saved so OnRelease can take the hop direction from the press to the release.
            _downPosition = GridBuilderUtils.ScreenToWorld(gameObject, Input.mousePosition);
        }

        public void StopAnyActions()
        {
            // Killing the message runs its OnKill, which starts the next queued bubble, so a press
            // skips the current bubble but keeps the queue.
            if(_msgSeq!=null)
                _msgSeq.Kill();
            if (_alignSeq != null)
                _alignSeq.Kill();

            if (_aiSequence != null)
                _aiSequence.Kill();

            if (Cat.JumpSequence != null)
                Cat.JumpSequence.Kill();


        }

        void OnRelease()
        {
            _releasePosition = GridBuilderUtils.ScreenToWorld(gameObject, Input.mousePosition);

            // When sideways jumps are off, the direction is zero and the hop lands where it
            // started; a vertical swipe also gives an x near zero.
            Vector3 direction = CanJumpLeftOrRight ? (_releasePosition - _downPosition).normalized : Vector3.zero;

            Jump(direction);
        }

        void Jump()
        {
            Jump(Vector3.right);
        }

        void Jump(Vector3 direction)
        {
            // A blocked jump plays only the landing sound.
            if (!CanJump || TreeView.IsLocked)
            {
                Cat.JumpEndSound();
                return;
            }

            // Turned off during the flight so a second press cannot start another jump; the
            // landing callback turns it back on.
            UIItem.enabled = false;

            Cat.Idle();
            _direction = direction.x;

            Vector3 toPosition = GetNewPosition();
            // Targets beyond ±450 flip to a full hop the other way. For example, from x = -300 a
            // left hop aims at -500, so it becomes a right hop to -100.
            if (toPosition.x < -450)
            {
                _direction = 1;
                toPosition = GetNewPosition();
            }
            if (toPosition.x > 450)
            {
                _direction = -1;
                toPosition = GetNewPosition();
            }

			// The tree view stays locked until the landing callback unlocks it; while locked, Say
			// drops messages that are not queued.
			TreeView.Lock(Cat);

            Cat.JumpStartSound();
            AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(Woosh, 1);

            Cat.TweenVersion(toPosition, () =>
            {
                UIItem.enabled = true;
                TreeView.Unlock(Cat);
                Cat.JumpEndSound();

                var message = SimpleMessages.RandomItem();
                if (string.IsNullOrEmpty(message))
                    return;

                var bits = message.Split('!');
                // bits[0] is the key and bits[1] the sprite index; the landing message goes
                // through the normal Say queue.
                Say(bits[0], bits.Length == 0 ? -1 : int.Parse(bits[1]));

                Assets.Scripts.Constants.UnlockAchievment("CgkIs9Xbq78cEAIQBA");

            }, 0.25f);
        }

        internal bool CanSpeak = true;
        internal bool CanJump = true;
        internal bool CanJumpLeftOrRight = true;
        private Vector3 _downPosition;
        private Vector3 _releasePosition;


        public void Say(string msg, int appendSprite = -1)
        {
            Say(new BlackieIntent() { msg = msg, appendSprite = appendSprite });
        }

        private Sequence _msgSeq;
        private Tween _alignSeq;

        private Queue<BlackieIntent> _queue = new Queue<BlackieIntent>();
		/// <summary>
		/// Static, so the greeting happens at most once per process, across instances and scene
		/// loads.
		/// </summary>
		private static bool _didSayHello = false;

        public void Say(BlackieIntent intent)
        {
            if (!CanSpeak) return;

            // A bubble is already showing, so this intent waits its turn in FIFO order.
            if (_msgSeq != null)
			{
				_queue.Enqueue(intent);
				return;
			}

			// With the view locked and nothing showing, the intent is dropped, not queued.
			if (TreeView.IsLocked)
				return;

            MessageText.alpha = 0;

			// The lookup key is sheet/key, for example "Tree/hop"; an empty key leaves only the
			// sprite with no leading space.
			var translation = string.IsNullOrEmpty(intent.msg) ? string.Empty : I2.Loc.LocalizationManager.GetTranslation(intent.sheetName + '/' + intent.msg);
			string space = (string.IsNullOrEmpty(intent.msg) ? string.Empty : " ");
			var sprite = (intent.appendSprite < 0 ? string.Empty : "<sprite=" + intent.appendSprite + ">");
			
            MessageText.text = translation + space + sprite;

            if (intent.action != null)
                intent.action();

            MessageGO.SetActive(true);
			// The bubble is recentred over the cat before AlignOnScreen checks the screen edges.
			MessageGO.transform.SetLocalX(0);

            // Fades in over 0.2 s, holds 2 s, fades out over 0.2 s, about 2.4 s per bubble.
            _msgSeq = DOTween.Sequence();

            _msgSeq.Append(MessageText.DOFade(1, 0.2f));

            _msgSeq.AppendInterval(2);

            _msgSeq.Append(MessageText.DOFade(0, 0.2f));

            // Clearing _msgSeq before calling Say again lets the dequeued intent show instead of
            // being queued again.
            _msgSeq.OnKill(() =>
            {
                MessageGO.SetActive(false);
                _msgSeq = null;
                Cat.EyesMotion();

                if (_queue.Count > 0)
                    Say(_queue.Dequeue());
            });

            AlignOnScreen();
        }

        /// <summary>
        /// Slides the bubble over 1 s so it stays at least 200 units from each screen edge. With
        /// xMax 1000 and the bubble at 900, diffRight is 100, so it moves to 800. On the left side,
        /// xMin -1000 and the bubble at -900 move it to -800.
        /// </summary>
        private void AlignOnScreen()
        {
            var diffRight = tk2dCamera.Instance.ScreenExtents.xMax - MessageGO.transform.position.x;
            var margin = 200f;

            if (diffRight < margin)
            {
                _alignSeq = MessageGO.transform.DOMoveX(MessageGO.transform.position.x - (margin - diffRight), 1);
            }

            var diffLeft = tk2dCamera.Instance.ScreenExtents.xMin - MessageGO.transform.position.x;

            if (diffLeft > -margin)
            {
                _alignSeq = MessageGO.transform.DOMoveX(MessageGO.transform.position.x - (-margin - diffLeft), 1);
            }
        }

        private Vector3 GetNewPosition()
        {
            var toPosition = transform.position + (new Vector3(200, 0) * _direction);
            return toPosition;
        }

        private Sequence _aiSequence;

        public void SayHelloOnStart()
        {
            JsonSave save = StateHolder.Instance.Save;
            // There is no greeting until currentM3Puzzle is past 1, or once it has already been
            // given.
            if (save.currentM3Puzzle <= 1 || _didSayHello)
                return;

            // Stars earned but no floor states leads to the room-fixing tutorial instead;
            // _didSayHello stays false on this path.
            if (StateHolder.Instance.Save.MetaStars > 0 && save.TreeState.FloorStates.IsEmpty())
            {
                ShowRoomFixingTutorial();
                return;
            }

            // The greeting comes after 1 s, while the three jumps below are scheduled at the same
            // time.
            var seq = DOTween.Sequence();
            seq.AppendInterval(1f);
            seq.AppendCallback(() =>
            {
                Say("welcome_home", 2);
            });

			_didSayHello = true;

            JumpThreeTimes();
        }

        public void Congratulate()
        {
			var bits = GreetingsMessages.RandomItem().Split('!');
			Say (new BlackieIntent () {sheetName = "Greetings", msg = bits[0], appendSprite = bits.Length == 0 ? -1 : int.Parse (bits [1])});
        }

        private void JumpThreeTimes()
        {
            if (_aiSequence != null)
                _aiSequence.Kill();

            // Jumps fire 6, 13 and 21 s after the start; the OnKill clears the field so
            // StopAnyActions and later calls see no running sequence.
            _aiSequence = DOTween.Sequence().OnKill(() => _aiSequence = null);

			_aiSequence.AppendInterval(6);
			_aiSequence.AppendCallback(() => Jump());
			_aiSequence.AppendInterval(7);
			_aiSequence.AppendCallback(() => Jump());
			_aiSequence.AppendInterval(8);
			_aiSequence.AppendCallback(() => Jump());
        }

        public void Puff()
        {
            Cat.puff.Play();
        }

        public void LoadArgs(BlackieInTreeJson json)
        {
            Cat.Pupils.SetSprite(pupils[json.PupilsIndex]);

            // Any worn apparel is removed before the prefab at ApparelIndex is added, so only one
            // piece is shown.
            ApparelRoot.DestroyChildren();
            Instantiate(Singleton<TreeView>.Instance.Apparels[json.ApparelIndex], ApparelRoot);
        }

        public void SetSleeping(bool isSleeping)
        {
            SleepingOverlayGO.SetActive(isSleeping);
            // Sleeping shows the overlay and hides the apparel; OnDown wakes the cat.
            ApparelRoot.gameObject.SetActive(!isSleeping);
        }

        public void ShowStartTheGameTutorial()
        {
            // The second intent is queued behind this one, so its finger appears only when its own
            // bubble is shown.
            Say("welcome_home", 2);
            Say(new BlackieIntent()
            {
                msg = "click_the_button",
                action = () =>
                {
                    var finger = Singleton<TreeView>.Instance.DownFinger;
                    var position = Singleton<TreeView>.Instance.M3.Find("DownFingerPos");
                    // The finger is created under the named anchor and placed at its origin.
                    var transform = Instantiate(finger, position);
                    transform.SetLocalXY(0, 0);
                }
            });
        }

        private void ShowRoomFixingTutorial()
        {
            var seq = DOTween.Sequence();
            seq.AppendInterval(1f);
            seq.AppendCallback(() => {
                Say("welcome_home", 2);
                Say(new BlackieIntent()
                {
                    msg = "you_can_start_fixing",
                    action = () =>
                    {
                        var finger = Singleton<TreeView>.Instance.DownFinger;
                        var position = Singleton<TreeView>.Instance.M3.Find("TasksFingerPos");
                        var transform = Instantiate(finger, position);
                        transform.SetLocalXY(0, 0);
                        // Same as the start tutorial finger, but rotated a quarter turn to point
                        // at the tasks anchor.
                        transform.SetLocalRotationZ(90);
                    }
                });
            });

        }
        
    }
}
