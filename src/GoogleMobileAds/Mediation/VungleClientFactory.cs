/*
 * Returns the Android Vungle mediation client singleton through the common Vungle client
 * interface.
 */
using GoogleMobileAds.Common.Mediation.Vungle;

namespace GoogleMobileAds.Mediation
{
    public class VungleClientFactory
    {

        public static IVungleClient VungleInstance()
        {
            return GoogleMobileAds.Android.Mediation.Vungle.VungleClient.Instance;
        }
    }
}
