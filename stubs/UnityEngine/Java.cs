// Stand-in for the engine's bridge to Java (AndroidJavaClass) and for the Java-side SDKs the
// scripts call through it: statistics, A/B test, buy SDK, subscriptions and the subscription
// logger. Each call is printed and answered with plain values; answers that Java sends back to a
// script by object and method name arrive on the next frame. The subscription service never
// takes a payment. A test may register a Java side of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaClass
    {
        static Dictionary<string, object> registry;
        readonly string className;
        readonly object javaSide;

        internal static void Reset()
        {
            registry = new Dictionary<string, object>
            {
                ["com.evsaza.companysdk.statistic.GG0StatisticsManager"] = new JavaStatistics(),
                ["com.evsaza.companysdk.abtest.GG0ABTestManager"] = new JavaABTest(),
                ["com.evsaza.companysdk.buysdk.GG0BuySDKManager"] = new JavaBuySDK(),
                ["com.evsaza.companysdk.subs.GG0SubsManager"] = new JavaSubscriptions(),
                ["com.cs.bd.subscribe.util.Logger"] = new JavaLogger(),
            };
        }

        /// <summary>Puts a Java side of the caller's own under a Java class name.</summary>
        public static void Register(string className, object javaSide)
        {
            if (registry == null) Reset();
            registry[className] = javaSide;
        }

        public AndroidJavaClass(string className)
        {
            if (registry == null) Reset();
            if (!registry.TryGetValue(className, out javaSide)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Call(methodName, args);

        object Call(string methodName, object[] args)
        {
            string shown = string.Join(", ", args.Select(a => a is int[] ids ? "[" + string.Join(",", ids) + "]" : a));
            Debug.Log("[Java] " + className.Substring(className.LastIndexOf('.') + 1) + "." + methodName + "(" + shown + ")");
            MethodInfo m = javaSide.GetType().GetMethods().FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
            try { return m.Invoke(javaSide, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }
    }

    public class JavaStatistics
    {
        bool initialised;
        public bool didInit() => initialised;
        public void init() { initialised = true; }
        public void upload19Statistics(bool isNewUser, string channel) { }
        public void upload103Statistics(int funID, string operationCode, string statisticsObject, string tabId, string entrance) { }
        public void upload105Statistics(int funID, string operationCode, string statisticsObject, string tabId, string entrance, string relatedObject, string adid) { }
    }

    /// <summary>Serves the values of the setting ABTEST_VALUES ("key=value,..."), none when unset.</summary>
    public class JavaABTest
    {
        static Dictionary<string, string> Values() =>
            (Environment.GetEnvironmentVariable("ABTEST_VALUES") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : "");

        public void init(int cid, int cid2) { }
        public void enableLog(bool enable) { }
        public void fectch(string callbackGameObjectName, string callbackMethodName, int[] sids, int userType, string channel) =>
            Engine.UnitySendMessage(callbackGameObjectName, callbackMethodName, "1");
        public bool containsKey(string key) => Values().ContainsKey(key);
        public string getStringCfgValue(string key) => Values().GetValueOrDefault(key, "");
    }

    public class JavaBuySDK
    {
        public void init(int funId, string cid, string productKey, string accessKey, bool isOldUserWithoutBuySDK) { }
        public string getChannel() => "200";
        public int getUserType() => 1;
    }

    /// <summary>Never paid: every query finds nothing owned and every purchase fails.</summary>
    public class JavaSubscriptions
    {
        public virtual void init(string publicKey) { }
        public virtual void prepareSubscribe(int sceneID, string callbackGameObjectName, string callbackMethodName) =>
            Engine.UnitySendMessage(callbackGameObjectName, callbackMethodName, "");
        public virtual void quitSubscribe() { }
        public virtual void queryAllSubsPurchases(string callbackGameObjectName, string callbackMethodName) =>
            Engine.UnitySendMessage(callbackGameObjectName, callbackMethodName, "1");
        public virtual bool didSubValid(string sku) => false;
        public virtual void onBuyClick(string callbackGameObjectName, string callbackMethodName, int subscribeItemIndex) =>
            Engine.UnitySendMessage(callbackGameObjectName, callbackMethodName, "FAIL");
    }

    public class JavaLogger
    {
        public void setShowLog(bool show) { }
    }
}
