/*
 * Runs the match-3 board screen. A static key class names the bindings, and the handler wires
 * buttons, sprites and texts to those keys each time the view opens. Starting a game follows a
 * fixed order: spend a life unless unlimited lives remain, record the attempt and save, build or
 * refresh the core, load the puzzle, raise the loaded event, then choose music. The core's
 * collaborators are created only while m3Core is null; Close clears it so the next game rebuilds
 * them. The panel methods slide panels 375 units and change UI visibility once the animation ends.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Analytics;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;
using Assets.Scripts.Json;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.Handler;
using Assets.Scripts.View.Pickaxe;
using MeldeFen.TK2DEasyBinding.MonoView;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Localization;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Standalone;
using Gamelogic.Extensions;
using State;
using UnityEngine;
using View.M3;

namespace Assets.Scripts.View
{
    /// <summary>
    /// The handler refers to these fields only inside lambda expressions passed to binding calls,
    /// such as () =&gt; M3BoardView.Pause. The shown code never assigns or reads their values.
    /// </summary>
    public class M3BoardView
    {
        public static object IsVisible;
        public static object Click;
        public static object ClickText;
        public static object Click1;
        public static object Click1Text;
        public static object Back;

        public static object Text;
        public static object HasPriceText;
        public static object HasTextAndPrice;
        public static object ClickColor;
        public static object Has2Buttons;

        public static object OpenStartView;
        public static object OpenVictoryView;
        public static object OpenOutOfMovesView;
        public static object OpenTryAgainView;

        public static object IsUIVisible;
        public static object Steps;
        public static object Rainbow;
        public static object Targets;
        public static object Pickaxe;
        public static object PickaxeCount;
        public static object PickaxeSprite;
        public static object Pause;
        public static object HasTimeLimit;
    }

    [BindingValue("M3BoardView")]
    public class M3BoardViewHandler : MyViewHandler<M3BoardViewHandler>
    {
        public AudioClip BgMusic;
        public AudioClip[] M3MusicList;
        public AudioClip M3Victory;
        public AudioClip MetalAudioClip;
        public PickaxeController Pickaxe;

        public GameObject M3;
        public GameObject M3Root;
        public M3Core m3Core;
        public tk2dUIItem boardUIItem;
        public global::MeldeFen.Match3.Code.M3SoundController soundController;

        // for animations
        public Transform Crystal;
        public Transform MovesTarget;
        public tk2dSprite MetaStar;
        public global::MeldeFen.Match3.Code.PiggyBankController PiggyBank;
        public Transform TopPanel;
        public Transform BottomPanelLeft;
        public Transform BottomPanelRight;

        /// <summary>
        /// Counts through twice the track count, so PlayM3Music halves it and each track plays for
        /// two games in a row.
        /// </summary>
        private int _currentM3MusicIndex;

        /// <summary>
        /// StartGame resets this to zero, and nothing else shown here changes it.
        /// </summary>
        [NonSerialized] public int Attempt;

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3BoardView.IsVisible; }
        }

        // Use this for initialization
        private void Start()
        {
            // M3 must be resolved before Open and StartGame, because Init reads M3.transform. If
            // no object named M3_HOLDER exists, GameObject.Find returns null and this line throws.
            M3 = GameObject.Find("M3_HOLDER").transform.Find("M3").gameObject;
            AudioManager.Instance.StopAllMusic();
            AudioManager.Instance.PlayInBackground(0, BgMusic);

            Open();
        }

        public override bool OnBackButton()
        {
            Views.Get<PauseViewHandler>().Open(SimpleSingleton<global::View.PauseViewBahaviour.M3PauseViewBehaviour>.Instance);
            return true;
        }

        public override void Open()
        {
            base.Open();

            // The in-game UI starts hidden on every open; ShowTopPanel opens it again from its
            // animation's completion callback.
            binding.Close(() => M3BoardView.IsUIVisible);

            binding.SetOnClick(() => M3BoardView.Pause, () => OnBackButton());
            binding.SetOnClick(() => M3BoardView.OpenStartView, OpenStartView);
            binding.SetOnClick(() => M3BoardView.OpenOutOfMovesView, OpenOutOfMovesView);
            binding.SetOnClick(() => M3BoardView.OpenTryAgainView, OpenTryAgainView);

            binding.SetSprite(() => M3BoardView.PickaxeSprite, "LeftRightButtonBG");
            binding.SetOnClick(() => M3BoardView.Pickaxe,
                () =>
                {
                    
                    // With at least one pickaxe, the core's UI controller opens its pop view; with
                    // none, the out-of-pickaxes view opens instead.
                    if (save.pickaxes > 0)
                    {
                        m3Core.UIController.OpenPopView();
                    }
                    else
                    {
                        Views.Get<M3OutOfPickaxesViewHandler>().Open();
                    }
                });
            // Open can run more than once, so the targets container is emptied and moved back to
            // its local origin, which clears what the previous puzzle left there.
            binding.Clear(() => M3BoardView.Targets);
            binding.Transform(() => M3BoardView.Targets).ResetLocalPosition();
            UpdatePickaxeCount();

            // The start view opens last, after every binding on this view is set.
            Views.Get<M3StartViewHandler>().Open();
            
        }

        /// <summary>
        /// Reads save.pickaxes at call time, so the label stays the same until this is called
        /// again.
        /// </summary>
        public void UpdatePickaxeCount()
        {
            binding.SetText(() => M3BoardView.PickaxeCount, save.pickaxes.ToString());
        }

        public void OpenTryAgainView()
        {
            Views.Get<M3TryAgainViewHandler>().Open();
        }


        /// <summary>
        /// Raised from StartGame after LoadPuzzle returns, so subscribers see the loaded puzzle.
        /// </summary>
        public event Action PuzzleLoadedEvent;

        public void StartGame(NewPuzzleJson jsonPuzzle, string[] boosters)
        {
            print("StartGame");
            // Dismisses any open victory view by running its back handler before the new game
            // starts.
            AbstractMonoView<VictoryViewHandler>.Instance.OnBackButton();
            

            // A life is spent only when UnlimitedLivesSecondsLeft is negative. From 5 lives, the
            // spend time is stamped and lives drop to 4. From 3, lives drop to 2 with no stamp.
            // From 0, the clamp keeps lives at 0.
            if (save.UnlimitedLivesSecondsLeft() < 0)
            {
                if (save.lives >= 5)
                {
                    save.lastSpentLifeDate = DateTime.UtcNow;
                }
                save.lives = Mathf.Clamp(save.lives - 1, 0, 5);
            }
            save.playedM3Games++;

            SimpleSingleton<AdMob>.Instance.RequestInterstitial();

            
            // The level comes from the M3Core singleton, not from the m3Core field. Level 42 is
            // logged as screen "M3_00042".
            var levelNumber = Singleton<M3Core>.Instance.GetLevelNumber();
            InputController.save.IncAttemptAndGet(levelNumber);
            GATracker.Instance.LogScreen("M3_" + levelNumber.ToString("D5"));

            // The save happens before the board is built, so the spent life and the attempt count
            // are stored even if loading fails.
            StateHolder.Instance.SaveGame();

            StateHolder.Instance.UpdateLocalNotification();
            Init(boosters);

            // Both flags are set before LoadPuzzle, so the load runs with checks and matching
            // turned on.
            m3Core.allowChecks = true;
            m3Core.allowMatch3 = true;

            m3Core.LoadPuzzle(m3Core.puzzleName, jsonPuzzle);
            OnPuzzleLoadedEvent();
            
            Attempt = 0;

            PlayM3Music();

            // The time-limit element is shown only when the loaded puzzle has a positive maxTime.
            binding.SetVisible(() => M3BoardView.HasTimeLimit, m3Core.maxTime > 0);
            
        }

        /// <summary>
        /// With three tracks, the counter cycles 0 to 5 and plays tracks 0,0,1,1,2,2. M3MusicList
        /// must not be empty, because the modulo would divide by zero.
        /// </summary>
        private void PlayM3Music()
        {
            var index = _currentM3MusicIndex / 2;
            _currentM3MusicIndex = (_currentM3MusicIndex + 1) % (M3MusicList.Length * 2);
            AudioManager.Instance.PlayInBackground(0, M3MusicList[index]);
        }

        public void OpenOutOfMovesView()
        {
            Views.Get<M3OutOfMovesViewHandler>().Open();
        }

        public void OpenStartView()
        {
            Views.Get<M3StartViewHandler>().Open();
        }

        /// <summary>
        /// Setting m3Core to null makes the next Init look up the children again and rerun InitM3.
        /// Both board objects are deactivated before the base close.
        /// </summary>
        public override void Close()
        {
            m3Core = null;
            M3.SetActive(false);
            M3Root.SetActive(false);
            base.Close();
        }

        /// <summary>
        /// On the first call after Start or Close, this finds the board's child components,
        /// activates M3 and fully initializes the core. Later calls only hand the new boosters to
        /// the existing core.
        /// </summary>
        public void Init(string[] boosters)
        {
            if (m3Core == null)
            {
                var root = M3.transform;
                boardUIItem = root.Find("M3_BoardUIItem").GetComponent<tk2dUIItem>();
                soundController = root.Find("M3_SOUND").GetComponent<global::MeldeFen.Match3.Code.M3SoundController>();
                m3Core = root.Find("M3_CORE").GetComponent<M3Core>();
                M3.SetActive(true);
                InitM3(boosters);
            }
            else
                m3Core.SetBoosters(boosters);
        }

        public void InitM3(string[] boosters)
        {
            // DOTween is set up before any board animation; the capacity call reserves room for
            // 500 tweeners and 312 sequences.
            DG.Tweening.DOTween.Init(true, true, DG.Tweening.LogBehaviour.Default);
            DG.Tweening.DOTween.SetTweensCapacity(500, 312);
            m3Core.showLocks = false;
            m3Core.InitMouseHandlers(boardUIItem);
            // Mouse handlers and Init run with the boosters before the core's logger, pool,
            // control and other services are assigned below.
            m3Core.Init(boosters);

            m3Core.Logger = new NullLogger();
            m3Core.Pool = new Prime31Pool();
            m3Core.Control = new ClassicM3Control(m3Core);

            // M3Root is activated before its transform is handed to the core.
            M3Root.SetActive(true);

            m3Core.Transform = M3Root.transform;
            m3Core.LocalizationProvider = new EvderoLocalizationProvider();
            m3Core.UIController = new EvderoM3UIController();
            m3Core.UITargets = new global::View.M3.InGameTargetWrappedItems();
            m3Core.SoundController = soundController;
            m3Core.EditorUtils = new M3EditorUtils(m3Core);
            m3Core.Gravity = new Assets.MeldeFen.Match3.M3Gravity(m3Core);
            m3Core.Scanner = new M3Scanner(m3Core);
            m3Core.PiggyBankController = PiggyBank;
        }

        /// <summary>
        /// Each panel is first snapped to local y 0, then animated through bundles at plus or minus
        /// 375 flagged IsBackward. The UI visibility flag opens only when the animation completes.
        /// </summary>
        public void ShowTopPanel()
        {
            TopPanel.SetLocalY(0);
            BottomPanelLeft.SetLocalY(0);
            BottomPanelRight.SetLocalY(0);
            var bundles = new List<AnimationBundle>()
            {
                new YOffsetAnimationBundle()
                {
                    Transform = TopPanel, 
                    Y = 375, 
                    IsBackward = true
                },
                new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelLeft, 
                    Y = -375,
                    IsBackward = true
                },
                new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelRight, 
                    Y = -375,
                    IsBackward = true
                }
            };
            
            ShowOpenAnimation(bundles, () => binding.Open(() => M3BoardView.IsUIVisible));
        }

        public void HidePiggyBank()
        {
            // If the piggy bank is already inactive, nothing is animated; otherwise it slides down
            // and is deactivated at the end.
            if (!PiggyBank.gameObject.activeSelf)
                return;
            var bundles = new List<AnimationBundle>()
            {
                new YOffsetAnimationBundle()
                {
                    Transform = PiggyBank.transform,
                    Y = -375
                }
            };
            Constants.ShowCloseAnimation(bundles, () => PiggyBank.gameObject.SetActive(false));
        }

        public void HideTopPanel()
        {
            var bundles = new List<AnimationBundle>()
            {
                new YOffsetAnimationBundle()
                {
                    Transform = TopPanel, 
                    Y = 375
                },
                new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelRight,
                    Y = -375
                }
            };
            // The left bottom panel joins the animation only while it is active, since
            // HideTopPanelLeft may already have slid it away and deactivated it.
            if (BottomPanelLeft.gameObject.activeSelf)
            {
                bundles.Add(new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelLeft,
                    Y = -375
                });
            }
            
            Constants.ShowCloseAnimation(bundles, () => binding.Close(() => M3BoardView.IsUIVisible));
        }

        public void HideTopPanelLeft()
        {
            var bundles = new List<AnimationBundle>()
            {
                new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelLeft, 
                    Y = -375
                }
            };
            // Deactivating the left panel after its slide is what makes HideTopPanel skip it
            // later.
            Constants.ShowCloseAnimation(bundles, () => BottomPanelLeft.gameObject.SetActive(false));
        }

        protected virtual void OnPuzzleLoadedEvent()
        {
            // Copying the delegate into a local before the null check keeps the invocation from
            // seeing a field cleared between the check and the call.
            var handler = PuzzleLoadedEvent;
            if (handler != null) handler();
        }
    }

    /// <summary>
    /// Resolves core text keys through the platform-dependent lookup in Constants; InitM3 installs
    /// an instance on the core.
    /// </summary>
    public class EvderoLocalizationProvider : ILocalizationProvider
    {
        public string Get(string key)
        {
            return Constants.GetPlatformDependentLocalization(key);
        }
    }
}
