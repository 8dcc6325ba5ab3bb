/*
 * Runs in-app purchases through Unity IAP, with one persistent singleton acting as the store
 * listener. init or init2 registers the products and starts initialization, and OnInitialized
 * stores the controller and extensions that iap and restore rely on. ProcessPurchase uses the
 * IsPurchase flag to tell a purchase just started by iap apart from any other transaction. A
 * started purchase runs the success callback once; any other transaction goes to
 * ConfigAfterRestore with its product id. Every transaction is reported back as Complete.
 */
using System.Collections.Generic;
using static CompanySDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using System;
using UnityEngine.UI;

/// <summary>
/// Product id constants; init registers only NO_ADS.
/// </summary>
public class IAPID
{
    public const string NO_ADS = "com.poly.sphere.polymatic.noads";
    public const string SUBS_YEARLY = "com.poly.sphere.polymatic.yearly";
    public const string SUBS_MONTHLY = "com.poly.sphere.polymatic.monthly";

    //GooglePlay提供的公钥
    public const string GooglePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
}

namespace CommonCode
{
    /**
    IAP内购管理
    */
    public class IAPManager : MonoBehaviour, IStoreListener
    {
        //单例
        public static IAPManager Instance;

        private Action OnIAPSuccess;

        //专用来侦听苹果自动恢复购买的回调
        private Action OnRestoreFinish;

        private Action OnIAPFail;

        //是不是在购买的过程中，因为Restore回调复用了ProcessPurchase，所以需要一个bool值来区分
        private bool IsPurchase = false;

        public IStoreController Controller;
        public IExtensionProvider Extensions;
        [HideInInspector]
        public bool Initialized;

        /// <summary>
        /// Receives the product id of each transaction that reaches ProcessPurchase while no
        /// purchase started by iap is pending.
        /// </summary>
        private System.Action<string> ConfigAfterRestore;

        //入口函数静态构造
        static IAPManager()
        {
            GameObject obj = new GameObject("IAPManager");
            Instance = obj.AddComponent<IAPManager>();
            DontDestroyOnLoad(obj);
        }

        /// <summary>
        /// Registers each product id with its type from the map; an empty map starts initialization
        /// with no products.
        /// </summary>
        public void init2(Dictionary<string, ProductType> products, System.Action<string> configAfterRestore)
        {
            this.ConfigAfterRestore = configAfterRestore;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var key in products.Keys)
            {
                builder.AddProduct(key, products[key]);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public void init(System.Action<string> configAfterRestore)
        {
            this.ConfigAfterRestore = configAfterRestore;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(IAPID.NO_ADS, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("IAPManager OnInitialized");
            // Initialized gates iap: until this runs, iap logs and returns without buying.
            this.Initialized = true;
            this.Controller = controller;
            this.Extensions = extensions;
        }

        /// <summary>
        /// 初始化失败
        /// </summary>
        /// <param name="error"></param>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("IAPManager OnInitializeFailed " + error.ToString());
        }

        /// <summary>
        /// 支付失败
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason p)
        {
            Debug.Log("IAPManager OnPurchaseFailed " + product.ToString() + " " + p.ToString());
            // The fail callback runs at most once per iap call and is then cleared.
            if (OnIAPFail != null)
            {
                OnIAPFail();
                OnIAPFail = null;
            }
        }

        /// <summary>
        /// 支付完成
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("IAPManager ProcessPurchase " + e.purchasedProduct.definition.id);
            //逻辑判断是否真的是本次充值，如果是就回调业务逻辑
            if (IsPurchase)
            {
                IsPurchase = false;
                //调用业务逻辑变量的回调
                if (OnIAPSuccess != null)
                {
                    OnIAPSuccess();
                    OnIAPSuccess = null;
                }
            }
            else
            {
                //苹果自动恢复交易的时候调用这个功能方法
                restoreFinish(e.purchasedProduct.definition.id);
            }
            // Complete tells Unity IAP the transaction is finished, for both bought and restored
            // items.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// 内购
        /// </summary>
        public void iap(string id, System.Action onIAPSuccess, System.Action onIAPFail)
        {
            Debug.Log("IAPManager iap " + id);
            this.OnIAPSuccess = onIAPSuccess;
            this.OnIAPFail = onIAPFail;
            IsPurchase = true;

            // Callbacks are stored before this check; Controller is used only once Initialized is
            // true.
            if (!Initialized)
            {
                Debug.Log("IAPManager Initialized failed!");
                return;
            }
            Controller.InitiatePurchase(id);
        }

        /// <summary>
        /// 苹果侦听首次自动购买的回调
        /// </summary>
        //申请恢复IOS设备的交易
        public void restore(System.Action onRestoreFinish)
        {
            this.OnRestoreFinish = onRestoreFinish;
            //Restore
            Extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
            {
                if (result)
                {
                    Debug.Log("IAPManager restore success");
                }
                else
                {
                    Debug.Log("IAPManager restore fail");
                }

                // Runs whether restoring succeeded or failed, then is cleared so it fires only
                // once.
                if (OnRestoreFinish != null)
                {
                    OnRestoreFinish();
                    OnRestoreFinish = null;
                }

            });
        }

        public void restoreFinish(string id)
        {
            Debug.Log("IAPManager onRestoreFinish " + id);
            if (ConfigAfterRestore != null)
            {
                ConfigAfterRestore(id);
            }
        }
    }
}
