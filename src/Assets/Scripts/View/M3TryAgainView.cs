/*
 * Holds the binding keys for the try-again screen and the handler that drives it after a failed
 * match-3 level. Every opening goes through Open, which hides the board's top panel, shows only
 * the simple variant and wires the buttons. OpenWithBalloon and OpenWithBombs call Open first and
 * then switch to their own variant. Retrying clears the match-3 core, reopens the start view once
 * the close animation completes, and may show an interstitial ad.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.Scripts.Ads;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.Scripts.View
{

    /// <summary>
    /// The static fields are used only as names inside lambdas such as () =&gt;
    /// M3TryAgainView.Click to pick the bound element.
    /// </summary>
    public class M3TryAgainView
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
        public static object IsBallonFlewAway;
        public static object IsBombsBlew;
        public static object IsSimple;
        public static object Boosters;
    }

    [BindingValue("M3TryAgainView")]
    public class M3TryAgainViewHandler : MyViewHandler<M3TryAgainViewHandler>
    {
        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3TryAgainView.IsVisible; }
        }

        /// <summary>
        /// Unlike the start view, M3Core.Clear is handed to LoadScene as a callback rather than
        /// called before it.
        /// </summary>
        public override bool OnBackButton()
        {
            UnbindAll();
            Fader.Instance.LoadScene(Constants.TreeScene, Singleton<M3Core>.Instance.Clear);
            return true;
        }

        public override int ZOrder
        {
            get { return 2; }
        }


        /// <summary>
        /// Open resets the variant flags to simple, so the balloon flag has to be set after it, as
        /// done here.
        /// </summary>
        public void OpenWithBalloon()
        {
            Open();
            binding.SetVisible(()=>M3TryAgainView.IsBombsBlew, false);
            binding.SetVisible(()=>M3TryAgainView.IsSimple, false);
            binding.SetVisible(()=>M3TryAgainView.IsBallonFlewAway, true);
        }

        public void OpenWithBombs()
        {
            Open();
            binding.SetVisible(()=>M3TryAgainView.IsBallonFlewAway, false);
            binding.SetVisible(()=>M3TryAgainView.IsSimple, false);
            binding.SetVisible(()=>M3TryAgainView.IsBombsBlew, true);
        }

        public override void Open()
        {
            base.Open();
            Constants.ShakeScale(1, gameObject.transform);


            Views.Get<M3BoardViewHandler>().HideTopPanel();
            binding.SetVisible(() => M3TryAgainView.IsBallonFlewAway, false);
            binding.SetVisible(() => M3TryAgainView.IsBombsBlew, false);
            binding.SetVisible(() => M3TryAgainView.IsSimple, true);
            SetOnClick(() => M3TryAgainView.Back, () => OnBackButton());
            // Close is started and its completion chained to the start view's Open before the ad
            // check runs.
            SetOnClick(() => M3TryAgainView.Click,() =>
            {
                Singleton<M3Core>.Instance.Clear();
                Close().OnComplete(Views.Get<M3StartViewHandler>().Open);
                // An interstitial is shown when save.playedM3Games is a multiple of
                // Constants.InterstitialIntervalM3; e.g. with an interval of 3, game counts 3, 6
                // and 9 show one, and a count of 0 does too.
                if (save.playedM3Games%Constants.InterstitialIntervalM3==0)
                {
                    AdMob.Instance.ShowInterstitial();
                }
            });
            
        }

        /// <summary>
        /// Fades the whole panel and shrinks it to 0.8 over 0.45 seconds; base.Close waits for the
        /// end of the sequence, which is returned so the retry can chain the start view on it.
        /// </summary>
        public Sequence Close()
        {
            UnbindAll();
            var sequence = Constants.ShowCloseAnimation(new List<AnimationBundle>
            {
                new FadeInAnimationBundle {Transform = transform},
                new ScaleAnimationBundle {Transform = transform, Scale = 0.8f},
            }, () =>
            {
                base.Close();
            }, 0.45f);

            return sequence;
        }
    }
}
