// Stand-in for Google Mobile Ads' MobileAds (GoogleMobileAds.Api). The ad service is not rebuilt here:
// initialising does nothing, and the mute flag is only recorded.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        static MobileAds()
        {
            Engine.Resetting += () => ApplicationMuted = false;
        }

        // Stand-in only: the last value passed to SetApplicationMuted, for tests.
        public static bool ApplicationMuted { get; private set; }

        public static void Initialize(string appId)
        {
        }

        public static void SetApplicationMuted(bool muted)
        {
            ApplicationMuted = muted;
        }
    }
}
