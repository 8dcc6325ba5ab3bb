using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : World
{
    [Fact]
    public void StartUpInitialisesTheServicesAndAnswersTheFetchThreeSecondsLater()
    {
        StartGame();
        Assert.True(Logged("GG0StatisticsManager.init()"));
        Assert.True(Logged("upload19Statistics(True, 200)"));
        Assert.True(Logged("GG0BuySDKManager.init("));
        Assert.True(Logged("GG0SubsManager.init("));
        Assert.True(Logged("OnQueryAllSubsPurchasesFinish 1"));
        Assert.True(Logged("UpdateVIP"));
        Assert.True(Logged("AdsManager bannerView.OnAdLoaded"));
        Assert.True(Logged("AdsManager interstitial.OnAdLoaded"));
        Assert.True(Logged("RewardBasedVideoAd.Instance.OnAdLoaded"));
        Assert.True(Logged("[GameAnalytics] initialised"));
        Assert.True(Logged("poly_enter"));
        Assert.True(Logged("IAPManager OnInitialized"));
        Assert.False(Logged("OnFetchFinish"));
        Run("wait 2.1");
        Assert.True(Logged("ABTestManager OnFetchFinish:1"));
        NoException();
    }
}
