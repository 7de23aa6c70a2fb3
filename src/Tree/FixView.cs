/*
 * Runs the repair of one broken thing. SetUp supplies the floor and thing keys, FixPrepZoomIn
 * zooms the bad sprite and opens this panel over it, and Button clicks call Fix. Fix saves the
 * thing as fixed and swaps in the good sprite with a tween. Once that tween is killed, Fix unlocks
 * the descriptor and runs TryActivateNewFloor.
 */
using System;
using Assets.TK2DEasyBinding.Extensions;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;
using View.M3.DLS;

namespace Tree
{
    public class FixView : MonoBehaviour
    {
        public tk2dUIItem Button;
        public tk2dUIProgressBar ProgressBar;
        public AudioClip WoodenHit, DoneClip;
        private EntityDecriptor _desc;
        private string _thingKey;
        private string _floorKey;
        private RoomHanlder _roomHandler;

        /// <summary>
        /// Resets and hides the progress bar and stops Blackie's current actions before the player
        /// taps.
        /// </summary>
        public void Open(EntityDecriptor desc)
        {
            _desc = desc;
            gameObject.SetActive(true);
            ProgressBar.Value = 0;
            ProgressBar.gameObject.SetActive(false);
            Singleton<TreeView>.Instance.Blackie.StopAnyActions();
        }

        void OnEnable()
        {
            Button.OnClick += Fix;
        }

        void OnDisable()
        {
            Button.OnClick -= Fix;
        }

        /// <summary>
        /// Fix compares this with "time" and "taps"; any other value finishes the repair on the
        /// first click.
        /// </summary>
        const string FixType = "simple";

        private void Fix()
        {
            Save();
            
            if (FixType.Equals("time"))
            {
                AudioManager.Instance.PlayOneShot(WoodenHit);
                var seq = DOTween.Sequence();
                var bad = _desc.Bad;
                seq.Join(bad.GetComponent<tk2dSprite>().DOScale(new Vector3(1, 1), 1.1f));
                seq.Join(bad.transform.DOMove(_desc.BadPos, 1.1f));

                seq.OnKill(() =>
                {
                    Singleton<TreeView>.Instance.ClockView.Open(DateTime.UtcNow.AddSeconds(30));
                    Singleton<TreeView>.Instance.ClockView.transform.position = _desc.BadPos + Vector3.back;
                });
                Close();
                return;

            } else if (FixType.Equals("taps"))
            {
                // In taps mode, each click below a full bar adds 0.2 and returns; a click once the
                // bar reaches 1 falls through to finish.
                if (ProgressBar.Value < 1)
                {
                    AudioManager.Instance.PlayOneShot(WoodenHit);
                    ProgressBar.Value += 0.2f;
                    return;
                }
            }
            
            AudioManager.Instance.PlayOneShot(DoneClip);
            
            Close();
            _desc.EnableBadSprites(false);
            // The good sprite appears at the spot and scale FixPrepZoomIn gave it, then tweens
            // back to scale 1 at GoodPos after a 0.5-second delay.
            _desc.Good.gameObject.SetActive(true);
            
            var good = _desc.Good;
            var reveal = DOTween.Sequence();
            reveal.Join(good.GetComponent<tk2dSprite>().DOScale(new Vector3(1, 1), 1.1f));
            reveal.Join(good.transform.DOMove(_desc.GoodPos, 1.1f));
            reveal.SetDelay(0.5f);
            // Unlocking and the floor check wait until the reveal tween is killed.
            reveal.OnKill(() =>
            {
                TreeView.Unlock(_desc);
                _desc.EnableGoodSprites(true);
                TryActivateNewFloor();
            });
        }



        /// <summary>
        /// A mismatch between the active floor key and this view's floor counts as this floor being
        /// finished. The new active room is then initialised, the achievement and analytics event
        /// fire, the floor's container is hidden and the cleared view opens.
        /// </summary>
        private void TryActivateNewFloor()
        {
            int roomIndex = RoomHanlder.GetActiveIndex();
            var activeFloorKey = RoomHanlder.FLOORS[roomIndex];
            var floorDone = activeFloorKey != _floorKey;
            if (floorDone)
            {
                print("It's time to activate something new!");
                print("Re-Init " + activeFloorKey);
                FloorController.ActiveRoomHanlder.Init();
                print("Also update current floor " + _floorKey);
                
                Assets.Scripts.Constants.UnlockAchievment(RoomHanlder.FloorDescriptors[_floorKey].achievmentId);
                
                Analytics.GATracker.Instance.LogEvent("UI", "CompleteFloor", _floorKey, 1);

                _desc.Bad.transform.parent.parent.gameObject.SetActive(false);
                
                Singleton<TreeView>.Instance.FloorClearedView.Open();
            } else
            if(roomIndex == 0)
            {
                var state = State.StateHolder.Instance.Save.TreeState;
                if (state.FloorStates[_floorKey].Fixed.Count == State.StateHolder.Instance.Index.floorSizes[_floorKey])
                {
                    Singleton<TreeView>.Instance.FloorClearedView.Open(true);
                }
            }
            else
            {
                Singleton<TreeView>.Instance.Blackie.Congratulate();
            }
        }

        /// <summary>
        /// Creates the floor's state entry on its first fix, adds the thing key to Fixed, writes
        /// the save and refreshes the stars display.
        /// </summary>
        private void Save() {
            var treeState = State.StateHolder.Instance.Save.TreeState;
            Assets.Scripts.Domain.JsonFloorState floorState;
            treeState.FloorStates.TryGetValue(_floorKey, out floorState);
            if (floorState == null) {
                floorState = new Assets.Scripts.Domain.JsonFloorState();
                treeState.FloorStates[_floorKey] = floorState;
            }
            
            floorState.Fixed.Add(_thingKey);
            State.StateHolder.Instance.SaveGame();
            Singleton<TreeView>.Instance.UpdateMetaStarsView();
        }


        private void Close() {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Stores both sprites' positions for the reveal, then scales the bad sprite toward three
        /// times its pixel size, capped at 700 by 700 and never below 1, keeping its aspect.
        /// Example: 300x100 gives 900x300, capped to 700x300, so the scales are 2.33 and 3 and the
        /// smaller, 2.33, is used.
        /// </summary>
        public void FixPrepZoomIn(EntityDecriptor desc) {
            desc.GoodPos = desc.Good.transform.position;
            desc.BadPos = desc.Bad.transform.position;

            var bad = desc.Bad;
            bad.transform.SetLocalZ(-10);
            var originalSize = bad.GetSourcePixelSize();
            float maxWidth = 700;
            float maxHeight = 700;
            float scaleFactor = 3;
            Vector2 rawScale = originalSize * scaleFactor;
            Vector2 cappedSize = new Vector2(Mathf.Clamp(rawScale.x, 0, maxWidth), Mathf.Clamp(rawScale.y, 0, maxHeight));
            float widthScale = cappedSize.x / originalSize.x;
            float heightScale = cappedSize.y / originalSize.y;
            float minScale = Mathf.Min(widthScale, heightScale);
            float clampedScale = Mathf.Clamp(minScale, 1, int.MaxValue);
            print(originalSize + ": " + clampedScale);
            
            bad.DOScale(Vector3.one * clampedScale, 2);
            // Objects tagged StaticObj keep their X; all others move to world X 0.
            var targetX = bad.tag == "StaticObj" ? bad.transform.position.x : 0;
            // After the 2-second move, the panel sits one unit in front of the bad sprite, and the
            // good sprite takes the bad sprite's place and scale.
            bad.transform.DOMoveX(targetX, 2).OnComplete(() =>
            {
                 
                transform.position = bad.transform.position + Vector3.back;
                Open(desc);
                desc.Good.transform.position = desc.Bad.transform.position;
                desc.Good.GetComponent<tk2dSprite>().scale = Vector3.one * clampedScale;
            });
        }

        public void SetUp(RoomHanlder roomHandler, string floorKey, string thingKey)
        {
            _roomHandler = roomHandler;
            _floorKey = floorKey;
            _thingKey = thingKey;
        }
        
    }
}
