// Stand-in for Google Mobile Ads' event arguments and ad placement values (GoogleMobileAds.Api). The ad
// service is not rebuilt here; these only carry what the game's handlers read.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }

        // The one failure every load gets off-device.
        internal static AdFailedToLoadEventArgs NoAdNetwork()
        {
            return new AdFailedToLoadEventArgs { Message = "No ad network here: ads are not filled in this build." };
        }
    }

    // Never raised: no ad is ever watched here.
    public class Reward : EventArgs
    {
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }
}
