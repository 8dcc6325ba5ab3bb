// Stand-in for the mobile ads SDK (GoogleMobileAds) with its AppLovin, Unity Ads and Vungle
// mediation clients: every ad loads, its loaded event coming on a later frame; a shown
// interstitial opens and closes; a rewarded video opens, starts and rewards before it closes; the
// banner's show and hide do nothing.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
    public class Reward : EventArgs { }
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("[Ads] initialised " + appId);
    }

    /// <summary>What every kind of ad shares: loading and the events around it.</summary>
    public abstract class Ad
    {
#pragma warning disable CS0067 // every ad loads and nobody leaves the application here
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning restore CS0067
        protected bool loaded;
        protected string adUnitId;

        /// <summary>
        /// Loading never fails and makes no request: loaded is set on the next frame and
        /// OnAdFailedToLoad is never raised, unlike the SDK, which fetches an ad and can report a
        /// failure.
        /// </summary>
        protected void Load(string id)
        {
            adUnitId = id;
            Engine.Post(() =>
            {
                loaded = true;
                Debug.Log("[Ads] loaded " + GetType().Name + " " + id);
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() => loaded;

        protected void Open(Action whileOpen)
        {
            loaded = false;
            Debug.Log("[Ads] showing " + GetType().Name + " " + adUnitId);
            // Opening, any reward and closing all happen inside one posted action on a single
            // frame, whereas a real ad stays open until the user dismisses it.
            Engine.Post(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                whileOpen();
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class BannerView : Ad
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Load(adUnitId);
        public void Show() { }
        public void Hide() { }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Load(adUnitId);
        public void Show() { if (loaded) Open(() => { }); }
        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) => Load(adUnitId);

        public void Show()
        {
            if (!loaded) return;
            Open(() =>
            {
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                OnAdRewarded?.Invoke(this, new Reward());
            });
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    public static class AppLovin
    {
        public static void Initialize() => GoogleMobileAds.Mediation.AppLovinClientFactory.AppLovinInstance().Initialize();
    }
}

namespace GoogleMobileAds.Common.Mediation.AppLovin
{
    public interface IAppLovinClient { void Initialize(); }
}

namespace GoogleMobileAds.Common.Mediation.UnityAds
{
    public interface IUnityAdsClient { }
}

namespace GoogleMobileAds.Common.Mediation.Vungle
{
    public interface IVungleClient { }
}

namespace GoogleMobileAds.Android.Mediation.AppLovin
{
    public class AppLovinClient : GoogleMobileAds.Common.Mediation.AppLovin.IAppLovinClient
    {
        public static AppLovinClient Instance { get; } = new AppLovinClient();
        public void Initialize() => Debug.Log("[Ads] AppLovin initialised");
    }
}

namespace GoogleMobileAds.Android.Mediation.UnityAds
{
    public class UnityAdsClient : GoogleMobileAds.Common.Mediation.UnityAds.IUnityAdsClient
    {
        public static UnityAdsClient Instance { get; } = new UnityAdsClient();
    }
}

namespace GoogleMobileAds.Android.Mediation.Vungle
{
    public class VungleClient : GoogleMobileAds.Common.Mediation.Vungle.IVungleClient
    {
        public static VungleClient Instance { get; } = new VungleClient();
    }
}
