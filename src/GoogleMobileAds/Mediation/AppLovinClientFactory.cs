/*
 * Returns the Android AppLovin mediation client singleton through the common AppLovin client
 * interface.
 */
using GoogleMobileAds.Common.Mediation.AppLovin;

namespace GoogleMobileAds.Mediation
{
    public class AppLovinClientFactory
    {
        public static IAppLovinClient AppLovinInstance()
        {
            return GoogleMobileAds.Android.Mediation.AppLovin.AppLovinClient.Instance;
        }
    }
}
