/*
 * Controls the ads through AdsControllerInGame. The first instance to start becomes the shared
 * instance, survives scene loads and initialises the ads manager with the app, banner,
 * rewarded-video and interstitial ids. The settings no-ads flag or VIP status hides the banner and
 * blocks interstitials. Rewarded videos run the caller's finish action.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using CommonCode;

public class AdCtrl : AdsControllerInGame
{
    bool bEditor = false;
    private int lockLevel = 0;
    public static AdCtrl instance { get; set; }
    public bool bNoAds;
    public bool bVip;
    static bool m_isInited = false;
    private void Awake()
    {
    }
    
    private void Start()
    {
        // The static flag lets only the first started instance initialise. Later instances return
        // before setting instance or calling DontDestroyOnLoad.
        if (m_isInited)
        {
            return;
        }

        instance = this;
        m_isInited = true;
        Debug.Log("ad start");
        DontDestroyOnLoad(gameObject);
        AdsManager.instance.init(AdsHelper.ADMOB_APP_ID);
        AdsManager.instance.initBanner(AdsHelper.ADMOB_BANNER_ID);
        AdsManager.instance.addRewardedVideoId(AdsHelper.ADMOB_REWARDVIDEO_ID);
        AdsManager.instance.addInterstitialId(AdsHelper.ADMOB_INTERSTITIAL_ID);
    }

    /// <summary>
    /// Checks this component's own bNoAds and bVip fields, unlike IsDynamicAdValid, which asks
    /// SettingCtrl and VIPMgr, and whether an interstitial has loaded.
    /// </summary>
    public override bool IsStaticAdValid()
    {
        if (bNoAds || bVip)
        {
            return false;
        }
        return true;
    }

    public bool IsNoAds()
    {
        return bVip || bNoAds;
    }

    public override void ShowStaticAd()
    {
    }

    public override bool IsDynamicAdValid()
    {
        if (SettingCtrl.IsNoAds() || VIPMgr.IsHasVIP() || !AdsManager.instance.isInterstitialValid(AdsHelper.ADMOB_INTERSTITIAL_ID))
        {
            return false;
        }
        return true;
    }

    public override void ShowDynamicAd()
    {
        if (bEditor)
        {
            return;
        }
        AdsManager.instance.interstitialAds(AdsHelper.ADMOB_INTERSTITIAL_ID, OnFinish);
    }

    public void ShowBannerAd(bool bShow = true)
    {
        if (SettingCtrl.IsNoAds() || VIPMgr.IsHasVIP())
        {
            AdsManager.instance.setBannerVisible(false);
            return;
        }
        AdsManager.instance.setBannerVisible(bShow);
    }

    public void OnFinish()
    {
    }

    public void ShowLockAd(int iLevel, Action finish)
    {
        lockLevel = iLevel;
        if (bEditor)
        {
            finish();
            return;
        }
        // With no video ready, the user sees a message and finish is never called. With bEditor
        // set, finish runs at once with no ad.
        if (!AdsManager.instance.isRewardedVideoValid())
        {
            FloatMsgCtrl.ShowMsg("Sorry.no videos.\nPlease try later.");
            return;
        }
        AdsManager.instance.rewardedVideo(AdsHelper.ADMOB_REWARDVIDEO_ID, finish, OnFailed);
    }

    public void OnFailed()
    {

    }
}
