/*
 * Tracks whether the player holds a monthly or yearly subscription and refreshes UI that depends
 * on it. Init queries purchases; when that query succeeds, the local status is refreshed, the
 * cached flag is set and a timed re-check starts. IsShowVIPView limits how often the offer page
 * may appear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VIPMgr : MonoBehaviour
{
    public static VIPMgr instance = null;
    private int SubsStatusUpdateCount = 0;
    public const string TAG = "VIPMgr ";
    /// <summary>
    /// Cached result of IsHasVIP, updated only by UpdateVIP.
    /// </summary>
    private static bool bVip = false;

    public static long lastShowTime = 0;
    public static int iShowTime;

    private bool isUpdatingSubsStatus = false;

    /// <summary>
    /// Runs on first use of the class, creating a hidden host object that persists across scene
    /// loads.
    /// </summary>
    static VIPMgr()
    {
        GameObject vipmgr = new GameObject("vipmgr");
        instance = vipmgr.AddComponent<VIPMgr>();
        DontDestroyOnLoad(vipmgr);
    }

    public void Init(string publicKey)
    {
        GlobalConfig.CAN_SUBS = true;
        SubsManager.instance.Init(publicKey);
        SubsManager.instance.QueryAllSubsPurchases(OnQueryAllSubsPurchasesSuccess);
    }

    private void OnQueryAllSubsPurchasesSuccess()
    {
        SubsManager.instance.refreshLocalSubsSkuStatus();
        UpdateVIP();
        StartCoroutine(SubsStatusUpdater());
    }

    public static bool IsHasVIP()
    {
        if (GlobalConfig.IS_IPHONE) return false; // vip不能在IPhone客户端解锁

        if (SubsManager.instance.DidSubValid("com.poly.sphere.polymatic.yearly")) return true;
        if (SubsManager.instance.DidSubValid("com.poly.sphere.polymatic.monthly")) return true;

        return false;
    }

    public static bool IsVip()
    {
        return bVip;
    }

    /// <summary>
    /// Polls every 60 seconds for five ticks, about five minutes. A tick is still counted when an
    /// earlier query is outstanding, so at most five queries run.
    /// </summary>
    IEnumerator SubsStatusUpdater()
    {
        while (SubsStatusUpdateCount < 5)
        {
            yield return new WaitForSeconds(60);
            SubsStatusUpdateCount++;

            if (isUpdatingSubsStatus)
            {
                continue;
            }

            isUpdatingSubsStatus = true;
            Debug.Log(TAG + "Start Check Subs Status "+ SubsStatusUpdateCount);
            SubsManager.instance.QueryAllSubsPurchases(SubsStatusUpdateFinish);
        }
    }

    private void SubsStatusUpdateFinish()
    {
        Debug.Log(TAG + "Finish Check Subs Status");
        isUpdatingSubsStatus = false;
        SubsManager.instance.refreshLocalSubsSkuStatus();
        UpdateVIP();
    }

    /// <summary>
    /// SettingCtrl.instance must exist when this runs. GameController is optional.
    /// </summary>
    public void UpdateVIP()
    {

        bVip = IsHasVIP();

        if (GameController.instance != null)
        {
            GameController.instance.UpdateVIP();
        }
        SettingCtrl.instance.SwitchVipSpr();

    }

    public static void ResetShowTime()
    {
    }

    /// <summary>
    /// Ticks divided by TicksPerSecond gives whole seconds. The page is allowed when more than 240
    /// seconds have passed since the last showing and fewer than two showings have happened. Shown
    /// at second 1000, it is next allowed after second 1240. Only the count goes to PlayerPrefs;
    /// lastShowTime starts at 0 each run.
    /// </summary>
    public static bool IsShowVIPView(bool bAd)
    {
        if (bAd)
        {
            return false;
        }

        if (IsHasVIP())
        {
            return false;
        }

        long nowtime = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond;

        if (nowtime - lastShowTime > 4 * 60 && iShowTime < 2)
        {
            iShowTime++;
            PlayerPrefs.SetInt("showvipview",iShowTime);
            lastShowTime = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond;
            PlayerPrefs.Save();
            return true;
        }


        return false;
    }
}
