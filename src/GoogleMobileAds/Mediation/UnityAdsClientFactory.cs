/*
 * Returns the Android Unity Ads mediation client singleton through the common Unity Ads client
 * interface.
 */
using GoogleMobileAds.Common.Mediation.UnityAds;

namespace GoogleMobileAds.Mediation
{

    public class UnityAdsClientFactory
    {

        public static IUnityAdsClient UnityAdsInstance()
        {
            return GoogleMobileAds.Android.Mediation.UnityAds.UnityAdsClient.Instance;
        }
    }
}
