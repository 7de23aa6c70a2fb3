// Stand-in for Google Mobile Ads' BannerView (GoogleMobileAds.Api). The ad service is not rebuilt here:
// every load fails at once with "no ad network", and Show/Hide change nothing on screen.
using System;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            EventHandler<AdFailedToLoadEventArgs> handler = OnAdFailedToLoad;
            if (handler != null) handler(this, AdFailedToLoadEventArgs.NoAdNetwork());
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }
    }
}
