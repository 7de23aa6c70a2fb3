// Stand-in for Google Mobile Ads' AdRequest and its Builder (GoogleMobileAds.Api). The ad service is not
// rebuilt here: no request is ever sent, so its settings are accepted and go nowhere.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public Builder AddExtra(string key, string value)
            {
                return this;
            }

            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
