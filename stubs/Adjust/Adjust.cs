// Stand-in for the Adjust attribution SDK (com.adjust.sdk) and its purchase-verification add-on
// (com.adjust.sdk.purchase). Sessions and events are written to the log with their fields; there is no
// attribution server, so the delegates set on the config are kept but not called. Purchase
// verification answers "failed" (the billing stand-ins take no payment) unless test code sets
// AdjustPurchase.TestVerifyAll.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }
    public enum AdjustLogLevel { Verbose, Error }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;
        internal AdjustLogLevel logLevel;
        internal bool eventBuffering;
        internal Action<AdjustSessionFailure> sessionFailure;
        internal Action<AdjustEventFailure> eventFailure;
        internal Action<AdjustAttribution> attributionChanged;
        internal Action<string> deferredDeeplink;

        public AdjustConfig(string appToken, AdjustEnvironment environment) { this.appToken = appToken; this.environment = environment; }
        public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }
        public void setEventBufferingEnabled(bool enabled) { eventBuffering = enabled; }
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> d) { sessionFailure = d; }
        public void setEventFailureDelegate(Action<AdjustEventFailure> d) { eventFailure = d; }
        public void setAttributionChangedDelegate(Action<AdjustAttribution> d) { attributionChanged = d; }
        public void setDeferredDeeplinkDelegate(Action<string> d) { deferredDeeplink = d; }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal readonly List<KeyValuePair<string, string>> callbackParameters = new List<KeyValuePair<string, string>>();
        internal double? revenue;
        internal string currency, transactionId;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
        public void addCallbackParameter(string key, string value) { callbackParameters.Add(new KeyValuePair<string, string>(key, value)); }
        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
        public void setTransactionId(string transactionId) { this.transactionId = transactionId; }
    }

    public class AdjustAttribution
    {
        public string trackerToken, trackerName, network, campaign, adgroup, creative, clickLabel;
    }

    public class AdjustSessionFailure
    {
        public string Adid, Message, Timestamp;
        public bool WillRetry;
        public Dictionary<string, object> JsonResponse;
        public string GetJsonResponse() { return MiniJSON.Json.Serialize(JsonResponse); }
    }

    public class AdjustEventFailure : AdjustSessionFailure
    {
        public string EventToken;
    }

    public static class Adjust
    {
        static AdjustConfig config;

        /// <summary>
        /// The Adjust SDK starts session tracking here and reports installs and sessions to its
        /// servers. This stub only keeps the config and logs it, and calling it again replaces the
        /// config.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
            config = adjustConfig;
            Debug.Log("[Adjust] start app_token=" + config.appToken + " environment=" + config.environment + " log=" + config.logLevel + " buffering=" + config.eventBuffering);
        }

        /// <summary>
        /// The Adjust SDK queues the event and sends it to its servers. Here it is only logged: the
        /// token, the revenue with its currency, the transaction id and each callback parameter as
        /// key=value.
        /// </summary>
        public static void trackEvent(AdjustEvent e)
        {
            if (config == null) { Debug.LogWarning("[Adjust] event " + e.eventToken + " dropped: Adjust.start was not called"); return; }
            Debug.Log("[Adjust] event " + e.eventToken
                + (e.revenue.HasValue ? " revenue=" + e.revenue + " " + e.currency : "")
                + (e.transactionId != null ? " transaction_id=" + e.transactionId : "")
                + string.Concat(e.callbackParameters.Select(p => " " + p.Key + "=" + p.Value)));
        }

        /// There are no Play Services here, so the advertising id is null (as on a device without them).
        public static void getGoogleAdId(Action<string> onDeviceIdsRead)
        {
            BestHTTP.HTTPManager.Enqueue(() => onDeviceIdsRead(null));
        }
    }
}

namespace com.adjust.sdk.purchase
{
    public enum ADJPEnvironment { Sandbox, Production }
    public enum ADJPLogLevel { Verbose, Error }
    public enum ADJPVerificationState { ADJPVerificationStatePassed, ADJPVerificationStateFailed, ADJPVerificationStateNotVerified }

    public class ADJPConfig
    {
        internal readonly string appToken;
        internal readonly ADJPEnvironment environment;
        internal ADJPLogLevel logLevel;
        public ADJPConfig(string appToken, ADJPEnvironment environment) { this.appToken = appToken; this.environment = environment; }
        public void SetLogLevel(ADJPLogLevel logLevel) { this.logLevel = logLevel; }
    }

    public class ADJPVerificationInfo
    {
        public ADJPVerificationState VerificationState { get; internal set; }
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
    }

    public static class AdjustPurchase
    {
        /// Test code only: makes every verification pass. Off by default, so no purchase is ever verified.
        public static bool TestVerifyAll;
        static ADJPConfig config;

        public static void Init(ADJPConfig adjpConfig)
        {
            config = adjpConfig;
            Debug.Log("[AdjustPurchase] init app_token=" + config.appToken + " environment=" + config.environment + " log=" + config.logLevel);
        }

        /// Verifies a Google Play purchase; the answer arrives on the main thread.
        public static void VerifyPurchaseAndroid(string itemSku, string itemToken, string developerPayload, Action<ADJPVerificationInfo> verificationInfoDelegate)
        {
            var info = new ADJPVerificationInfo();
            // Real verification asks the Adjust servers about the purchase. Here the answer
            // depends only on Init and TestVerifyAll. The sku and token are only logged, and the
            // developer payload is ignored.
            if (config == null) { info.VerificationState = ADJPVerificationState.ADJPVerificationStateNotVerified; info.Message = "AdjustPurchase.Init was not called"; }
            else if (TestVerifyAll) { info.VerificationState = ADJPVerificationState.ADJPVerificationStatePassed; info.StatusCode = 200; info.Message = "Purchase verified (test)"; }
            else { info.VerificationState = ADJPVerificationState.ADJPVerificationStateFailed; info.StatusCode = 406; info.Message = "Purchase verification failed: no payment recorded"; }
            Debug.Log("[AdjustPurchase] verify sku=" + itemSku + " token=" + itemToken + " -> " + info.VerificationState + " (" + info.Message + ")");
            BestHTTP.HTTPManager.Enqueue(() => { if (verificationInfoDelegate != null) verificationInfoDelegate(info); });
        }
    }
}
