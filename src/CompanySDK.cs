/*
 * Bridges the game to native Android services through static wrappers, each of which calls a named
 * Java class. It also keeps one persistent CompanySDK object that sends the 19 statistics report.
 * Init must run first: it settles whether this install counts as new, sends the report at once,
 * then starts a coroutine that sends it again whenever more than eight hours have passed since the
 * stored send time. The new-user flag and that send time live in PlayerPrefs, so both carry over
 * between launches. CompanySDKInterfaces groups the Java calls for statistics, A/B settings,
 * purchase tracking and subscriptions, and holds no state besides Subscription.DidInit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class CompanySDK : MonoBehaviour
{
    /// <summary>
    /// Runs once, the first time the type is touched (for example by reading Instance). It builds a
    /// GameObject that survives scene loads and attaches the single CompanySDK component to it.
    /// </summary>
    static CompanySDK()
    {
        GameObject go = new GameObject("CompanySDK");
        DontDestroyOnLoad(go);
        Instance = go.AddComponent<CompanySDK>();
    }
    public static CompanySDK Instance;

    /// <summary>
    /// Set only by Init; when true, a first launch is still reported as not new.
    /// </summary>
    bool IsOldUserWithoutCompanySDK = false; 

    /// <summary>
    /// Only meaningful after InitIsNewUser has run. It keeps its value for the whole session, so
    /// reports the loop sends during the first session also say new.
    /// </summary>
    bool IsNewUser = true;
    /// <summary>
    /// Sent unchanged with every 19 report; nothing assigns it.
    /// </summary>
    string Channel = "200";

    const string KeyIsNewUser = "CompanySDK.IsNewUser";
    const string KeyAppVersion = "CompanySDK.AppVersion";
    /// <summary>
    /// Holds the last send time as whole seconds since the Unix epoch.
    /// </summary>
    const string KeyLastUpload19Time = "CompanySDK.LastUpload19Time";

    /// <summary>
    /// Order matters: the flag must be settled before the first report, and that report stores its
    /// send time before the loop starts reading it. Each call to Init starts another loop
    /// coroutine.
    /// </summary>
    public void Init(bool IsOldUserWithoutCompanySDK = false)
    {
        this.IsOldUserWithoutCompanySDK = IsOldUserWithoutCompanySDK;
        InitIsNewUser();
        Upload19Statistics();
        StartCoroutine(Upload19ProtocolLoop());
    }

    void InitIsNewUser()
    {
        // A missing key reads as 1, so only the first launch after install, or after PlayerPrefs
        // is cleared, sees true. The key is then written as 0, which makes every later launch
        // false.
        IsNewUser = PlayerPrefs.GetInt(KeyIsNewUser, 1) == 1;
        if (IsNewUser)
        {
            // An install from before this integration has no key either, so the caller's flag is
            // the only way to stop it from being reported as new.
            if( IsOldUserWithoutCompanySDK )
            {
                IsNewUser = false;
            }
            PlayerPrefs.SetInt(KeyIsNewUser, 0);
        }
    }

    IEnumerator Upload19ProtocolLoop()
    {
        // Init has just sent a report, so the first check waits 16 seconds and later checks come
        // every 60.
        yield return new WaitForSeconds(16f);
        while (true)
        {
            int nowTime = (int)(CompanySDK.getTimestamp()/ 1000);
            int uploadTime = PlayerPrefs.GetInt(KeyLastUpload19Time, 0);
            // 8*60*60 is 28800 seconds. Example: last send at 1000000 and now 1028801 gives 28801,
            // so it sends; at exactly 28800 it waits one more minute.
            if( nowTime - uploadTime > 8*60*60 )
            {
                Upload19Statistics();
            }
            yield return new WaitForSeconds(60f);
        }
    }

    void Upload19Statistics()
    {
        // The send time is recorded here whether or not the native side delivers the report, so
        // the eight-hour window counts from the request.
        CompanySDKInterfaces.Statistics.Upload19Statistics(IsNewUser, Channel);
        int nowTime = (int)(CompanySDK.getTimestamp()/1000); 
        PlayerPrefs.SetInt(KeyLastUpload19Time, nowTime);
    }

    /// <summary>
    /// Returns milliseconds since 1970-01-01 UTC. DateTime ticks are 100 ns, so the tick difference
    /// divided by TicksPerMillisecond (10000) gives milliseconds; 15000000 ticks past the epoch
    /// gives 1500 ms.
    /// </summary>
    public static long getTimestamp() {
        long epochTicks = new System.DateTime(1970, 1, 1).Ticks;
        long ticks = System.DateTime.UtcNow.Ticks;
        long ret = (ticks - epochTicks) / System.TimeSpan.TicksPerMillisecond;
        return ret;
    }
}
/// <summary>
/// Each wrapper creates a fresh AndroidJavaClass for its Java class and calls a static method by
/// its string name. A renamed or mismatched Java method therefore fails only at runtime, when it is
/// called.
/// </summary>
public class CompanySDKInterfaces:MonoBehaviour
{
    /// <summary>
    /// Enabling turns on the statistics and A/B logs and BuySDK debug mode. Disabling only turns
    /// the two logs off and leaves debug mode as it was.
    /// </summary>
    public static void EnableAllLog(bool enable)
    {
        CompanySDKInterfaces.Statistics.EnableLog(enable);
        CompanySDKInterfaces.ABTest.EnableLog(enable);
        if(enable)
        {
            CompanySDKInterfaces.BuySDK.SetDebugMode();
        }
    }

    public class Statistics
    {
        private static string className = "com.evsaza.companysdk.statistic.GG0StatisticsManager";

        /// <summary>
        /// Asks the Java side on every read; nothing is cached here.
        /// </summary>
        public static bool DidInit
        {
            get
            {
                AndroidJavaClass jc = new AndroidJavaClass(className);
                return jc.CallStatic<bool>("didInit");
            }
        }
        public static void Init()
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("init");
        }

        public static void Upload101Statistics( int funID, string operationCode, string statisticsObject, string entrance, string tabId, bool success  )
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("upload101Statistics", funID, operationCode, statisticsObject, entrance, tabId, success );
        }

        public static void Upload103Statistics(string operationCode, string statisticsObject, string entrance, string tabId)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            // Fixed funID sent in place of a caller-supplied one.
            int funID = 1838;
            jc.CallStatic("upload103Statistics", funID, operationCode, statisticsObject, tabId, entrance);
        }

        public static void Upload19Statistics(bool isNewUser, string channel)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("upload19Statistics", isNewUser, channel);
        }

        public static void Upload105Statistics(int funID, string operationCode, string statisticsObject, string entrance, string tabId, string relatedObject, string adid)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("upload105Statistics", funID, operationCode, statisticsObject, tabId, entrance, relatedObject, adid);
        }

        public static void EnableLog(bool enable)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("enableLog", enable);
        }
    }
    
    public class ABTest
    {
        private static string className = "com.evsaza.companysdk.abtest.GG0ABTestManager";

        public static void Init(int cid, int cid2)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("init", cid, cid2);
        }

        /// <summary>
        /// The receiver's GameObject and method names go to Java as plain strings, so renaming
        /// either breaks delivery of the result without a compile error.
        /// </summary>
        public static void Fetch(string callbackGameObjectName, string callbackMethodName, int[] sids)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("fectch", callbackGameObjectName, callbackMethodName, sids);
        }

        /// <summary>
        /// The Java overload is chosen at runtime from the count and types of the arguments passed.
        /// </summary>
        public static void Fetch(string callbackGameObjectName, string callbackMethodName, int[] sids, int userType, string channel)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("fectch", callbackGameObjectName, callbackMethodName, sids, userType, channel);
        }

        /// <summary>
        /// The getters below do not check this themselves, so callers ask here before reading
        /// values.
        /// </summary>
        public static bool CanReadCfgValue()
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            return jc.CallStatic<bool>("canReadCfgValue");
        }

        public static bool ContainsKey(string key)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            return jc.CallStatic<bool>("containsKey", key);
        }
        public static string GetStringCfgValue(string key)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            return jc.CallStatic<string>("getStringCfgValue", key);
        }

        public static int GetIntCfgValue(string key)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            return jc.CallStatic<int>("getIntCfgValue", key);
        }

        public static void EnableLog(bool enable)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("enableLog", enable);
        }
    }


    public class BuySDK
    {
        private static string className = "com.evsaza.companysdk.buysdk.GG0BuySDKManager";
        public static void Init(int funId, string cid, string productKey, string accessKey)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("init", funId, cid, productKey, accessKey);
        }

        /// <summary>
        /// Maps to a five-argument Java init, with the extra flag passed as is.
        /// </summary>
        public static void Init(int funId, string cid, string productKey, string accessKey, bool isOldUserWithoutBuySDK)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("init", funId, cid, productKey, accessKey, isOldUserWithoutBuySDK );
        }

        public static string GetChannel()
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            return jc.CallStatic<string>("getChannel");
        }

        public static int GetUserType()
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            return jc.CallStatic<int>("getUserType");
        }

        public static void SetDebugMode()
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("SetDebugMode");
        }

        public static void AFStatistic(string name, string value, string eventType)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("afStaitistic", name, value, eventType);
        }

        public static void SetAFDebugLog (bool enable)
        {
            AndroidJavaClass jc = new AndroidJavaClass(className);
            jc.CallStatic("setAFDebugLog", enable);
        }
    }

    public class Subscription
    {
        /// <summary>
        /// Set true only after the Java init call returns, and never set back to false.
        /// </summary>
        public static bool DidInit = false;
        public static void Init( string publicKey)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.evsaza.companysdk.subs.GG0SubsManager");
            jc.CallStatic("init", publicKey);
            DidInit = true;
        }

        public static void PrepareSubscribe (int SceneID, string CallbackGameObjectName, string CallbackMethodName) 
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.evsaza.companysdk.subs.GG0SubsManager");
            jc.CallStatic("prepareSubscribe", SceneID, CallbackGameObjectName, CallbackMethodName);
        }

        public static void QuitSubscribe()
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.evsaza.companysdk.subs.GG0SubsManager");
            jc.CallStatic("quitSubscribe");
        }

        public static void QueryAllSubsPurchases (string CallbackGameObjectName, string CallbackMethodName) 
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.evsaza.companysdk.subs.GG0SubsManager");
            jc.CallStatic("queryAllSubsPurchases", CallbackGameObjectName, CallbackMethodName);
        }

        public static bool DidSubValid(string Sku)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.evsaza.companysdk.subs.GG0SubsManager");
            return jc.CallStatic<bool>("didSubValid", Sku);
        }

        /// <summary>
        /// Forwards the index unchanged to the Java method onBuyClick.
        /// </summary>
        public static void Subs(string CallbackGameObjectName, string CallbackMethodName, int subscribeItemIndex)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.evsaza.companysdk.subs.GG0SubsManager");
            jc.CallStatic("onBuyClick", CallbackGameObjectName, CallbackMethodName, subscribeItemIndex);
        }
    }
}
