/*
 * Runs store purchases through the DravaRio SDK's purchasing layer and passes the results to the
 * caller's callbacks. Start registers every store item id as a consumable and subscribes to the
 * SDK's purchasing events. AttemptPurchase stores the caller's callbacks, locks input and starts
 * the purchase. A product is granted only after the receipt check reports passed, which calls
 * UnlockProduct and records spend analytics. Purchase failures go through OnPurchaseFail, which
 * reports the error and releases the input lock. The class also turns a time span into a premium
 * price and looks up localized prices.
 */
using System;
using System.Collections.Generic;
using ArabicSupport;
using com.adjust.sdk.purchase;
using GameAnalyticsSDK;
using DravaRio;
using UnityEngine;
using UnityEngine.Purchasing;

public class TTIAPManager : MonoBehaviour {
    public static TTIAPManager Instance;

    /// <summary>
    /// Callbacks from the latest AttemptPurchase; they stay set until the next attempt replaces
    /// them.
    /// </summary>
    private Action<TTStoreItem> IAPSuccessCallback;
    private Action<string> IAPFailureCallback;

    private string _lastProductIdAttempted;
    /// <summary>
    /// Set only by the SDK's initialized callback and cleared on initialization failure. Purchases
    /// are refused while it is false.
    /// </summary>
    private bool _isInitialized = false;
    /// <summary>
    /// Store controller received at initialization; price lookups need it.
    /// </summary>
    private IStoreController _controller;

    #region Monobehaviours
    private void Awake()
    {
        Instance = this;
    }

    #endregion

    #region Main Methods

    private void Log(string msg)
    {
        Logger.Info("[TTIAPManager] " + msg, "red");
    }

    private void Start()
    {
        Log("Initializing UnityIAP");
        Initialize();
    }

    public void Initialize()
    {
        string[] allStorePrductIds = TTStoreItemManager.Instance.GetAllProductItemIds();

        // With no product ids, nothing is registered and the manager stays uninitialized.
        if (allStorePrductIds != null && allStorePrductIds.Length > 0)
        {
            var crossplatformProductsList = new List<CrossPlatformProduct>();
            foreach (string id in allStorePrductIds)
            {
                // Passes the same id for all three id arguments and makes every product
                // consumable.
                crossplatformProductsList.Add(new CrossPlatformProduct(id, id, id, ProductType.Consumable));
            }

            //initialize event handlers first before calling [InitPurchasing()], because callbacks can happen at anytime
            //(removed first, as Initialize runs again after a purchase attempt while not initialized)
            DravaRio.DravaRioSDK.OnPurchasingInitialized -= OnPurchasingInitialized;
            DravaRio.DravaRioSDK.OnPurchasingInitializeFailure -= OnPurchasingInitializeFailure;
            DravaRio.DravaRioSDK.OnProductPurchaseSuccess -= OnProductPurchaseSuccess;
            DravaRio.DravaRioSDK.OnProductPurchaseFailed -= OnProductPurchaseFailed;
            DravaRioSDK.OnPurchaseVerificationComplete -= OnPurchaseVerificationComplete;
            DravaRio.DravaRioSDK.OnPurchasingInitialized += OnPurchasingInitialized;
            DravaRio.DravaRioSDK.OnPurchasingInitializeFailure += OnPurchasingInitializeFailure;
            DravaRio.DravaRioSDK.OnProductPurchaseSuccess += OnProductPurchaseSuccess;
            DravaRio.DravaRioSDK.OnProductPurchaseFailed += OnProductPurchaseFailed;
            DravaRioSDK.OnPurchaseVerificationComplete += OnPurchaseVerificationComplete;

            DravaRioSDK.Instance.InitPurchasing(crossplatformProductsList, true);
        }
    }

    /// <summary>
    /// Callback function for successful initialization
    /// </summary>
    /// <param name="controller">Controller.</param>
    private void OnPurchasingInitialized(IStoreController controller)
    {
        Log("OnInitialized");
        this._controller = controller;
        this._isInitialized = true;
    }

    /// <summary>
    /// Callback function for initialization failure
    /// </summary>
    /// <param name="reason">Reason.</param>
    private void OnPurchasingInitializeFailure(string reason)
    {
        Log("OnInitializeFailed: " + reason);
        // Besides showing the popup, clearing the flag makes later purchase attempts fail and
        // retry initialization.
        ScreenManager.Instance.CreateMiniPopup(iLoc.T("ERROR INITIALIZING UNITY IAP. PLEASE RESTART THE APP."), new PopupButton("OKAY"));

        this._isInitialized = false;
    }

    /// <summary>
    /// Callback function for purchase success. The purchase is unlocked once its receipt has been verified.
    /// </summary>
    /// <param name="purchaseEventArgs">Purchase event arguments.</param>
    private void OnProductPurchaseSuccess(PurchaseEventArgs purchaseEventArgs)
    {
        // Nothing is granted here; the grant waits for OnPurchaseVerificationComplete.
        Log("OnProductPurchaseSuccess, going to verify receipt now");
    }

    /// <summary>
    /// Callback function for purchase failures.
    /// More information about the failure reasons can be found at: https://docs.unity3d.com/ScriptReference/Purchasing.PurchaseFailureReason.html
    /// </summary>
    /// <param name="product">Product.</param>
    /// <param name="reason">Reason.</param>
    private void OnProductPurchaseFailed(Product product, string reason)
    {
        Log(string.Format("OnPurchaseFailed for {0} Error={1}", product.definition.id, reason));

        string message = "Purchase failed.";
        // Maps the reason name to a message for the player. Any reason not listed keeps the
        // generic "Purchase failed.".
        switch (reason)
        {
            case "ExistingPurchasePending":
                message = "Existing purchase is pending.";
                break;

            case "PaymentDeclined":
                message = "Payment method declined.";
                break;

            case "ProductUnavailable":
                message = "Product is unavailable.";
                break;

            case "PurchasingUnavailable":
                message = "Purchasing unavailable.";
                break;

            case "SignatureInvalid":
                message = "Invalid signature.";
                break;

            case "UserCancelled":
                message = "Purchase was cancelled.";
                break;

            default:
                break;
        }

        OnPurchaseFail(message);
    }

    private void OnPurchaseVerificationComplete(ADJPVerificationInfo adjustVerificationInfo, Product product)
    {
        // A missing result, or any state other than passed, fails the purchase without granting
        // it.
        if (adjustVerificationInfo == null || adjustVerificationInfo.VerificationState != ADJPVerificationState.ADJPVerificationStatePassed)
        {
            OnPurchaseFail("Purchase could not be verified.");
            return;
        }

        // Grants the product through the stored success callback before any analytics are
        // recorded.
        UnlockProduct(product.definition.id);

        {
            //track analytics
            TTStoreItem cur = TTStoreItemManager.Instance.GetTTStoreItemByProductId(product.definition.id);
            // Adds the item's USD cost to the player's lifetime IAP spend. The same amount goes to
            // FacebookManager's purchase log when an instance exists, and to a GameAnalytics
            // business event.
            UserDataManager.Instance.userData.totalIAPSpend += cur.costUsd;
            if (FacebookManager.Instance != null)
            {
                FacebookManager.Instance.LogInAppPurchase(cur.costUsd, "USD", cur.productId);
            }

            //GameAnalytics
            GameAnalytics.NewBusinessEvent("USD", cur.costUsd, cur.category, cur.productId, "store");
        }

    }

    #endregion

    #region Main Purchase Methods

    /// <summary>
    /// Attempting a purchase of the targetProduct (expected parameter)
    /// </summary>
    public void AttemptPurchase(TTStoreItem item, Action<TTStoreItem> successCallback, Action<string> failureCallback)
    {
        // The callbacks are stored first, so even the not-initialized failure below reaches this
        // caller's failure callback.
        this.IAPSuccessCallback = successCallback;
        this.IAPFailureCallback = failureCallback;

        if (!_isInitialized)
        {
            OnPurchaseFail("Error connecting to server... Please try again...");
            // Retries initialization after reporting the failure; the caller must attempt the
            // purchase again once it completes.
            Initialize();
            return;
        }

        if (item != null)
        {
            //track analytics
            TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.IAP, "begin", item.productId);

            Logger.Debug("Attempting Purchase of " + item.productId);

            // Input stays locked until OnPurchaseFail or a successful UnlockProduct releases it.
            InputThief.Instance.Activate(iLoc.T("lockStartingPurchase"), 0);

            DravaRioSDK.Instance.PurchaseProduct(item.productId);
        }
        else
        {
            OnPurchaseFail("Purchasing invalid item... Please try again...");
        }
    }

    /// <summary>
    /// Given a IAP service error, report it to the failure callback and analytics and release the input lock
    /// </summary>
    /// <param name="error">Error.</param>
    private void OnPurchaseFail(string error)
    {
        if (IAPFailureCallback != null)
        {
            IAPFailureCallback(error);
        }
        // Records IAP:fail with the message, for example "IAP:fail:Purchase was cancelled.".
        TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.IAP, "fail", error);
        InputThief.Instance.Deactivate();
    }

    /// <summary>
    /// Given a productId, give him what he paid for: premium/cash/etc... If succesful, invoke action provided in AttemptPurchase, else report error
    /// </summary>
    /// <param name="productID">Product I.</param>
    public void UnlockProduct(string productID)
    {
        Log("UnlockProduct: " + productID);

        // A grant needs both a success callback and a store item for the id. Each missing piece
        // produces a failure report instead.
        if (IAPSuccessCallback != null)
        {
            TTStoreItemManager sm = TTStoreItemManager.Instance;
            if (sm != null)
            {
                TTStoreItem item = sm.GetTTStoreItemByProductId(productID);
                if (item != null)
                {
                    InputThief.Instance.Deactivate();
                    IAPSuccessCallback(item);
                }
                else
                {
                    OnPurchaseFail("Store item is null for " + productID + ", purchase failed. :(");
                }
            }
            else
            {
                OnPurchaseFail("Store Manager is null for" + productID + ", purchase failed. :(");
            }
        }
        else
        {
            OnPurchaseFail("No success callback for item " + productID);
        }
    }

    /// <summary>
    /// Converts a wait into a premium price. Spans up to 30 minutes map the range 1–30 minutes onto
    /// 1–25, and longer spans map 30–720 minutes (12 hours) onto 25–90. The result is floored, and
    /// the initial 3 is always overwritten.
    /// </summary>
    public static int GetPremiumCostFromTimeSpan(TimeSpan span)
    {
        int retVal = 3;
        float totalMinutes = (float)span.TotalMinutes;

        if (totalMinutes <= 30)
        {
            float tempVal = TTUtils.MapRange(totalMinutes, 1, 30, 1, 25);
            retVal = Mathf.FloorToInt(tempVal);
        }
        else
        {
            float tempVal = TTUtils.MapRange(totalMinutes, 30, 12 * 60, 25, 90);
            retVal = Mathf.FloorToInt(tempVal);
        }


        return retVal;
    }
    #endregion

    #region Help

    public string GetLocalizedPriceString(string productId)
    {
        if (_controller != null)
        {
            // Searches the controller's products one by one. Returns an empty string before
            // initialization or when the id is unknown.
            foreach (Product item in _controller.products.all)
            {
                if (item.definition.id == productId)
                {
                    return item.metadata.localizedPriceString;
                }
            }
        }


        return string.Empty;
    }


    #endregion
}
