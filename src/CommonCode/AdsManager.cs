/*
 * Wraps Google Mobile Ads banner, interstitial and rewarded video ads behind one persistent
 * singleton. Each request, load result, show and click is reported through
 * Statistics.Upload105Statistics with a format code: "1" for banner, "2" for interstitial, "4" for
 * rewarded. init starts the ad SDKs. initBanner, addInterstitialId and addRewardedVideoId create
 * and load their ads, and any failed load is retried after 60 seconds. Ad event handlers only set
 * flags; Update later runs the caller's finish or fail delegate once, inside Unity's frame loop.
 */
using static CompanySDK;
using static CompanySDKInterfaces;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.AppLovin;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CommonCode
{
    /**
    广告管理，单例调用
    */
    public class AdsManager : MonoBehaviour
    {
        public const string TAG = "AdsManager ";
        private const int IDForProtocol105 = 438;
        /// <summary>
        /// Seconds to wait before retrying a failed load, for all three ad formats.
        /// </summary>
        private const float delayTime = 60f;
        //单例
        public static AdsManager instance;

        //静态构造的入口
        static AdsManager()
        {
            GameObject go = new GameObject("AdsManager");
            instance = go.AddComponent<AdsManager>();
            DontDestroyOnLoad(go);
        }

        public void init(string appid)
        {
            MobileAds.Initialize(appid);
            AppLovin.Initialize();
        }

        //banner广告
        private bool isBannerLoaded = false;
        /// <summary>
        /// Set by OnAdRewarded and reset by rewardedVideo. It decides whether closing the video
        /// counts as finish or fail.
        /// </summary>
        private bool needRewardWhenVideoClose = false;
        /// <summary>
        /// One InterstitialAd per ad unit id. An entry is replaced by a new object after each close
        /// or retry, and the old object is destroyed.
        /// </summary>
        private Dictionary<string, InterstitialAd> interstitials = new Dictionary<string, InterstitialAd>();
        BannerView bannerView;
        string bannerID;

        public void initBanner(string adid)
        {
            Debug.Log("AdsManager initBanner " + adid);
            // Create a 320x50 banner at the bottom of the screen.
            bannerView = new BannerView(adid, AdSize.Banner, AdPosition.Bottom);
            bannerID = adid;
            // getBannerAdRequest also uploads an "ad_requst" record, so every load, including
            // retries, is counted.
            bannerView.LoadAd(getBannerAdRequest(adid));
            bannerView.OnAdLoaded += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager bannerView.OnAdLoaded");
                isBannerLoaded = true;
                // A freshly loaded banner is hidden at once; only setBannerVisible makes it
                // appear.
                bannerView.Hide();

                Statistics.Upload105Statistics(IDForProtocol105, "ad_requst_re", adid, "1", string.Empty, "512", "1");
            };

            // Raised when an ad fails to load into the banner view.
            bannerView.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
            {
                Debug.Log("AdsManager bannerView.OnAdFailedToLoad");
                // Retries on the same BannerView after delayTime. Each failure schedules another
                // retry, so loading repeats every 60 seconds until one succeeds.
                StartCoroutine(this.loadBannerAdDelay(delayTime, adid));

                Statistics.Upload105Statistics(IDForProtocol105, "ad_requst_re", adid, "1", string.Empty, "512", "-1");
            };

            // Raised when an ad opened full screen content.
            bannerView.OnAdOpening += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager bannerView.OnAdOpening");
            };

            // Raised when the ad closed full screen content.
            bannerView.OnAdClosed += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager bannerView.OnAdClosed");
            };

            bannerView.OnAdLeavingApplication += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager bannerView.OnAdLeavingApplication");
                Statistics.Upload105Statistics(IDForProtocol105, "a000", adid, "1", string.Empty, "512", string.Empty);
            };
        }

        private IEnumerator loadBannerAdDelay(float time, string adid)
        {
            yield return new WaitForSeconds(time);
            bannerView.LoadAd(getBannerAdRequest(adid));
        }

        private AdRequest getBannerAdRequest(string adid)
        {
            Statistics.Upload105Statistics(IDForProtocol105, "ad_requst", adid, "1", string.Empty, "512", string.Empty);
                var adRequest = new AdRequest.Builder().Build();
            return adRequest;
        }

        //add interstitial ad
        public void addInterstitialId(string adid)
        {
            Debug.Log("AdsManager addInterstitialId " + adid);

            // Duplicate ids are ignored, so calling this twice for one id creates and loads only
            // one ad.
            if (!interstitials.ContainsKey(adid))
            {
                InterstitialAd ad = this.getNewInterstitialAd(adid);
                interstitials.Add(adid, ad);
                ad.LoadAd(getInterstitialAdRequest(adid));
            }
        }

        /// <summary>
        /// Builds the ad and attaches all its handlers but does not load it; callers store it in
        /// interstitials and call LoadAd themselves.
        /// </summary>
        private InterstitialAd getNewInterstitialAd(string adid)
        {
            var interstitial = new InterstitialAd(adid);
            interstitial.OnAdLoaded += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager interstitial.OnAdLoaded");
                Statistics.Upload105Statistics(IDForProtocol105, "ad_requst_re", adid, "2", string.Empty, "512", "1");
            };
            interstitial.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
            {
                Debug.Log("AdsManager interstitial.OnAdFailedToLoad");
                Statistics.Upload105Statistics(IDForProtocol105, "ad_requst_re", adid, "2", string.Empty, "512", "-1");
                StartCoroutine(loadInterstitialAdDelay(delayTime, adid));
            };
            interstitial.OnAdOpening += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager interstitial.OnAdOpening");
                Statistics.Upload105Statistics(IDForProtocol105, "f000", adid, "2", string.Empty, "512", string.Empty);
            };
            interstitial.OnAdClosed += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager interstitial.OnAdClosed");

                // After a close, the shown ad object is destroyed and a new one for the same id is
                // created and loaded for the next show.
                InterstitialAd newInterstitial = getNewInterstitialAd(adid);
                if (interstitials.ContainsKey(adid))
                {
                    interstitials[adid].Destroy();
                    interstitials.Remove(adid);
                }
                interstitials.Add(adid, newInterstitial);
                newInterstitial.LoadAd(getInterstitialAdRequest(adid));

                // Queues the finish delegate for Update instead of calling it here.
                onAdsFinish();
            };
            interstitial.OnAdLeavingApplication += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager interstitial.OnAdLeavingApplication");
                Statistics.Upload105Statistics(IDForProtocol105, "a000", adid, "2", string.Empty, "512", string.Empty);
            };
            return interstitial;
        }

        private IEnumerator loadInterstitialAdDelay(float time, string adid)
        {
            yield return new WaitForSeconds(time);
            // Replaces the failed object rather than reloading it. The new object carries its own
            // handlers, so further failures keep scheduling retries.
            InterstitialAd newInterstitial = getNewInterstitialAd(adid);
            if (interstitials.ContainsKey(adid))
            {
                interstitials[adid].Destroy();
                interstitials.Remove(adid);
            }
            interstitials.Add(adid, newInterstitial);
            newInterstitial.LoadAd(getInterstitialAdRequest(adid));
        }

        private AdRequest getInterstitialAdRequest(string adid)
        {
            Statistics.Upload105Statistics(IDForProtocol105, "ad_requst", adid, "2", string.Empty, "512", string.Empty);
            AdRequest adRequest = new AdRequest.Builder().Build();
            return adRequest;
        }

        //add rewarded video ad
        public void addRewardedVideoId(string adid)
        {
            Debug.Log("AdsManager addRewardedVideoId " + adid);
            // RewardBasedVideoAd.Instance is one shared object, so every rewarded id shares the
            // same loaded state and reward flag. Each call attaches its own handlers to that
            // object.
            RewardBasedVideoAd.Instance.LoadAd(getRewardedVideoAdRequest(adid), adid);

            RewardBasedVideoAd.Instance.OnAdLoaded += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager RewardBasedVideoAd.Instance.OnAdLoaded");
                Statistics.Upload105Statistics(IDForProtocol105, "ad_requst_re", adid, "4", string.Empty, "512", "1");
            };
            RewardBasedVideoAd.Instance.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
            {
                Debug.Log("AdsManager RewardBasedVideoAd.Instance.OnAdFailedToLoad " + args.Message);
                Statistics.Upload105Statistics(IDForProtocol105, "ad_requst_re", adid, "4", string.Empty, "512", "-1");
                StartCoroutine(loadRewardedVideoDelay(delayTime, adid));
            };
            RewardBasedVideoAd.Instance.OnAdOpening += (object sender, System.EventArgs args) =>
            {
                Statistics.Upload105Statistics(IDForProtocol105, "f000", adid, "4", string.Empty, "512", string.Empty);
                Debug.Log("AdsManager RewardBasedVideoAd.Instance.OnAdOpening");
            };
            RewardBasedVideoAd.Instance.OnAdStarted += (object sender, System.EventArgs args) =>
            {
                Debug.Log("RewardBasedVideoAd.Instance.OnAdStarted");
            };
            RewardBasedVideoAd.Instance.OnAdRewarded += (object sender, GoogleMobileAds.Api.Reward args) =>
            {
                Debug.Log("AdsManager RewardBasedVideoAd.Instance.OnAdRewarded");
                needRewardWhenVideoClose = true;
            };
            RewardBasedVideoAd.Instance.OnAdClosed += (object sender, System.EventArgs args) =>
            {
                Debug.Log("AdsManager RewardBasedVideoAd.Instance.OnAdClosed");
                // The next load starts before the outcome is reported, so another video is already
                // being fetched when the caller reacts.
                RewardBasedVideoAd.Instance.LoadAd(getRewardedVideoAdRequest(adid), adid);
                // 也可能点击后未显示广告
                if (needRewardWhenVideoClose)
                {
                    onAdsFinish();
                }
                else
                {
                    onAdsFail();
                }
            };
            RewardBasedVideoAd.Instance.OnAdLeavingApplication += (object sender, System.EventArgs args) =>
            {
                Statistics.Upload105Statistics(IDForProtocol105, "a000", adid, "4", string.Empty, "512", string.Empty);
                Debug.Log("AdsManager RewardBasedVideoAd.Instance.OnAdLeavingApplication");
            };
        }

        private IEnumerator loadRewardedVideoDelay(float time, string adid)
        {
            yield return new WaitForSeconds(time);
            RewardBasedVideoAd.Instance.LoadAd(getRewardedVideoAdRequest(adid), adid);
        }

        private AdRequest getRewardedVideoAdRequest(string adid)
        {
            Statistics.Upload105Statistics(IDForProtocol105, "ad_requst", adid, "4", string.Empty, "512", string.Empty);

            AdRequest adRequest = new AdRequest.Builder().Build();
            return adRequest;
        }

        //call ads

        /*
         * 是否准备好了interstitial广告
         */
        public bool isInterstitialValid(string adid)
        {
            if (interstitials.ContainsKey(adid))
            {
                return interstitials[adid].IsLoaded();
            }
            return false;
        }

        /*
         * 播放interstitial广告
         */
        public void interstitialAds(string adid, System.Action onAdsFinishDelegate)
        {
            if (interstitials.ContainsKey(adid) && isInterstitialValid(adid))
            {
                // The delegate is stored only when the ad is actually shown; if it isn't loaded,
                // nothing happens and no callback will run for this call.
                this.onAdsFinishDelegate = onAdsFinishDelegate;
                interstitials[adid].Show();
            }
        }

        /**
            是否准备好了rewarded video广告
        */
        public bool isRewardedVideoValid()
        {
            return RewardBasedVideoAd.Instance.IsLoaded();
        }

        /// <summary>
        /// Single slots shared by interstitials and rewarded video, so a newer show call overwrites
        /// a delegate that is still pending.
        /// </summary>
        public System.Action onAdsFinishDelegate;
        public System.Action onAdsFailDelegate;
        //播放rewarded广告 
        public void rewardedVideo(string adid, System.Action onAdsFinishDelegate, System.Action onAdsFailDelegate = null)
        {
            // The flag and delegates are reset even when no video is loaded. In that case nothing
            // is shown and the delegates stay stored until a later close.
            this.needRewardWhenVideoClose = false;
            this.onAdsFinishDelegate = onAdsFinishDelegate;
            this.onAdsFailDelegate = onAdsFailDelegate;
            if (RewardBasedVideoAd.Instance.IsLoaded())
            {
                RewardBasedVideoAd.Instance.Show();
            }
        }

        //设置banner是否可见
        public void setBannerVisible(bool visible)
        {
            Debug.Log("AdsManager setBannerVisible " + visible);
            // Does nothing until initBanner has created the view.
            if (bannerView == null)
            {
                return;
            }
            if (visible)
            {
                bannerView.Show();
                // Each show is recorded under the banner id saved by initBanner.
                Statistics.Upload105Statistics(IDForProtocol105, "f000", bannerID, "1", string.Empty, "512", string.Empty);
            }
            else
            {
                bannerView.Hide();
            }
        }


        /*
     * 是否准备好了显示banner广告
    */
        public bool isBannerValid()
        {
            if (isBannerLoaded)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pending-callback flags, set by ad events and consumed in Update.
        /// </summary>
        private bool needRunOnAdsFinish = false;
        private bool needRunOnAdsFail = false;

        //播放广告完成将会调用onAdsFinish这个方法
        public void onAdsFinish()
        {
            needRunOnAdsFinish = true;
        }

        public void onAdsFail()
        {
            needRunOnAdsFail = true;
        }

        /// <summary>
        /// Each flag is cleared before its delegate runs, and the delegate is dropped after one
        /// call, so one event triggers at most one callback. Finish and fail are checked
        /// separately, so both can run in the same frame if both flags are set.
        /// </summary>
        void Update()
        {
            if (needRunOnAdsFinish)
            {
                needRunOnAdsFinish = false;
                if (onAdsFinishDelegate != null)
                {
                    onAdsFinishDelegate();
                    onAdsFinishDelegate = null;
                }
            }

            if (needRunOnAdsFail)
            {
                needRunOnAdsFail = false;
                if (onAdsFailDelegate != null)
                {
                    onAdsFailDelegate();
                    onAdsFailDelegate = null;
                }
            }
        }
    }
}
