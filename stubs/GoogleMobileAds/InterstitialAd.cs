// Stand-in for Google Mobile Ads' InterstitialAd (GoogleMobileAds.Api). The ad service is not rebuilt
// here: every load fails at once with "no ad network", so the ad is never loaded and Show does nothing.
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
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

        public void Destroy()
        {
        }
    }
}
