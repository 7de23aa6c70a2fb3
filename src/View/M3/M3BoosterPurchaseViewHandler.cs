/*
 * Shows a purchase dialog for one booster, paid in hints. Open(key) looks up the booster's price
 * and amount, displays its prefab with the price and shows the hint counter. Buying spends hints
 * through the save, and only when that succeeds does it close the dialog, add the amount to the
 * stored booster count, save, refresh the start view's boosters and log the purchase. The dialog
 * replaces the start view while open and restores it on close.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Analytics;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using State;
using UnityEngine;
using Assets.Scripts.View.Handler;

namespace View.M3
{
	public class M3BoosterPurchaseView
	{
        public static object IsVisible;
		public static object Click;
		public static object Back;
		public static object Price;
		public static object Amount;
	}

	public class M3BoosterPurchaseViewHandler : MyViewHandler<M3BoosterPurchaseViewHandler>
	{
		public Transform Pivot;

		protected override Expression<Func<object>> propertyExpression
		{
            get { return () => M3BoosterPurchaseView.IsVisible; }
		}

		public override bool OnBackButton()
		{
			Close();

			return true;
		}

	    public override int ZOrder
	    {
	        get { return 2; }
	    }

        public void Open(string key)
        {
            Open();

            Constants.ShakeScale(1f, gameObject.transform);

            Views.Get<M3StartViewHandler>().Close();
            
            BoosterValue values = Constants.BoosterValues[key];

            Transform booster = Instantiate(AbstractMechanicNode<CellMechanicNode>.Instance.GetBoosterByKey(key));
			
			Pivot.DestroyChildren();

			booster.SetParent(Pivot);
			booster.ResetLocalPosition();
			booster.ResetScale();

			binding.SetText(
				() => M3BoosterPurchaseView.Price,
				values.Price.ToString()
			);

			SetOnClick(
				() => M3BoosterPurchaseView.Back,
				() => OnBackButton()
			);

			SetOnClick(
				() => M3BoosterPurchaseView.Click,
				() =>
				{
					save.TrySpendHints(values.Price,
						() =>
						{
							Views.Get<BoardResourcesViewHandler>().UpdateAmountText(() => save.hints);

							Close();
							// A booster never bought before starts at zero, so the first purchase
							// stores just the purchased amount.
							if (!save.Boosters.ContainsKey(key))
							    save.Boosters[key] = 0;
                            
                            save.Boosters[key] += values.Amount;

						    AbstractLazySingleton<StateHolder>.Instance.SaveGame();

						    Views.Get<M3StartViewHandler>().UpdateBoosters();

                            GATracker.Instance.LogEvent(
                                "In-Game Store",   
                                "Purchase",
                                key + "_" + values.Amount,
                                values.Price
                            );
						});
				}
			);

			// The counter is reset and reopened showing hints rather than coins.
			Views.Get<BoardResourcesViewHandler>().Reset(450);
			Views.Get<BoardResourcesViewHandler>().Open(
				450, 
				"IconMagnifyingGlass2",
				() => save.hints);
        }

		/// <summary>
		/// Unbinds all handlers, hides the hint counter at once and restores the start view, then
		/// fades and shrinks to 0.8 over 0.45 s before the base close hides the view.
		/// </summary>
		private Sequence Close()
		{
			UnbindAll();

			Views.Get<BoardResourcesViewHandler>().Close(0);
			Views.Get<M3StartViewHandler>().Open();

			var fade = new FadeInAnimationBundle {Transform = transform};
			var scale = new ScaleAnimationBundle {Transform = transform, Scale = 0.8f};
			return Constants.ShowCloseAnimation(new List<AnimationBundle> {fade, scale}, () => base.Close(), 0.45f);
		}

	}
}
