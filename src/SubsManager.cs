/*
 * Keeps one persistent SubsManager object that starts the subscription service and receives its
 * answers through public methods, which Java reaches by this object's name. QueryAllSubsPurchases
 * stores one-shot callbacks and requests all purchases. OnQueryAllSubsPurchasesFinish fires one of
 * those callbacks and, on success, switches DidSubValid from cached PlayerPrefs answers to live
 * queries. Each live check also rewrites the cached status of two fixed SKUs, so the next launch
 * can answer before the store replies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;

public class SubsManager : MonoBehaviour
{

    /// <summary>
    /// This object's name is what the methods below pass to Java as the callback target.
    /// </summary>
    static SubsManager()
    {
        var go = new GameObject("SubsManager");
        instance = go.AddComponent<SubsManager>();
        DontDestroyOnLoad(go);
    }
    public static SubsManager instance;
    public const string TAG = "SubsManager ";

    /// <summary>
    /// Becomes true only on a successful query and is never reset here.
    /// </summary>
    public bool DidQueryAllSubsPurchases = false;

    System.Action OnQueryAllSubsPurchasesSuccess;
    System.Action OnQueryAllSubsPurchasesFail;
    System.Action OnSubsSuccess;

    // sku --> 0/1  1 means has this sub sku purchase
    const string KeyLocalSubsSkuStatusPre = "SubsManager.KeyLocalSubsSkuStatus-";

    public void Init( string publicKey)
    {
        Debug.Log(TAG + "Init");
        if(!CompanySDKInterfaces.Statistics.DidInit)
        {
            CompanySDKInterfaces.Statistics.Init();
        }
        CompanySDKInterfaces.Subscription.Init(publicKey);
    }

    public void PrepareSubscribe(int SceneID)
    {
        Debug.Log(TAG + "PrepareSubscribe " + SceneID);
        CompanySDKInterfaces.Subscription.PrepareSubscribe(SceneID, this.gameObject.name, "PrepareSubscribeFinish");
    }

    public void QuitSubscribe()
    {
        CompanySDKInterfaces.Subscription.QuitSubscribe();
    }

    public void QueryAllSubsPurchases(System.Action onQueryAllSubsPurchasesSuccess = null, System.Action onQueryAllSubsPurchasesFail = null)
    {
        Debug.Log(TAG + "QueryAllSubsPurchases");
        OnQueryAllSubsPurchasesSuccess = onQueryAllSubsPurchasesSuccess;
        OnQueryAllSubsPurchasesFail = onQueryAllSubsPurchasesFail;

        CompanySDKInterfaces.Subscription.QueryAllSubsPurchases(this.gameObject.name, "OnQueryAllSubsPurchasesFinish");
    }

    public void OnQueryAllSubsPurchasesFinish(string result)
    {
        Debug.Log(TAG + "OnQueryAllSubsPurchasesFinish " + result);
        // Only the exact string "1" counts as success; anything else, null included, runs the fail
        // callback.
        if ("1" == result)
        {
            DidQueryAllSubsPurchases = true;
            if (null != OnQueryAllSubsPurchasesSuccess)
            {
                OnQueryAllSubsPurchasesSuccess();
                // Clearing after the call makes each callback one-shot. The callback of the branch
                // not taken stays until the next query replaces it.
                OnQueryAllSubsPurchasesSuccess = null;
            }
        }
        else
        {
            if (null != OnQueryAllSubsPurchasesFail)
            {
                OnQueryAllSubsPurchasesFail();
                OnQueryAllSubsPurchasesFail = null;
            }
        }
    }

    public bool DidSubValid(string sku)
    {
        if (DidQueryAllSubsPurchases)
        {
            // Runs on every check once a query has succeeded, so each check makes three native
            // calls.
            refreshLocalSubsSkuStatus();
            return CompanySDKInterfaces.Subscription.DidSubValid(sku);
        }
        else
        {
            return getLocalSubsSkuStatus(sku);
        }
    }

    public void Subs(int subscribeItemIndex, System.Action onSubsSuccess)
    {
        Debug.Log(TAG + "Subs:" + subscribeItemIndex);
        OnSubsSuccess = onSubsSuccess;
        CompanySDKInterfaces.Subscription.Subs(this.gameObject.name, "OnSubsFinish", subscribeItemIndex);
    }

    public void refreshLocalSubsSkuStatus()
    {
        bool bYear = CompanySDKInterfaces.Subscription.DidSubValid("com.poly.sphere.polymatic.yearly");
        setLocalSubsSkuStatus("com.poly.sphere.polymatic.yearly", bYear);

        bool bMonth = CompanySDKInterfaces.Subscription.DidSubValid("com.poly.sphere.polymatic.monthly");
        setLocalSubsSkuStatus("com.poly.sphere.polymatic.monthly", bMonth);
    }


    public void setLocalSubsSkuStatus(string sku, bool didValid)
    {
        string key = KeyLocalSubsSkuStatusPre + sku;
        PlayerPrefs.SetInt(key, didValid ? 1 : 0);
    }

    public bool getLocalSubsSkuStatus(string sku)
    {
        string key = KeyLocalSubsSkuStatusPre + sku;
        // A SKU that was never stored reads as 0, so false.
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    public void PrepareSubscribeFinish()
    {
        Debug.Log(TAG + "PrepareSubscribeFinish");
    }

    public void OnSubsFinish(string result)
    {
        Debug.Log(TAG + "OnSubsFinish " + result);
        if ("OK" == result)
        {
            // This call passes no callbacks, so any pending query callbacks become null.
            // OnSubsSuccess then runs before the query's answer arrives. Results other than "OK"
            // are only logged and leave OnSubsSuccess set.
            QueryAllSubsPurchases();
            if (null != OnSubsSuccess)
            {
                OnSubsSuccess();
                OnSubsSuccess = null;
            }
        }
    }

    public void EnableInnerLog()
    {
        // Only turns this Java logger on; nothing here turns it off.
        AndroidJavaClass jc = new AndroidJavaClass("com.cs.bd.subscribe.util.Logger");
        jc.CallStatic("setShowLog", true);
    }
}
