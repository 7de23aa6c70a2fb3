/*
 * Shows the pop-up that appears when a match-3 level runs out of moves, or out of time on a timed
 * level, and sells a continuation for hints. Open takes the board's Attempt counter and uses it to
 * pick a price and a Bonus. It also fills in the title, the targets and the resource counter, and
 * wires the two buttons. Buying closes the pop-up, gives back five moves or resets the timer,
 * raises Attempt and grants the chosen Bonus's items. Backing out goes through ExitEvent when it
 * has subscribers and through Exit otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Analytics;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Fx;
using State;
using UnityEngine;
using Assets.Scripts.View.Handler;
using Assets.Scripts;
using Gamelogic.Extensions;
using View.M3.Items;

namespace Assets.Scripts.View {
    public class M3OutOfMovesView {
        /// <summary>
        /// These fields act only as keys: they are named inside lambdas handed to binding.SetText,
        /// SetVisible and SetOnClick, and their values are never read in this code.
        /// </summary>
        public static object IsVisible, Click, Back, Targets, Price, Title, IsOutOfTime;
    }

    [BindingValue("M3OutOfMovesView")]
    public class M3OutOfMovesViewHandler : MyViewHandler<M3OutOfMovesViewHandler>{

        public GameObject Badge;
        /// <summary>
        /// Position markers: Open puts Badge back at BadgePosInit, and the higher bonuses slide it
        /// to BadgePosLeft and place cloned badges at BadgePosRight and BadgePosInit.
        /// </summary>
        public Transform BadgePosInit;
        public Transform BadgePosLeft;
        public Transform BadgePosRight;
        
        /// <summary>
        /// BoosterBadge1 is cloned by BonusLevel2, BoosterBadge2 by BonusLevel3, and
        /// BoosterBadgePlus by both.
        /// </summary>
        public GameObject BoosterBadge1;
        public GameObject BoosterBadge2;
        public GameObject BoosterBadgePlus;

        /// <summary>
        /// Parent of the cloned badges; Open destroys its children first, so badges from an earlier
        /// opening don't pile up.
        /// </summary>
        public Transform Pivot;

        public TargetItemsController TargetItems;

        /// <summary>
        /// When subscribed, this event replaces Exit as the back-button action and switches the
        /// analytics label to WithWarning.
        /// </summary>
        public event Action ExitEvent;
        public event Action ContinueEvent;

        /// <summary>
        /// Indexed by the clamped Attempt: index 0 adds nothing, 1 adds a Bomb5 booster, and 2 adds
        /// Bomb6 plus a pickaxe.
        /// </summary>
        readonly Bonus[] _bonuses = {
            new BonusLevel1(),
            new BonusLevel2(),
            new BonusLevel3(), 
        };

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3OutOfMovesView.IsVisible; }
        }

        public override bool OnBackButton()
        {
            if (ExitEvent != null) {
                ExitEvent();
            } else {
                Exit();
            }

            return true;
        }

        public void Exit() {
            // The trailing 0 marks a declined offer; the purchase path logs the same event with 1.
            GATracker.Instance.LogEvent("Balance", "OutOfMoves_Conversion", ExitEvent != null ? "WithWarning" : "WithoutWarning", 0);            
            // The try-again view opens and the music stops only after the close animation ends, by
            // chaining on the Sequence that Close returns.
            Close().OnComplete(() => {        
				Views.Get<M3TryAgainViewHandler>().Open();
				AbstractLazySingleton<AudioManager>.Instance.SmoothStopAllMusic();
            });
        }
        
        public override int ZOrder
        {
            get { return 2; }
        }

        public override void Open() {
            base.Open();
                        
            Constants.ShakeScale(1, gameObject.transform);
            AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(AbstractMonoView<SharedSounds>.Instance.StopAudioClip, 0.8f);
            // Resetting the badge before PrepareBadge may tween it keeps a second opening from
            // starting with the badge already at the left.
            Badge.transform.localPosition = BadgePosInit.localPosition;
            Pivot.DestroyChildren();
            
            // A positive maxTime marks a timed level; it decides the title key, the out-of-time
            // indicator and the branch taken on purchase.
            var isOutOfTime = Singleton<M3Core>.Instance.maxTime > 0;            
            binding.SetVisible(()=>M3OutOfMovesView.IsOutOfTime, isOutOfTime);            
            binding.SetText(() => M3OutOfMovesView.Title, StateHolder.GetTranslation(isOutOfTime ? "out_of_time" : "out_of_moves"));
            
            // Attempt is clamped into the price table; with three prices, for example, Attempt 5
            // gives index 2 and a negative value gives 0. The same index also picks the bonus.
            var attempt = Mathf.Clamp(AbstractMonoView<M3BoardViewHandler>.Instance.Attempt, 0, Constants.AddMovesPrices.Length - 1);
            var bonus = _bonuses[attempt];
            bonus.PrepareBadge(this);
            // Price and bonus are captured here, so the click charges and grants what was shown,
            // even though Attempt changes after a purchase.
            var price = Constants.AddMovesPrices[attempt];
            binding.SetText(()=>M3OutOfMovesView.Price, price.ToString());            
            
            SetOnClick(() => M3OutOfMovesView.Back, () => {
                OnBackButton();
            });
            
            SetOnClick(() => M3OutOfMovesView.Click, () => {
                save.TrySpendHints(price, () => {
                    Close();
                    if (isOutOfTime) {
                        // Sets currentTime to 30 below maxTime (maxTime 120 gives 90), then sets
                        // CanShowOutOfMovesView back to true and refreshes the time view.
                        Singleton<M3Core>.Instance.currentTime = Singleton<M3Core>.Instance.maxTime - 30;
                        Singleton<M3Core>.Instance.CanShowOutOfMovesView = true;
                        Singleton<M3Core>.Instance.UIController.UpdateTimeView();
                        Singleton<M3Core>.Instance.StopTime();                                                                        
                    } else {
                        // Subtracts five from currentStep; only this branch records the spent
                        // hints against the level number.
                        Singleton<M3Core>.Instance.currentStep -= 5;
                        Singleton<M3Core>.Instance.UpdateStepsView();
                        save.IncSpentHints(Singleton<M3Core>.Instance.GetLevelNumber(), price);
                    }

                    // Value 1 marks a converted offer, the counterpart of the 0 that Exit logs.
                    GATracker.Instance.LogEvent("Balance", "OutOfMoves_Conversion", ExitEvent != null ? "WithWarning" : "WithoutWarning", 1);
					GATracker.Instance.LogEvent("In-Game Store", "Purchase", "AddMoves_" + 5, price);

                    // Raising Attempt makes the next opening use the next price and bonus, up to
                    // the last entry.
                    AbstractMonoView<M3BoardViewHandler>.Instance.Attempt++;
                    // Grants the bonus chosen when the pop-up opened, not one picked by the new
                    // Attempt.
                    bonus.AddItems();
                    if (ContinueEvent != null) {
                        ContinueEvent();
                    }                                                            
                });
            });

            SetUpTargets();
            // The counter is reset and then reopened with the hints icon; its getter reads
            // save.hints on each call.
            Views.Get<BoardResourcesViewHandler>().Reset(450);	
			Views.Get<BoardResourcesViewHandler>().Open(450, "IconMagnifyingGlass2", () => {
                return save.hints;
            });
        }

        private void SetUpTargets() {
            // Clearing first stops a reopened pop-up from adding a second row of targets; one item
            // is added for each of M3Core's targets.
            TargetItems.Clear();
            foreach (var o in Singleton<M3Core>.Instance.targets) {
                var item = TargetItems.AddOne();
                item.Init(o, TargetItemController.TargetItemType.OutOfMoves);
            }

        }
        
        Sequence Close()
        {
            // Unbinding first stops further clicks from firing during the close animation.
            UnbindAll();
	
			Views.Get<BoardResourcesViewHandler>().Close();
			
			// Fades the pop-up and shrinks it to 0.8 over 0.45, and base.Close runs only when that
			// ends. The returned Sequence lets Exit chain its follow-up.
			return Constants.ShowCloseAnimation(new List<AnimationBundle>() {                    
				new FadeInAnimationBundle() { Transform = transform },       
				new ScaleAnimationBundle() { Transform = transform, Scale = 0.8f }                        
			}, () => {
				base.Close();
			}, 0.45f);
        }
    }


    /// <summary>
    /// Extra reward for each attempt: PrepareBadge decorates the pop-up when it opens, and AddItems
    /// grants the reward after a purchase.
    /// </summary>
    abstract class Bonus {

        public abstract void AddItems();
        public abstract void PrepareBadge(M3OutOfMovesViewHandler handler);

    }

    class BonusLevel1 : Bonus {        

        public override void AddItems() {
            
        }

        public override void PrepareBadge(M3OutOfMovesViewHandler handler) {
                       
        }
    }

    class BonusLevel2 : Bonus {

        public override void AddItems() {
            Singleton<M3Core>.Instance.AddBooster("Bomb5");
        }

        public override void PrepareBadge(M3OutOfMovesViewHandler handler) {
            // Slides the main badge to the left marker over one second and clones the booster
            // badge and plus sign under Pivot, where Open's next DestroyChildren removes them.
            handler.Badge.transform.DOLocalMove(handler.BadgePosLeft.localPosition, 1, false);
            UnityEngine.Object.Instantiate(handler.BoosterBadge1, handler.BadgePosRight.position, Quaternion.identity,  handler.Pivot).transform.ResetScale();
            UnityEngine.Object.Instantiate(handler.BoosterBadgePlus, handler.BadgePosInit.position, Quaternion.identity, handler.Pivot).transform.ResetScale();
        }
    }

    class BonusLevel3 : Bonus {

        public override void AddItems() {
            Singleton<M3Core>.Instance.AddBooster("Bomb6");

            // Besides the Bomb6 booster, this adds a pickaxe to the save, saves, and refreshes the
            // board's pickaxe counter.
            StateHolder.Instance.Save.pickaxes++;
            StateHolder.Instance.SaveGame();
            Views.Get<M3BoardViewHandler>().UpdatePickaxeCount();
        }

        public override void PrepareBadge(M3OutOfMovesViewHandler handler) {
            handler.Badge.transform.DOLocalMove(handler.BadgePosLeft.localPosition, 1, false);
            UnityEngine.Object.Instantiate(handler.BoosterBadge2, handler.BadgePosRight.position, Quaternion.identity, handler.Pivot).transform.ResetScale();
            UnityEngine.Object.Instantiate(handler.BoosterBadgePlus, handler.BadgePosInit.position, Quaternion.identity, handler.Pivot).transform.ResetScale();
        }
    }

}
