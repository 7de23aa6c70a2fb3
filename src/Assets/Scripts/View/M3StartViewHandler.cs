/*
 * Runs the screen shown before a match-3 level starts. Open resets the board view, hides the
 * banner and requests a rewarded video, may create a timed offer, and loads the puzzle for
 * save.currentM3Puzzle; if that fails it returns to the tree scene. Otherwise it fills the level
 * title, boosters and targets and wires the buttons. The play button checks lives first, then
 * closes with an animation, and only when that sequence completes spends the chosen boosters and
 * starts the board with the loaded puzzle. Update runs each frame to refresh the lives countdown,
 * the lives counter and the DLS button, and a watched rewarded video ends in OnWatchedVideo, which
 * grants a life.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Analytics;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Assets.Scripts.Json;
using Assets.Scripts.Utils;
using Assets.Scripts.View.Attribute;
using MeldeFen.Match3.Code;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using static Platform.Platf;
using State;
using View.Challenge;
using View.M3;
using View.MonoView;
using UnityEngine;

namespace Assets.Scripts.View
{
    [BindingValue("M3StartView")]
    public class M3StartViewHandler : MyViewHandler<M3StartViewHandler>
    {
        public tk2dTextMesh lifeTextMesh;
        public tk2dTextMesh lifeCountTextMesh;
        public tk2dUIItem addLivesButton;
        public tk2dUIItem restoreLifeButton;
        public AudioClip CrownClip;
        public Transform Center;

        private NewPuzzleJson _puzzle;
        /// <summary>
        /// Receives M3StartView.Boosters wrapped in a lambda rather than its value at field
        /// initialisation.
        /// </summary>
        private M3StartViewBoosters _boosters = new M3StartViewBoosters(() => M3StartView.Boosters);
        public global::View.M3.Items.TargetItemsController TargetItems;
        [SerializeField] private GameObject DLSButton;

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3StartView.IsVisible; }
        }

        /// <summary>
        /// Clicks are unbound first, then the match-3 core state is cleared, and only then does the
        /// fader load the tree scene.
        /// </summary>
        public override bool OnBackButton()
        {
            UnbindAll();
            Singleton<M3Core>.Instance.Clear();
            Fader.Instance.LoadScene(Constants.TreeScene);
            return true;
        }

        /// <summary>
        /// Lower than the 2 used by the try-again and message views.
        /// </summary>
        public override int ZOrder
        {
            get { return 1; }
        }

        /// <summary>
        /// Raised just before the closing animation when play is pressed with lives available; it
        /// is null-checked, so having no subscriber is allowed.
        /// </summary>
        public event Action CloseViewEvent;
        
        public override void Open()
        {
            base.Open();

            ApplyDevSettings();

            InitChallenge();

            // Center and UpperLeft/LifeBlock are the same paths that Close later animates away.
            Constants.ShakeScale(1, gameObject.transform.Find("Center"));
            Constants.ShakeScale(1, gameObject.transform.Find("UpperLeft/LifeBlock"));

            Views.Get<M3BoardViewHandler>().Init(new string[0]);
            AdMob.Instance.HideBanner();
            AdMob.Instance.RequestRewardBasedVideo();

            InitOffer();

            // Hidden on every open; UpdateDLSButton, called from Update, brings it back with a
            // bounce once save.IsDLSAvailable() is true.
            DLSButton.SetActive(false);

            // The name is "puzzle-" plus the current level, e.g. level 12 gives "puzzle-12"; the
            // title below splits on '-' and takes the second piece, so it shows the translated
            // word for level followed by "12".
            Singleton<M3Core>.Instance.puzzleName = "puzzle-" + save.currentM3Puzzle;
            var file = Singleton<M3Core>.Instance.puzzleName;

            _puzzle = M3EditorUtils.LoadPuzzleFile(file);
            // A missing puzzle stops Open here, so no buttons are wired for this opening and the
            // scene change takes over.
            if (_puzzle == null)
            {
                Fader.Instance.LoadScene(Constants.TreeScene);
                return;
            }

            binding.SetText(() => M3StartView.LevelName, StateHolder.GetTranslation("level") + " " + file.Split('-')[1]);

            // Clear runs before UpdateItems on every open; UpdateBoosters later refreshes without
            // clearing.
            _boosters.Clear();
            _boosters.UpdateItems();
            SetUpTargets();
            
            SetOnClick(() => M3StartView.Back, () => OnBackButton());
            SetOnClick(()=>M3StartView.OpenDSLView, OpenDSLView);
            SetOnClick(() => M3StartView.AddLives, OnOutOfLives);

            // Lives are checked before anything else; without them the out-of-lives view opens and
            // this view stays up. Boosters are spent inside the Close completion callback, so they
            // are taken only after the closing animation ends, right before StartGame receives the
            // same list from _boosters.Get().
            SetOnClick(() => M3StartView.Click, () =>
            {
                if (!HasLivesToPlay)
                {
                    OnOutOfLives();
                    return;
                }
                if (CloseViewEvent!=null) CloseViewEvent();
                Close().OnComplete(() =>
                {
                    _boosters.Spend();
                    print(_boosters.Get().ListToString());
                    Views.Get<M3BoardViewHandler>().StartGame(_puzzle,_boosters.Get());
                });
            });
            SetOnClick(() => M3StartView.RestoreLife, WatchRewardedVideo);

            Constants.UpdateRestoreLiveButton();
            
            SetOnClick(() => LevelsView.OpenShop,
                () => Views.Get<ShopViewHandler>().Open(false));
            
            Constants.UpdateResourcesView();
        }

        /// <summary>
        /// Rebuilds the target row from scratch, one item per entry in _puzzle.targets, each
        /// converted from its JSON form and shown in the Start style. Needs _puzzle loaded, which
        /// Open ensures by returning early when it is null.
        /// </summary>
        private void SetUpTargets()
        {
            TargetItems.Clear();
            foreach (var puzzleTarget in _puzzle.targets)
            {
                var itemGuiObject=TargetItems.AddOne();
                itemGuiObject.Init(PuzzleTargetInst.GetByJson(puzzleTarget),global::View.M3.Items.TargetItemController.TargetItemType.Start);
            }
        }

        /// <summary>
        /// True when at least one life is stored or an unlimited-lives period is still running;
        /// e.g. 0 lives with 30 seconds of unlimited time left still allows play.
        /// </summary>
        private static bool HasLivesToPlay
        {
            get { return save.lives > 0 || save.UnlimitedLivesSecondsLeft() > 0; }
        }

        private void ApplyDevSettings()
        {
            Inst.ApplyDevSettings();
        }

        /// <summary>
        /// A challenge whose TillDate has passed in UTC has that date stored as
        /// lastCrownChallengeDate and the game saved. When there is no current challenge or it has
        /// expired, CrownChallenge.TryInit is called only in the editor. A challenge that is still
        /// running is loaded only if its name is "CrownChallenge"; any other name leaves it
        /// untouched.
        /// </summary>
        private static void InitChallenge()
        {
            var challenge = save.CurrentChallenge;
            if (challenge == null || challenge.TillDate < DateTime.UtcNow)
            {
                if (challenge != null)
                {
                    AbstractLazySingleton<StateHolder>.Instance.Save.lastCrownChallengeDate = challenge.TillDate;
                    AbstractLazySingleton<StateHolder>.Instance.SaveGame();
                }
                if (UnityEngine.Application.isEditor)
                {
                    CrownChallenge.TryInit();
                }
            }
            else if (challenge.TillDate > DateTime.UtcNow && challenge.Name.Equals("CrownChallenge"))
            {
                CrownChallenge.Instance.Load(challenge);
            }
        }

        /// <summary>
        /// Checking activeSelf first makes the animation play once per appearance instead of every
        /// frame: the button starts at 0.1 scale and bounces to full size over 0.5 seconds.
        /// </summary>
        private void UpdateDLSButton()
        {
            if (!DLSButton.activeSelf && save.IsDLSAvailable())
            {
                DLSButton.SetActive(true);
                DLSButton.transform.SetScaleXYZ(0.1f, 0.1f, 1f);
                DLSButton.transform.DOScale(new Vector3(1.0f, 1.0f, 1f), 0.5f).SetEase(Ease.OutBounce);
            }
        }

        private void OpenDSLView()
        {
            Views.Get<M3DSLViewHandler>().Open();
        }

        /// <summary>
        /// Levels divisible by 20 (0, 20, 40, ...) create an offer unless StateHolder already holds
        /// one. The number is drawn from {0,1,1,2,2}, so 1 and 2 each come up twice as often as 0.
        /// The offer ends 12 hours after now in UTC, is written to save before saving, is set on
        /// StateHolder, and adds an "offer" notification.
        /// </summary>
        private void InitOffer()
        {
            var lvl = save.currentM3Puzzle;
            if (lvl % 20 == 0 && AbstractLazySingleton<StateHolder>.Instance.Offer == null)
            {
                var number = new[] {0, 1, 1, 2, 2}.RandomItem();
                JsonOffer offer = new JsonOffer
                {
                    number = number,
                    ends = DateTime.UtcNow.AddHours(12),
                };
                save.currentOffer = offer;
                AbstractLazySingleton<StateHolder>.Instance.SaveGame();
                AbstractLazySingleton<StateHolder>.Instance.Offer = offer;
                AbstractLazySingleton<StateHolder>.Instance.Notifications.Add("offer", false);
            }
        }

        /// <summary>
        /// The restore button is hidden before any branch runs. In the editor the reward is granted
        /// at once without an ad. When no video is loaded, a floating message is shown, the button
        /// state is recomputed, the miss is logged and a new video is requested, so a later press
        /// can succeed.
        /// </summary>
        private void WatchRewardedVideo()
        {
            SetRestoreLiveButtonVisible(false);
            if (Application.isEditor)
            {
                OnWatchedVideo();
                return;
            };
            if (!AbstractLazySingleton<StateHolder>.Instance.IsRewardedVideoLoaded)
            {
                FxUtils.ShowFloatingText("Video is not available.");
                Constants.UpdateRestoreLiveButton();
                GATracker.Instance.LogEvent("UI", "WatchRewardedVideo", "VideoNotAvailable", 0);
                AdMob.Instance.RequestRewardBasedVideo();
                return;
            }

            GATracker.Instance.LogEvent("UI", "WatchRewardedVideo", "StartWatching", 1);
            AbstractLazySingleton<StateHolder>.Instance.ShowRewardedVideo();
        }

        /// <summary>
        /// The single message button grants the reward. Passing true as the last argument sets
        /// DoButton1OnClose, so closing the message with back also runs that action once.
        /// </summary>
        public void OnWatchedVideo()
        {
            Views.Get<MessageViewHandler>().Open(StateHolder.GetTranslation("restored_life"),
                false,
                new[]
                {
                    new ButtonValues
                    {
                        action = () =>
                        {
                            // Lives are capped at 5: with 5 already, 5+1 clamps back to 5, yet the
                            // watched video is still counted. Resetting lastSpentLifeDate to now
                            // restarts the free-life countdown read by UpdateLivesText.
                            save.lives = Mathf.Clamp(save.lives + 1, 0, 5);
                            save.lastSpentLifeDate = DateTime.UtcNow;
                            save.watchedRewardedVideosToday++;
                            AudioManager.Instance.PlayOneShot(CrownClip, 1f);

                            Constants.UpdateRestoreLiveButton();
                            AbstractLazySingleton<StateHolder>.Instance.SaveGame();

                            // One life icon flies from a point in front of the screen centre to
                            // the lives counter; the completion callback is empty.
                            ResourceEmitterView.Instance.EmitResources(new Vector3(0,0,-10),
                                lifeCountTextMesh.transform.position, "Lives", 1, true, false, () =>
                                {
                                    
                                });
                            AbstractLazySingleton<StateHolder>.Instance.UpdateLocalNotification();
                            
                            GATracker.Instance.LogEvent("In-Game Store", "WatchRewardedVideo",
                                "RestoreOneLife", 1);
                        },
                        hasPriceText = true,
                        priceIconSprite = "LifeSmall"
                    }
                }, true);
        }

        private static void OnOutOfLives()
        {
            Views.Get<M3OutOfLivesViewHandler>().Open();
        }
        

        /// <summary>
        /// Clicks are unbound before the animation starts. The top blocks slide up 350 and the
        /// bottom buttons down 350 while the centre fades and scales to 0.8 over 0.45 seconds, and
        /// base.Close runs only when the sequence ends. The sequence is returned so callers can
        /// chain work on it with OnComplete, as the play button does.
        /// </summary>
        public Sequence Close()
        {
            UnbindAll();

            var sequence = Constants.ShowCloseAnimation(new List<AnimationBundle>
            {
                new YOffsetAnimationBundle {Transform = transform.Find("UpperLeft/LifeBlock"), Y = 350},
                new YOffsetAnimationBundle {Transform = transform.Find("RestoreLife"), Y = 350},
                new YOffsetAnimationBundle {Transform = transform.Find("UpperRight/Resources"), Y = 350},
                new YOffsetAnimationBundle {Transform = transform.Find("BottomRight/ShopButton"), Y = -350},
                new YOffsetAnimationBundle {Transform = transform.Find("BottomLeft/DLSButton"), Y = -350},
                new FadeInAnimationBundle {Transform = transform.Find("Center")},
                new ScaleAnimationBundle {Transform = transform.Find("Center"), Scale = 0.8f},
            }, () =>
            {
                base.Close();
            }, 0.45f);

            return sequence;
        }

        /// <summary>
        /// With 5 or more lives it returns without touching either label. Otherwise the countdown
        /// ends at lastSpentLifeDate plus Constants.FreeLifeEverySeconds; e.g. if that moment is
        /// 90.7 seconds away, TimeFormat.Format receives 90 after truncation to int.
        /// </summary>
        private void UpdateLivesText()
        {
            if (save.lives >= 5)
            {
                return;
            }
            var timeOfEndOfLife = save.lives >= 5 ? DateTime.UtcNow.AddMinutes(1) : save.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySeconds);
            var secondsLeft = (timeOfEndOfLife - DateTime.UtcNow).TotalSeconds;
            SetLivesTimeText(TimeFormat.Format((int)secondsLeft));
            SetLivesCountText();
        }

        /// <summary>
        /// During unlimited lives the button stays hidden whatever isVisible says.
        /// </summary>
        public void SetRestoreLiveButtonVisible(bool isVisible)
        {
            if (save.UnlimitedLivesSecondsLeft() > 0)
            {
                restoreLifeButton.gameObject.SetActive(false);
                return;
            }
                
            restoreLifeButton.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// During unlimited lives the remaining unlimited time replaces the given text; otherwise a
        /// null or empty text leaves the current label as it was.
        /// </summary>
        public void SetLivesTimeText(string text)
        {
            if (save.UnlimitedLivesSecondsLeft() > 0)
            {
                lifeTextMesh.text = TimeFormat.Format((int)save.UnlimitedLivesSecondsLeft());
                return;
            }
                
            if (!string.IsNullOrEmpty(text))
            {
                lifeTextMesh.text = text;
            }
        }
        /// <summary>
        /// During unlimited lives the counter shows "8" rotated -90 degrees about Z; otherwise it
        /// shows the life count, and the rotation is reset to 0 so the label turns upright again
        /// once unlimited time ends.
        /// </summary>
        public void SetLivesCountText()
        {
            if (save.UnlimitedLivesSecondsLeft() > 0)
            {
                lifeCountTextMesh.text = "8";
                lifeCountTextMesh.transform.SetRotationZ(-90);
                return;
            }
            lifeCountTextMesh.text = save.lives.ToString();
            lifeCountTextMesh.transform.SetRotationZ(0);
        }

        /// <summary>
        /// The add-lives button appears only when no lives remain and no unlimited period is
        /// running.
        /// </summary>
        public void UpdateLivesButtonVisiblity()
        {
            if (save.UnlimitedLivesSecondsLeft() > 0)
            {               
                addLivesButton.gameObject.SetActive(false);
                return;
            }
            addLivesButton.gameObject.SetActive(save.lives <= 0);
        }

        /// <summary>
        /// Runs every frame; the lives countdown is recomputed from the clock each time, so no
        /// separate timer is kept.
        /// </summary>
        void Update()
        {
            Constants.UpdateFreeHintNotification();
            UpdateLivesText();
            UpdateDLSButton();
            Constants.UpdateLivesCountInM3StartView();
        }

        public void UpdateBoosters()
        {
            _boosters.UpdateItems();
        }

        public void UpdateLivesCountView()
        {
        }
    }
}
