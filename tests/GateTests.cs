/*
 * Checks the gates in front of levels and paid features: ad-badged and VIP tiles, the subscription
 * page, the no-ads purchase and its restore, and the settings, rating and floating-message panels.
 * Each test drives the game through Run with text commands such as tap, wait, point and drag. It
 * reads results from components found by name and from Engine.Log, which collects every Debug.Log
 * line. Payments succeed only through the two classes below: PayingSubscriptions is registered
 * with AndroidJavaClass before StartGame, and PayingStore replaces IAPManager's Controller after
 * it. Without them the payments in these tests fail.
 */
using System.Linq;
using CommonCode;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>A subscription service that takes the payment: the monthly plan is valid once bought.</summary>
class PayingSubscriptions : JavaSubscriptions
{
    /// <summary>
    /// Set by the first buy click and never cleared, so every later query in the same test sees the
    /// purchase.
    /// </summary>
    bool paid;
    /// <summary>
    /// Only skus ending in "monthly" count, so after a purchase a yearly sku still reads false, as
    /// the last test checks with SUBS_YEARLY against SUBS_MONTHLY.
    /// </summary>
    public override bool didSubValid(string sku) => paid && sku.EndsWith("monthly");
    public override void onBuyClick(string callbackGameObjectName, string callbackMethodName, int subscribeItemIndex)
    {
        paid = true;
        // Answers with "OK" at once, through UnitySendMessage, to whatever object and method the
        // caller named, such as the SubsManager and OnSubsFinish pair the subscription test logs.
        Engine.UnitySendMessage(callbackGameObjectName, callbackMethodName, "OK");
    }
}

/// <summary>A store that takes the payment and reports it at once.</summary>
class PayingStore : IStoreController
{
    /// <summary>
    /// Passes a NonConsumable product with the requested id straight to IAPManager's
    /// ProcessPurchase, so the tap never reaches the declining store in UnityPurchasing.
    /// </summary>
    public void InitiatePurchase(string productId) =>
        IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(productId, ProductType.NonConsumable))));
}

public class GateTests : World
{
    static GridButton TileOf(int level) => Get<GridButton>("Tile#" + level);
    /// <summary>
    /// Reads the latest banner visibility call in Engine.Log. Last throws when no such line exists,
    /// so this may be read only after the game has logged one.
    /// </summary>
    static bool BannerShown => Engine.Log.Last(l => l.StartsWith("AdsManager setBannerVisible")).EndsWith("True");

    [Fact]
    public void AnAdGatedTilePlaysTheVideoThenOpensAndLosesItsBadgeForGood()
    {
        StartGame();
        // The first ad-gated tap gets a rewarded video, and its reward is logged by the end of the
        // tap.
        Run("tap Tile#5");
        Assert.True(Logged("RewardBasedVideoAd.Instance.OnAdRewarded"));
        // A second ad-gated tile tapped before level 5 opens is refused with the no-videos
        // message. It does not displace level 5, which is open after the two-second wait.
        Run("tap Tile#10");
        Assert.Equal("Sorry.no videos.\nPlease try later.", Get<Text>("MsgText").text);
        Run("wait 2");
        Assert.Equal(5, GameController.activeImage);
        Assert.Equal(1, Get<CanvasGroup>("GAME").alpha);
        Assert.Equal(1, Count("poly_game_open"));
        // The reward removes tile 5's ad badge, and after Restart it is still gone, while the
        // refused tile 10 keeps its badge.
        Assert.False(TileOf(5).adBtn.activeSelf);
        Restart();
        Assert.False(TileOf(5).adBtn.activeSelf);
        Assert.True(TileOf(10).adBtn.activeSelf);
    }

    [Fact]
    public void TheSubscriptionPageOpensRefusesThePurchaseHereAndClosesAfterItsAnimation()
    {
        StartGame();
        // Tile 4 opens the subscription page instead of its level, plays the vip clip and hides
        // the banner while the page is up.
        Run("tap Tile#4");
        Assert.True(Active("VipPage"));
        Assert.True(Logged("poly_subscribe_show"));
        Assert.Equal("vip", SoundCtrl.instance.otherAudio.clip.name);
        Assert.False(BannerShown);
        Assert.True(Logged("SubsManager PrepareSubscribeFinish"));
        // The first confirmation uses the preselected plan. Picking Monthly before the second
        // confirmation changes the plan figure the click event logs.
        Run("tap VipOK");
        Assert.True(Logged("poly_subscribe_click, , 2, )"));
        Assert.True(Logged("onBuyClick(SubsManager, OnSubsFinish, 0)"));
        Run("tap Monthly", "tap VipOK");
        Assert.True(Logged("poly_subscribe_click, , 1, )"));
        // With no paying service registered, the purchase comes back as FAIL and the buy event is
        // never logged.
        Assert.True(Logged("OnSubsFinish FAIL"));
        Assert.False(Logged("poly_subscribe_buy"));
        Run("tap VipInfo");
        Assert.True(Logged("OpenURL https://privacy-policy.example/privacy-policy/"));
        // Tapping the page's background starts VipViewOut. The page stays active until the
        // half-second wait ends, and only then is the banner shown again.
        Run("tap VipPage");
        Assert.Equal("VipViewOut", Get<Animator>("VipView").state);
        Assert.True(Active("VipPage"));
        Run("wait 0.5");
        Assert.False(Active("VipPage"));
        Assert.True(BannerShown);
    }

    [Fact]
    public void APaidSubscriptionDropsEveryBadgeAndIsPolledFiveTimes()
    {
        // The paying service is registered under the subscription manager's Java class name before
        // StartGame, so it is in place before the game's first query.
        AndroidJavaClass.Register("com.evsaza.companysdk.subs.GG0SubsManager", new PayingSubscriptions());
        StartGame();
        Run("tap Tile#4", "tap Monthly", "tap VipOK");
        Assert.True(Logged("poly_subscribe_buy, , 1, )"));
        Assert.True(VIPMgr.IsVip());
        Assert.Equal(2, Count("SubsManager QueryAllSubsPurchases"));
        // Every tile from 1 to 20 loses both its VIP badge and its ad badge once the subscription
        // is valid.
        for (int level = 1; level <= 20; level++)
        {
            Assert.False(TileOf(level).vipBtn.activeSelf);
            Assert.False(TileOf(level).adBtn.activeSelf);
        }
        Assert.Equal("vipOn", Get<Image>("VIP").sprite.name);
        Run("wait 0.5");
        Assert.False(Active("VipPage"));
        Assert.False(BannerShown);
        Run("tap Tile#5", "wait 2");
        Assert.Equal(5, GameController.activeImage);
        // Over 420 seconds of play the status check finishes five times in all, counting any check
        // finished before the wait.
        Run("wait 420");
        Assert.Equal(5, Count("VIPMgr Finish Check Subs Status"));
    }

    [Fact]
    public void SettingsHoldTheDragMuteAndRememberAndOpenTheStoreAndVipPages()
    {
        PlayerPrefs.SetInt("FinishAmount", 1);
        StartGame();
        Run("tap Tile#1", "wait 3");
        Quaternion before = RotationCenter.instance.transform.rotation;
        // While Settings is open, a 300-pixel drag leaves the puzzle's rotation unchanged; after
        // CloseSettings the same drag turns it.
        Run("tap Settings", "drag 300 0");
        Assert.Equal(before, RotationCenter.instance.transform.rotation);
        Run("tap CloseSettings", "drag 300 0");
        Assert.NotEqual(before, RotationCenter.instance.transform.rotation);
        // Muting sets both audio volumes to 0. The muted icons and volumes come back after
        // Restart, so the choice is stored.
        Run("tap Sound", "tap Music");
        Assert.Equal("soundOff", Get<Image>("Sound").sprite.name);
        Assert.Equal(0, SoundCtrl.instance.otherAudio.volume);
        Assert.Equal(0, SoundCtrl.instance.bgmAudio.volume);
        Restart();
        Assert.Equal("bgmOff", Get<Image>("Music").sprite.name);
        Assert.Equal(0, SoundCtrl.instance.otherAudio.volume);
        Run("tap Sound", "tap Music");
        Assert.Equal("soundOn", Get<Image>("Sound").sprite.name);
        Assert.Equal(1, SoundCtrl.instance.bgmAudio.volume);
        Run("tap Rate");
        Assert.True(Logged("OpenURL " + RatingPanel.URL));
        Run("tap VIP");
        Assert.True(Active("VipPage"));
        // UnityPurchasing's store declines the no-ads purchase: IAPManager logs the failure with
        // the product id, no-ads stays off and the button stays usable.
        Run("tap NoAds");
        Assert.True(Logged("IAPManager OnPurchaseFailed com.poly.sphere.polymatic.noads"));
        Assert.False(SettingCtrl.IsNoAds());
        Assert.True(Get<Button>("NoAds").interactable);
    }

    [Fact]
    public void APaidNoAdsPurchaseHidesTheBannerForGood()
    {
        StartGame();
        // The controller is replaced after StartGame, so the tap below is paid through
        // PayingStore.
        IAPManager.Instance.Controller = new PayingStore();
        Run("tap NoAds");
        Assert.True(SettingCtrl.IsNoAds());
        Assert.False(Get<Button>("NoAds").interactable);
        Assert.False(BannerShown);
        // Playing a level and going back shows the banner and an interstitial elsewhere, but after
        // this purchase it shows neither.
        Run("tap Tile#1", "wait 2", "tap Back", "wait 2");
        Assert.False(BannerShown);
        Assert.False(Logged("[Ads] showing InterstitialAd"));
    }

    [Fact]
    public void WithVipTheSettingsVipButtonSaysSubscribed()
    {
        AndroidJavaClass.Register("com.evsaza.companysdk.subs.GG0SubsManager", new PayingSubscriptions());
        StartGame();
        // Subscribes directly through SubsManager, without the page. With the paying service
        // registered, the monthly plan becomes valid.
        SubsManager.instance.Subs(1, null);
        Run("tap VIP");
        // A subscriber who taps VIP gets the floating message instead of the subscription page.
        Assert.Equal("You have successfully\nsubscribed", Get<Text>("MsgText").text);
        Assert.False(Active("VipPage"));
    }

    [Fact]
    public void TheRatingPanelLightsStarsAndStoresTheGrade()
    {
        StartGame();
        GameObject panel = GameController.instance.ratingPanel.gameObject;
        panel.SetActive(true);
        // RateOK stays disabled until a star has been pointed at.
        Assert.False(Get<Button>("RateOK").interactable);
        Run("point Star3");
        // The lit stars are counted as the active StarOn objects under the panel, so pointing at
        // the third star lights stars one to three.
        Assert.Equal(3, Host.Active(new[] { panel }).Count(o => o.name == "StarOn"));
        Assert.True(Get<Button>("RateOK").interactable);
        Run("tap RateOK");
        // A grade of 3 is stored without opening any address, while a grade of 5 below opens
        // RatingPanel.URL.
        Assert.Equal(3, PlayerPrefs.GetInt("comentgrade"));
        Assert.False(panel.activeSelf);
        Assert.False(Logged("OpenURL"));
        panel.SetActive(true);
        // Reopening the panel starts with every star off again.
        Assert.Equal(0, Host.Active(new[] { panel }).Count(o => o.name == "StarOn"));
        Run("point Star5", "tap RateOK");
        Assert.Equal(5, PlayerPrefs.GetInt("comentgrade"));
        Assert.True(Logged("OpenURL " + RatingPanel.URL));
        panel.SetActive(true);
        Run("tap RateClose");
        // RateClose stores a grade of 0. The default of -1 shows that the key was written and is
        // not merely absent.
        Assert.Equal(0, PlayerPrefs.GetInt("comentgrade", -1));
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void AFloatMessageShowsResizesItsFrameOnTheSecondFrameAndHidesOnTap()
    {
        StartGame();
        FloatMsgCtrl.ShowMsg("Hello");
        Assert.True(Active("MsgBg"));
        Assert.Equal("Hello", Get<Text>("MsgText").text);
        Assert.Equal("FloatMsg", Get<Animator>("FloatMsg").state);
        // The frame's size is read after each of two frames: it takes one size on the first frame
        // and its final size only on the second.
        Engine.Frame();
        Assert.Equal(new Vector2(700, 315), Get<Image>("MsgFrame").rectTransform.sizeDelta);
        Engine.Frame();
        Assert.Equal(new Vector2(940, 365), Get<Image>("MsgFrame").rectTransform.sizeDelta);
        Run("tap MsgBg");
        Assert.False(Active("MsgBg"));
    }

    [Fact]
    public void ARestoredNoAdsPurchaseEndsAsAPurchaseAndRestoreCallsBack()
    {
        StartGame();
        // A no-ads purchase is fed straight to ProcessPurchase, as a restore would deliver it,
        // without going through any store.
        IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(IAPID.NO_ADS, ProductType.NonConsumable))));
        Assert.True(SettingCtrl.IsNoAds());
        Assert.False(Get<Button>("NoAds").interactable);
        Assert.False(BannerShown);
        bool restored = false;
        IAPManager.Instance.restore(() => restored = true);
        // restored is still false right after the call and true after one frame, so the callback
        // runs on a later frame and not inside restore.
        Assert.False(restored);
        Engine.Frame();
        Assert.True(restored);
    }

    [Fact]
    public void ALockWinsOverFinishedAndAFinishedVipTileOpensWithoutThePage()
    {
        PlayerPrefs.SetInt("FinishAmount", 1);
        PlayerPrefs.SetInt("Image4", 1);
        PlayerPrefs.SetInt("Image21", 1);
        StartGame();
        // Tile 4, marked finished, loses its VIP badge. Tile 21, also marked finished, still shows
        // its lock and hides its picture.
        Assert.False(TileOf(4).vipBtn.activeSelf);
        Assert.True(TileOf(21).lockObj.activeSelf);
        Assert.False(TileOf(21).image.gameObject.activeSelf);
        // The finished VIP tile opens its level without the subscription page.
        Run("tap Tile#4", "wait 2");
        Assert.Equal(4, GameController.activeImage);
        Assert.False(Active("VipPage"));
    }

    [Fact]
    public void IAPManagerStartsNoPurchaseBeforeTheStoreIsInitialised()
    {
        int paid = 0, failed = 0;
        // There is no StartGame here: init is called directly and a purchase is asked for at once.
        IAPManager.Instance.init(id => { });
        IAPManager.Instance.iap(IAPID.NO_ADS, () => paid++, () => failed++);
        // The refusal is logged immediately. Two frames later, after the store's posted
        // OnInitialized could have run, neither callback has fired and no purchase has reached the
        // store.
        Assert.True(Logged("IAPManager Initialized failed!"));
        Engine.Frames(2);
        Assert.Equal((0, 0), (paid, failed));
        Assert.False(Logged("[Store] purchase"));
    }

    [Fact]
    public void SubsManagerCallbacksFireOnceAndSkuStatusIsCachedUntilAQuerySucceeds()
    {
        AndroidJavaClass.Register("com.evsaza.companysdk.subs.GG0SubsManager", new PayingSubscriptions());
        SubsManager subs = SubsManager.instance;
        int ok = 0, fail = 0;
        // Two "0" answers count one failure. With the service's "1" on the next frame and another
        // "1" fed by hand, success also counts only one, so each callback fires once however many
        // answers repeat it.
        subs.QueryAllSubsPurchases(() => ok++, () => fail++);
        subs.OnQueryAllSubsPurchasesFinish("0");
        subs.OnQueryAllSubsPurchasesFinish("0");
        Assert.Equal((0, 1), (ok, fail));
        // Until a query succeeds, DidSubValid answers from the PlayerPrefs key
        // SubsManager.KeyLocalSubsSkuStatus- plus the sku: yearly reads 1 as set here, while
        // monthly has no key and reads false.
        PlayerPrefs.SetInt("SubsManager.KeyLocalSubsSkuStatus-" + IAPID.SUBS_YEARLY, 1);
        Assert.True(subs.DidSubValid(IAPID.SUBS_YEARLY));
        Assert.False(subs.DidSubValid(IAPID.SUBS_MONTHLY));
        // The service's own answer, "1", arrives on the next frame.
        Engine.Frame();
        subs.OnQueryAllSubsPurchasesFinish("1");
        Assert.Equal((1, 1), (ok, fail));
        Assert.True(subs.DidQueryAllSubsPurchases);
        subs.Subs(1, null);
        Engine.Frames(2);
        // After the purchase, the service's answer replaces the cached one: yearly becomes 0 and
        // monthly 1, and both are written back to PlayerPrefs.
        Assert.False(subs.DidSubValid(IAPID.SUBS_YEARLY));
        Assert.True(subs.DidSubValid(IAPID.SUBS_MONTHLY));
        Assert.Equal(0, PlayerPrefs.GetInt("SubsManager.KeyLocalSubsSkuStatus-" + IAPID.SUBS_YEARLY));
        Assert.Equal(1, PlayerPrefs.GetInt("SubsManager.KeyLocalSubsSkuStatus-" + IAPID.SUBS_MONTHLY));
    }
}
