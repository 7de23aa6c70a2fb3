// Stand-in for Google Mobile Ads' RewardBasedVideoAd (GoogleMobileAds.Api). The ad service is not rebuilt
// here: every load fails at once with "no ad network", no video is ever loaded, shown or rewarded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd s_Instance;

        static RewardBasedVideoAd()
        {
            // A fresh world gets a fresh ad object, without the handlers of the old one's subscribers.
            Engine.Resetting += () => s_Instance = null;
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = new RewardBasedVideoAd();
                return s_Instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            EventHandler<AdFailedToLoadEventArgs> handler = OnAdFailedToLoad;
            if (handler != null) handler(this, AdFailedToLoadEventArgs.NoAdNetwork());
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show()
        {
        }
    }
}
