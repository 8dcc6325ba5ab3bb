/*
 * Abstract base that picks which ad to show when a level is won. It uses static timestamps in
 * seconds, shared by every subclass and instance. A dynamic ad is tried only once cdTime seconds
 * have passed since the last ad; otherwise, or if that ad isn't ready, a static ad is shown if
 * valid. Subclasses supply the readiness checks and show calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/**
广告入口管理
*/
public abstract class AdsControllerInGame : MonoBehaviour
{
    public static long cdTime = 120;

    // 游戏开始时时间
    private static long levelBeginTimeAfterLastAds = -1;
    // 上次广告展示时时间
    private static long lastAdsShowTime = -1;

    public void OnGameBegin()
    {
        // Records a level start only if none has been noted since the last ad was shown, so later
        // starts keep the first one.
        if (levelBeginTimeAfterLastAds<=lastAdsShowTime)
        {
            levelBeginTimeAfterLastAds = GetTimestamp()/1000;
        }
    }


    public void HandleAdInWinDialog()
    {
        bool isShowAds = false;
        var nowTime = GetTimestamp()/1000;
        // With cdTime 120 and the last ad shown at 1000, a dynamic ad is allowed from 1120 on. The
        // initial value of -1 lets the first check pass.
        if (nowTime - lastAdsShowTime >= cdTime)
        {
            if (IsDynamicAdValid())
            {
                ShowDynamicAd();
                lastAdsShowTime = nowTime;
                isShowAds = true;
            }
        }

        if (!isShowAds)
        {
            if (IsStaticAdValid())
            {
                ShowStaticAd();
                lastAdsShowTime = nowTime;
            }
        }
    }

    public abstract bool IsStaticAdValid();

    public abstract void ShowStaticAd();

    public abstract bool IsDynamicAdValid();

    public abstract void ShowDynamicAd();

    public static long GetTimestamp()
    {
        long ret = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        return ret;
    }
}
