/*
 * Runs the pop-up that sells a full set of lives for 250 coins. Open animates the window and
 * background, wires the back and buy buttons, and shows the shared coin counter. Buying closes the
 * pop-up, refreshes the coin text, sets lives to 5 and saves, then refreshes notifications and the
 * restore button and logs the purchase. Close unbinds the buttons, hides the counter and plays the
 * close animation before the base close.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Analytics;
using Assets.Scripts.Domain;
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

namespace View.M3 {
    [BindingValue("M3OutOfLivesView")]
    public class M3OutOfLivesViewHandler : MyViewHandler<M3OutOfLivesViewHandler>{
                  

        protected override Expression<Func<object>> propertyExpression {
            get {
                return () => M3OutOfLivesView.IsVisible;
            }
        }

        public override bool OnBackButton() {
            // Back only closes the pop-up; the returned Sequence is ignored, and true reports the
            // press as handled.
            Close();
            return true;
        }

        public override int ZOrder {
            get {
                return 2;
            }
        }

        public override void Open() {
            base.Open();

			Constants.ShakeScale(1, transform.Find("Window"));
			Constants.DOFadeTransform(transform.Find("Bg"), 0.5f, 0.3f, 0);

            SetOnClick(() => M3OutOfLivesView.Back, () => {
                OnBackButton();
            });

            SetOnClick(() => M3OutOfLivesView.Click, () => {
                // Every step below is the continuation handed to TrySpendCoins along with the 250
                // price.
                save.TrySpendCoins(250, () => {
                    Close();

                    Views.Get<BoardResourcesViewHandler>().UpdateAmountText(() => {
                        return save.coins;
                    });
                    
                    Constants.UpdateResourcesView();
                    // Lives are set to 5 outright rather than added to, and saved before
                    // notifications and the restore button are refreshed.
                    save.lives = 5;
                    StateHolder.Instance.SaveGame();
                    StateHolder.Instance.UpdateLocalNotification();
                    Constants.UpdateRestoreLiveButton();
					GATracker.Instance.LogEvent("In-Game Store", "Purchase", "RestoreLives", 250);
                });
            });
			           
            Views.Get<BoardResourcesViewHandler>().Reset(450);	
			Views.Get<BoardResourcesViewHandler>().Open(450, "IconGold", () => {
                return save.coins;
            });
        }

        Sequence Close()
        {
            UnbindAll();
	
			Views.Get<BoardResourcesViewHandler>().Close();
			
			var window = transform.Find("Window");
            var bg = transform.Find("Bg");
			
			// Window and Bg fade together and Window shrinks to 0.8; only the background sets
			// KeepSpriteValues. base.Close waits for the 0.45 animation to finish.
			return Constants.ShowCloseAnimation(new List<AnimationBundle>() {    
				new FadeInAnimationBundle() { Transform = window },       
				new FadeInAnimationBundle() { Transform = bg, KeepSpriteValues = true },
				new ScaleAnimationBundle() { Transform = window, Scale = 0.8f }                        
			}, () => {
				base.Close();
			}, 0.45f);
        }
    }
}
