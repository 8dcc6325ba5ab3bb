/*
 * Keeps remote A/B-test values cached in PlayerPrefs and serves them, falling back to defaults the
 * caller supplies. The static constructor creates a single persistent instance. Init must run
 * first: it stores the scene ids, defaults and completion callback, schedules one fetch after 3
 * seconds, and starts a loop that fetches again once more than 8 hours have passed since the last
 * request. After each successful fetch, every default key either gets its remote value written to
 * PlayerPrefs or has its old cached copy removed, and the getters read those entries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static CompanySDKInterfaces;
using static CompanySDK;

public class ABTestManager : MonoBehaviour
{
    public static ABTestManager Instance;

    public const string TAG = "ABTestManager ";

    private List<int> Sids;
    private Dictionary<string, object> Defaults;
    private Action<bool> OnFetchFinishAction;

    private const string KeyLastFetchTime = "CompanySDK.LastFectchTime";
    private const string KeyLocalDataPre = "GameGG0RemoteConfig.LocalData.";

    /// <summary>
    /// Runs on first use of the type, so reading Instance is enough to create the GameObject.
    /// DontDestroyOnLoad keeps it, and the coroutines it runs, alive across scene loads.
    /// </summary>
    static ABTestManager()
    {
        GameObject obj = new GameObject("ABTestManager");
        Instance = obj.AddComponent<ABTestManager>();
        DontDestroyOnLoad(obj);
    }

    /// <summary>
    /// Must be called before Fetch, OnFetchFinish or either getter, because they all dereference
    /// Sids or Defaults, which stay null until this runs.
    /// </summary>
    public void Init(int Cid, int IDForProtocol19, List<int> sids, Dictionary<string, object> defaults, Action<bool> onFetchFinishAction)
    {
        this.OnFetchFinishAction = onFetchFinishAction;
        ABTest.Init(Cid, IDForProtocol19);
        this.Sids = sids;
        this.Defaults = defaults;
        StartCoroutine(FetchDelay());
        StartCoroutine(FetchLoop());
    }

    private IEnumerator FetchDelay() 
    {
        yield return new WaitForSeconds(3f);
        Fetch();
    }

    public void Fetch()
    {
        Debug.Log("ABTestManager Fetch");
        int[] DynamicSceneIds = Sids.ToArray();
        // OnFetchFinish is handed over here as a string together with this object's name, so
        // renaming that method or the GameObject breaks the link.
        ABTest.Fetch(gameObject.name, "OnFetchFinish", DynamicSceneIds, BuySDK.GetUserType(), BuySDK.GetChannel());

        // Stores the request time in whole seconds (milliseconds / 1000). It is written when the
        // request is sent, not when it finishes, so even a fetch that fails restarts the 8-hour
        // wait in FetchLoop.
        int lastFetchTime = (int)(Timestamp.getTimestamp()/1000);
        PlayerPrefs.SetInt(KeyLastFetchTime, lastFetchTime);
    }

    public void OnFetchFinish(string status)
    {
        Debug.Log(TAG + "OnFetchFinish:" + status);

        // Only a status of exactly "1" counts as success. On any other status the cached values
        // stay as they were and the callback receives false.
        if("1".Equals(status))
        {
            UpdateLocalValue();
        }
        
        if(OnFetchFinishAction != null)
        {
            OnFetchFinishAction("1".Equals(status));
        }
    }

    private void UpdateLocalValue()
    {
        // Only keys present in Defaults are synced; any other remote keys are never cached.
        foreach(string key in Defaults.Keys)
        {
            if(ABTest.ContainsKey(key))
            {
                PlayerPrefs.SetString(KeyLocalDataPre+key, ABTest.GetStringCfgValue(key));
            }
            else
            {
                // A key the remote config no longer has loses its cached copy, so the getters fall
                // back to the default again.
                if (PlayerPrefs.HasKey(KeyLocalDataPre + key))
                {
                    PlayerPrefs.DeleteKey(KeyLocalDataPre + key);
                }
            }
        }
    }

    public int GetIntValue(string key)
    {
        // Defaults must contain key or the indexer throws, and the cached string must parse as an
        // int. Example: with Defaults["x"] = 3 and nothing cached, the default text "3" is parsed
        // and 3 is returned.
        return int.Parse(PlayerPrefs.GetString(KeyLocalDataPre+key, Defaults[key].ToString()));
    }

    public string GetStringValue(string key)
    {
        return PlayerPrefs.GetString(KeyLocalDataPre+key, Defaults[key].ToString());
    }

    private IEnumerator FetchLoop() 
    {
        yield return new WaitForSeconds(5f);
        while (true) 
        {
            int nowTime = (int)(Timestamp.getTimestamp()/1000);
            int fetchTime = PlayerPrefs.GetInt(KeyLastFetchTime, 0);

            // 8 * 3600 = 28800 seconds. Example: last fetch at 1000 and now 29801 gives a gap of
            // 28801, so it fetches; a gap of exactly 28800 waits for the next 60-second check.
            // With no stored time, the fallback 0 makes the gap large enough to fetch.
            if(nowTime - fetchTime > 8 * 3600) 
            {
                Fetch();
            }
            yield return new WaitForSeconds(60f);
        }
    }

    public static long getTimestamp()
    {
        long ret = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        return ret;
    }
}
