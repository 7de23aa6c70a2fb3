/*
 * Loads and shows Google Mobile Ads banners and interstitials, held in static fields and shared by
 * the singleton. Whether an ad may show depends on the player's save. ShowBanner and
 * ShowInterstitial are the entry points: when no ad is ready, each starts a request and returns,
 * so the ad can only appear on a later call. Banner and interstitial requests are tagged as
 * child-directed and carry a families extra. A player with any recorded purchase gets neither a
 * banner nor an interstitial.
 */
using Assets.MeldeFen.Common.Utils;
using MeldeFen.TK2DEasyBinding.MonoView;
using GoogleMobileAds.Api;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Ads
{
    public class AdMob : SimpleSingleton<AdMob>
    {
        static BannerView bannerView;

        static InterstitialAd interstitial;

        static AdMob instance;

        public AdMob()
        {
            State.StateHolder.Instance.UpdateAdsVolume();
        }

        public void RequestBanner()
        {
            string bannerId = "YOUR_BANNER_AD_UNIT_ID";


            bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);

            // The load handlers only print, so a failed load is retried only when a Show method is
            // next called.
            bannerView.OnAdLoaded += HandleOnAdLoaded;
            bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;

            AdRequest request = new AdRequest.Builder()
                .AddExtra("is_designed_for_families", "true")
                .TagForChildDirectedTreatment(true)
                .Build();              

            bannerView.LoadAd(request);
        }

        void HandleOnAdLoaded(object sender, EventArgs e)
        {
            MonoBehaviour.print("HandleOnAdLoaded: " + e);
        }

        private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            MonoBehaviour.print("HandleOnAdFailedToLoad: " + args.Message);
        }

        public void HideBanner()
        {
            if (bannerView == null) return;
            bannerView.Hide();
        }

        public void ShowBanner()
        {
            var purchases = State.StateHolder.Instance.Save.purchases;
            if (purchases > 0)
                return;

            var completed = State.StateHolder.Instance.Save.completed;
            // A banner waits until at least seven entries are completed; with six, the call
            // returns without showing anything.
            if (completed.Count < 7)
                return;

            
            // The first allowed call only creates and loads the banner; Show is reached only on
            // later calls, once bannerView exists.
            if (bannerView == null)
            {
                RequestBanner();
                return;
            }
            bannerView.Show();
        }

        public void RequestInterstitial()
        {
            string interstitialId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

            // An ad still loading, or one that failed to load, is released before it is replaced.
            if (interstitial != null)
                interstitial.Destroy();
            interstitial = new InterstitialAd(interstitialId);
            interstitial.OnAdLoaded += HandleOnAdLoaded;
            interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;

            AdRequest request = new AdRequest.Builder()
                .AddExtra("is_designed_for_families", "true")
                .TagForChildDirectedTreatment(true)
                .Build();

            interstitial.LoadAd(request);
        }

        public void ShowInterstitial()
        {
            var purchases = State.StateHolder.Instance.Save.purchases;
            if (purchases > 0)
                return;

            // An interstitial that is missing or not yet loaded starts a fresh request, and this
            // call shows nothing.
            if (interstitial == null || !interstitial.IsLoaded())
            {
                RequestInterstitial();
                return;
            }

            interstitial.Show();
            // Clearing the field makes the next call request a new ad instead of reusing the one
            // just shown.
            interstitial = null;
        }

        public void DisableAds()
        {
            // The banner is only hidden and kept, so a later ShowBanner whose checks pass shows it
            // again.
            if (bannerView!=null)
                bannerView.Hide();
        }

        public void RequestRewardBasedVideo()
        {
            string rewardBasedVideoId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";

            // This request is built without the extras and child-directed tag used by the banner
            // and interstitial requests, and no handlers are attached to the shared rewarded-video
            // instance.
            var request = new AdRequest.Builder().Build();
            RewardBasedVideoAd.Instance.LoadAd(request, rewardBasedVideoId);
        }
    }
}
