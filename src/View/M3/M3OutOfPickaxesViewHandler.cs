/*
 * Runs the pop-up that sells 3 pickaxes for 14 hints. Open shows the fixed price, wires the back
 * and buy buttons and opens the shared hints counter. Buying refreshes that counter, closes the
 * pop-up, adds the pickaxes, saves, updates the board's pickaxe count and logs the purchase. Close
 * unbinds the buttons, hides the counter and animates before the base close runs.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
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
using Assets.TK2DEasyBinding.Bindings;
using Analytics;

namespace View.M3 {
    public class M3OutOfPickaxesView {
        public static object IsVisible, Click, Back, Price;
    }

    [BindingValue("M3OutOfPickaxesView")]
    public class M3OutOfPickaxesViewHandler : MyViewHandler<M3OutOfPickaxesViewHandler>{
                  
        protected override Expression<Func<object>> propertyExpression {
            get {
                return () => M3OutOfPickaxesView.IsVisible;
            }
        }

        public override bool OnBackButton() {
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

			Constants.ShakeScale(1, gameObject.transform);
            // The 14 shown here is the same literal charged in TrySpendHints and logged below, so
            // all three must change together.
            binding.SetText(()=>M3OutOfPickaxesView.Price, 14.ToString());            
            
            SetOnClick(() => M3OutOfPickaxesView.Back, () => {
                OnBackButton();
            });
            
            SetOnClick(() => M3OutOfPickaxesView.Click, () => {
                save.TrySpendHints(14, () => {
					// The counter text is updated before Close hides the counter.
					Views.Get<BoardResourcesViewHandler>().UpdateAmountText(() => {
                        return save.hints;
                    });
                    Close();
                    // Adds 3 to the saved pickaxes, saves at once, then refreshes the board's
                    // pickaxe counter.
                    save.pickaxes += 3;
                    AbstractLazySingleton<StateHolder>.Instance.SaveGame();
                    Views.Get<M3BoardViewHandler>().UpdatePickaxeCount();
					GATracker.Instance.LogEvent("In-Game Store", "Purchase", "Pickaxe_" + 3, 14);
                }); 
            });
			           
            Views.Get<BoardResourcesViewHandler>().Reset(450);	
			Views.Get<BoardResourcesViewHandler>().Open(450, "IconMagnifyingGlass2", () => {
                return save.hints;
            });
        }

        Sequence Close()
        {
            UnbindAll();
	
			Views.Get<BoardResourcesViewHandler>().Close();
			
			// Fades the pop-up and shrinks it to 0.8, with base.Close deferred until the 0.45
			// animation ends.
			return Constants.ShowCloseAnimation(new List<AnimationBundle>() {                    
				new FadeInAnimationBundle() { Transform = transform },       
				new ScaleAnimationBundle() { Transform = transform, Scale = 0.8f }                        
			}, () => {
				base.Close();
			}, 0.45f);
        }
    }
}
