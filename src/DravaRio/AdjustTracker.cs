/*
 * Sends game events to Adjust. Initialize gathers a fixed set of base callback parameters,
 * configures and starts the Adjust and Adjust Purchase SDKs, then requests the Google advertising
 * id. Every Track method is gated on Initialized and builds its event through BuildAdjustEvent,
 * which attaches the base parameters, "m_"-prefixed player metadata and the current ids. Each
 * Track method then adds its own parameters and passes the event to Adjust.trackEvent. TrackIAP
 * also keeps a running spend total on the device and updates help-desk metadata and tags from it.
 * Deferred deeplinks from Adjust are relayed to the static OnDeferredDeeplinkData event.
 */
using DravaRio;
using UnityEngine;
using com.adjust.sdk; 
using com.adjust.sdk.purchase;
using System;
using System.Collections.Generic;


namespace DravaRio
{
    public class AdjustTracker : IAttributionTracker
    {
        /// <summary>
        /// Static, so subscribers receive deeplinks from any tracker instance; it is raised only
        /// when Adjust delivers a deferred deeplink after Adjust.start.
        /// </summary>
        public static event Action<string> OnDeferredDeeplinkData;

        /// <summary>
        /// Filled once by Initialize; Track methods reach BuildAdjustEvent only after Initialized
        /// is true, so by then this dictionary exists.
        /// </summary>
        private Dictionary<string, string> _baseEventParams;
        /// <summary>
        /// May be null, in which case the advertising id is fetched but dropped.
        /// </summary>
        private Action<string> _advertisingIdReadyCallback;


        public AdjustTracker(Action<string> advertisingIdReadyCallback)
        {
            _advertisingIdReadyCallback = advertisingIdReadyCallback;
        }

        private void RetrieveAdvertisingId()
        {
            // The id arrives asynchronously through this callback, possibly after Initialize has
            // already returned.
            Adjust.getGoogleAdId((string googleAdId) =>
            {
                if (_advertisingIdReadyCallback != null)
                {
                    _advertisingIdReadyCallback(googleAdId);
                }
            });
        }

        private bool initialized;
        /// <summary>
        /// Reading this while false logs a warning every time, so each Track call made before
        /// Initialize leaves one warning and its event is dropped.
        /// </summary>
        public bool Initialized
        {
            get 
            {
                if (!initialized)
                {
                    TPLogger.LogWarning ("AdjustTracker not initialized", true);
                }
                return initialized; 
            }
            private set { initialized = value; }
        }

        public GameObject GetGameObject()
        {
            // Always null: this tracker uses no scene object.
            return null;
        }

        public void Initialize()
        {
            // Base parameters are gathered before Adjust starts and are never refreshed, so ids
            // that appear later reach events only through the per-event checks in
            // BuildAdjustEvent.
            GatherBaseEventParams();

            // Sandbox mode selects the sandbox environment with verbose logging; otherwise
            // production with error-only logging.
            AdjustConfig config = new AdjustConfig(DravaRioSDK.Instance.AppConfig.AppToken, DravaRioSDK.Instance.SandboxMode ? AdjustEnvironment.Sandbox : AdjustEnvironment.Production);
            config.setLogLevel(DravaRioSDK.Instance.SandboxMode ? AdjustLogLevel.Verbose : AdjustLogLevel.Error);
            // All four delegates are set on the config before Adjust.start receives it.
            config.setSessionFailureDelegate(SessionFailureCallback);
			config.setEventFailureDelegate(EventFailureCallback);
            config.setAttributionChangedDelegate(AttributionChangedCallback);
            config.setDeferredDeeplinkDelegate(OnDeferredDeeplinkDataInternal);
            // Buffering is switched on only in production; sandbox events are sent unbuffered.
            if (!DravaRioSDK.Instance.SandboxMode)
            {
                config.setEventBufferingEnabled(true);
            }
            Adjust.start(config);

            // The purchase SDK uses the same app token and follows the same sandbox switch as the
            // main SDK.
            ADJPConfig puchaseConfig = new ADJPConfig(DravaRioSDK.Instance.AppConfig.AppToken, DravaRioSDK.Instance.SandboxMode ? ADJPEnvironment.Sandbox : ADJPEnvironment.Production);
            puchaseConfig.SetLogLevel(DravaRioSDK.Instance.SandboxMode ? ADJPLogLevel.Verbose : ADJPLogLevel.Error);
            AdjustPurchase.Init(puchaseConfig);

            RetrieveAdvertisingId();

            // Set last, so Track calls are accepted only after both SDKs have been started and the
            // id request is made.
            Initialized = true;
        }

        private void OnDeferredDeeplinkDataInternal(string message)
        {
            if (AdjustTracker.OnDeferredDeeplinkData != null)
            {
                AdjustTracker.OnDeferredDeeplinkData(message);
            }
        }

        #region Adjust Events
        private string UrlEncodeString(string originalString)
        {
            return WWW.EscapeURL(originalString);
        }    
        
        /// <summary>
        /// A fresh dictionary is built on each call, so Add never meets a duplicate key;
        /// facebook_id and googleplay_id go in only if non-empty right now, while the version
        /// fields, andi and install_key are always added.
        /// </summary>
        private void GatherBaseEventParams()
        {
            _baseEventParams = new Dictionary<string, string>();

            _baseEventParams.Add("app_version_build", TPDeviceInfo.GameBuildNumber);
            _baseEventParams.Add("app_version", TPDeviceInfo.GameVersion);

            if (!string.IsNullOrEmpty(DravaRioSDK.Instance.FacebookId))
            {
                _baseEventParams.Add("facebook_id", DravaRioSDK.Instance.FacebookId);
            }
            _baseEventParams.Add("andi", TPDeviceInfo.AndroidId);
            if (!string.IsNullOrEmpty(DravaRioSDK.Instance.GooglePlayId))
            {
                _baseEventParams.Add("googleplay_id", DravaRioSDK.Instance.GooglePlayId);
            }
            _baseEventParams.Add("install_key", TPDeviceInfo.InstallKey);
        }

        private AdjustEvent BuildAdjustEvent(string eventToken, string eventName)
        {
            // Parameters are attached in this order: base set, player metadata, late ids, evtname,
            // tpdid, test_device; the calling Track method then appends its own.
            AdjustEvent adjustEvent = new AdjustEvent(eventToken);

            //add base parameters in all events
            foreach (KeyValuePair<string, string> entry in _baseEventParams)
            {
                adjustEvent.addCallbackParameter(entry.Key, UrlEncodeString(entry.Value));        
            }

            //add player metadata 
            if (DravaRioSDK.PlayerMetaData != null)
            {
                // Metadata keys get an "m_" prefix, so a metadata entry local_spend is sent as
                // m_local_spend and cannot collide with the base names.
                foreach (KeyValuePair<string, string> entry in DravaRioSDK.PlayerMetaData)
                {
                    adjustEvent.addCallbackParameter("m_" + entry.Key, UrlEncodeString(entry.Value));
                }
            }
            
            //add event specific parameters here
            //most of them are optional and the sdk only sends them when base parms dont have them
            if(!_baseEventParams.ContainsKey("facebook_id") && !string.IsNullOrEmpty(DravaRioSDK.Instance.FacebookId))
            {
                // Reached when the Facebook id was empty during Initialize but has been set since.
                adjustEvent.addCallbackParameter("facebook_id", UrlEncodeString(DravaRioSDK.Instance.FacebookId));
            }

            // gamecenter_id is never put in the base set, so this check always passes and the id
            // is attached whenever it is non-empty.
            if(!_baseEventParams.ContainsKey("gamecenter_id") && !string.IsNullOrEmpty(DravaRioSDK.Instance.GamecenterId))
            {
                adjustEvent.addCallbackParameter("gamecenter_id", UrlEncodeString(DravaRioSDK.Instance.GamecenterId));
            }
            
            if(!_baseEventParams.ContainsKey("googleplay_id") && !string.IsNullOrEmpty(DravaRioSDK.Instance.GooglePlayId))
            {
                adjustEvent.addCallbackParameter("googleplay_id", UrlEncodeString(DravaRioSDK.Instance.GooglePlayId));
            }

            // evtname carries the fixed name given by the Track method, such as "app_launch",
            // alongside the token.
            adjustEvent.addCallbackParameter("evtname", eventName);

            if(!string.IsNullOrEmpty(DravaRioSDK.Instance.Tpdid))
            {
                adjustEvent.addCallbackParameter("tpdid", UrlEncodeString(DravaRioSDK.Instance.Tpdid));
            }
            // Sent on every event as "True" or "False" from bool.ToString.
            adjustEvent.addCallbackParameter("test_device", UrlEncodeString(DravaRioSDK.Instance.IsTestDevice.ToString()));
            
            return adjustEvent;
        }
        #endregion

        #region Adjust Callbacks
        /// <summary>
        /// Only logs the failure fields that are present; nothing is passed back to the game.
        /// </summary>
        void SessionFailureCallback(AdjustSessionFailure sessionFailureData)
        {
            TPLogger.LogWarning("Session tracking failed!", true);
            if (sessionFailureData.Message != null)
                TPLogger.Log("Message: " + sessionFailureData.Message, true);
            if (sessionFailureData.Timestamp != null)
                TPLogger.Log("Timestamp: " + sessionFailureData.Timestamp, true);
            if (sessionFailureData.Adid != null)
                TPLogger.Log("Adid: " + sessionFailureData.Adid, true);
            TPLogger.Log("WillRetry: " + sessionFailureData.WillRetry, true);
            if (sessionFailureData.JsonResponse != null)
                TPLogger.Log("JsonResponse: " + sessionFailureData.GetJsonResponse(), true);
        }

        void EventFailureCallback(AdjustEventFailure eventFailureData) {
			TPLogger.LogWarning("Event tracking failed!", true);
			if (eventFailureData.Message != null)
				TPLogger.Log("Message: " + eventFailureData.Message, true);
			if (eventFailureData.Timestamp != null)
				TPLogger.Log("Timestamp: " + eventFailureData.Timestamp, true);
			if (eventFailureData.Adid != null)
				TPLogger.Log("Adid: " + eventFailureData.Adid, true);
			if (eventFailureData.EventToken != null)
				TPLogger.Log("EventToken: " + eventFailureData.EventToken, true);
			TPLogger.Log("WillRetry: " + eventFailureData.WillRetry, true);
			if (eventFailureData.JsonResponse != null)
				TPLogger.Log("JsonResponse: " + eventFailureData.GetJsonResponse(), true);
		}

        /// <summary>
        /// Only logs whichever attribution fields Adjust filled in.
        /// </summary>
        void AttributionChangedCallback(AdjustAttribution attributionData)
        {
            TPLogger.Log("Attribution changed!", true);
            if (attributionData.trackerName != null)
                TPLogger.Log("trackerName " + attributionData.trackerName, true);
            if (attributionData.trackerToken != null)
                TPLogger.Log("trackerToken " + attributionData.trackerToken, true);
            if (attributionData.network != null)
                TPLogger.Log("network " + attributionData.network, true);
            if (attributionData.campaign != null)
                TPLogger.Log("campaign " + attributionData.campaign, true);
            if (attributionData.adgroup != null)
                TPLogger.Log("adgroup " + attributionData.adgroup, true);
            if (attributionData.creative != null)
                TPLogger.Log("creative " + attributionData.creative, true);
            if (attributionData.clickLabel != null)
                TPLogger.Log("clickLabel" + attributionData.clickLabel, true);
        }
        #endregion


        /****Tracking methods***/
        public void TrackAppLaunch()
        {
            if (Initialized)
            {
                AdjustEvent adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustAppLaunchToken, "app_launch");
                // Sent as "True" or "False" from DravaRioSDK.IsFirstLaunch.
                adjustEvent.addCallbackParameter("is_first_launch", DravaRioSDK.IsFirstLaunch.ToString());
                Adjust.trackEvent(adjustEvent);
            }
        }

        public void TrackTutorialComplete()
        {
            if (Initialized)
            {
                AdjustEvent adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustTutorialComplete, "tutorial_complete");
                Adjust.trackEvent(adjustEvent);
            }
        }

        /// <summary>
        /// The tracking mode decides between a revenue-bearing buy_iap event and a custom_event;
        /// the spend bookkeeping after the Initialized block runs in every case.
        /// </summary>
        public void TrackIAP(DravaRioSDK.IapTrackingMode trackingType, float localRevAmount, string currencyIsoCode, string sku, string status, string receiptData, string transactionId, float usdRevAmount = 0f, string storeCountry = "")
        {
            if (Initialized)
            {
                AdjustEvent adjustEvent;

                // Success always records revenue and the transaction id on a buy_iap event.
                if (trackingType == DravaRioSDK.IapTrackingMode.Success)
                {
                    adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustIapBuy, "buy_iap");
                    adjustEvent.setRevenue(localRevAmount, currencyIsoCode);
                    adjustEvent.setTransactionId(transactionId);
                }
                else
                {
                    // In auto mode the test-device flag decides: a normal device gets buy_iap with
                    // revenue, a test device gets a custom_event without revenue and evtname_sub
                    // "SuccessWithAutoDetermineTestMode".
                    if (trackingType == DravaRioSDK.IapTrackingMode.SuccessWithAutoDetermineTestMode)
                    {
                        if (!DravaRioSDK.Instance.IsTestDevice)
                        {
                            adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustIapBuy, "buy_iap");
                            adjustEvent.setRevenue(localRevAmount, currencyIsoCode);
                            adjustEvent.setTransactionId(transactionId);
                        }
                        else
                        {
                            adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustCustomEvent, "custom_event");
                            adjustEvent.addCallbackParameter("evtname_sub", trackingType.ToString());
                        }
                    }
                    else
                    {
                        // Every other mode becomes a custom_event named by the mode in
                        // evtname_sub, without revenue.
                        adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustCustomEvent, "custom_event");
                        adjustEvent.addCallbackParameter("evtname_sub", trackingType.ToString());
                    }
                }
                
                // These four parameters are attached whichever branch built the event.
                adjustEvent.addCallbackParameter("sku", sku);
                adjustEvent.addCallbackParameter("iap_status", status);
                adjustEvent.addCallbackParameter("receipt_data", receiptData);
                adjustEvent.addCallbackParameter("transaction_id", transactionId);

                // usdRevAmount defaults to 0, which means omitted, so a genuine USD price of
                // exactly 0 is omitted too.
                if(usdRevAmount != 0)
                {
                    adjustEvent.addCallbackParameter("price_usd", usdRevAmount.ToString());
                }

                // A null or empty storeCountry is left out.
                if(!string.IsNullOrEmpty(storeCountry))
                {
                    adjustEvent.addCallbackParameter("store_country", storeCountry);
                }

                Adjust.trackEvent(adjustEvent);
            }

            //always update local spend amount with local spend value
            //to show spend value inside hs as well
            float localSpend = TPLocalData.UpdateLocalSpendAmount(localRevAmount);
            
            // The total grows by localRevAmount for every tracking mode, not only successful ones,
            // and the last currency code passed overwrites the stored one.
            TPLocalData.LocalCurrencyIsoCode = currencyIsoCode;
			
			DravaRioSDK.AddPlayerMetadata("local_spend", localSpend.ToString());
            DravaRioSDK.AddPlayerMetadata("local_currency", currencyIsoCode);
            // Example: a stored total of 90 plus a purchase of 15 gives 105, above 99.99, so
            // local_whale is added; a first purchase of 4.99 gives local_payer; a total of 0 adds
            // no tag.
            if(localSpend > 99.99f)
            {
                DravaRioSDK.AddCustomerSupportTags(new List<string>{"local_whale"}); 
            }
            else if(localSpend > 0)
            {
                DravaRioSDK.AddCustomerSupportTags(new List<string>{"local_payer"});
            }
        }

        public void TrackAdEvent(DravaRioSDK.AdEventNames eventEnum, DravaRioSDK.AdTypes adType, string adLocation)
        {
            if (Initialized)
            {
                AdjustEvent adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustAdEvent, "ad_event");
                adjustEvent.addCallbackParameter("evtname_sub", eventEnum.ToString());
                adjustEvent.addCallbackParameter("ad_type", adType.ToString());
                adjustEvent.addCallbackParameter("ad_location", adLocation);
                Adjust.trackEvent(adjustEvent);
            }
        }

        /// <summary>
        /// eventData and each of its values must be non-null, because every value is converted with
        /// ToString; evtname_sub is added after the caller's entries.
        /// </summary>
        public void TrackCSEvent(DravaRioSDK.CSEventNames eventEnum, Dictionary<string, object> eventData)
        {
            if (Initialized)
            {                
                AdjustEvent adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustCSEvent, "cs_event");
                foreach (KeyValuePair<string, object> entry in eventData)
                {
                    adjustEvent.addCallbackParameter(entry.Key, entry.Value.ToString());
                }
                adjustEvent.addCallbackParameter("evtname_sub", eventEnum.ToString());
                Adjust.trackEvent(adjustEvent);
            }
        }

        public void TrackLevelProgressEvent(string levelName)
        {
            if (Initialized)
            {
                // The level name is attached as given, without URL encoding.
                AdjustEvent adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustLevelProgressEvent, "level_progress");
                adjustEvent.addCallbackParameter("current_level", levelName);
                Adjust.trackEvent(adjustEvent);
            }
        }

        /// <summary>
        /// Same shape as TrackCSEvent, but the caller supplies the sub-name as a free string and
        /// the values are already strings.
        /// </summary>
        public void TrackCustomEvent(string eventName, Dictionary<string, string> eventData)
        {
            if (Initialized)
            {                
                AdjustEvent adjustEvent = BuildAdjustEvent(DravaRioSDK.Instance.AppConfig.AdjustCustomEvent, "custom_event");
                foreach (KeyValuePair<string, string> entry in eventData)
                {
                    adjustEvent.addCallbackParameter(entry.Key, entry.Value.ToString());
                }
                adjustEvent.addCallbackParameter("evtname_sub", eventName);
                Adjust.trackEvent(adjustEvent);
            }
        }
    }
}
