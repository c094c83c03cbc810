/*
 * The two tracker roles of the SDK: analytics (OmniataTracker) and attribution (AdjustTracker). The facade calls
 * the trackers through these.
 */
using System.Collections.Generic;

namespace DravaRio
{
	/// <summary>
	/// Analytics role: each method reports one kind of game event, and the optional
	/// Dictionary&lt;string, string&gt; customData parameters default to null, so callers may leave
	/// them out.
	/// </summary>
	public interface IAnalyticsTracker
	{
		void AppDidLaunch(string userId);
		void TrackFtueStep(string step, int stepNumber, int ftueVersion, Dictionary<string, string> customData = null);
		void TrackFtueCompleted(Dictionary<string, string> customData);
		void TrackCSEvent(DravaRioSDK.CSEventNames eventType, Dictionary<string, string> customData = null);
		/// <summary>
		/// Amount parameters such as hcGain and scGain default to -1 and the text parameters
		/// default to empty strings, so a caller passes only what the event has.
		/// </summary>
		void TrackAdEvent(DravaRioSDK.AdEventNames action, DravaRioSDK.AdTypes adType, string locationInGame,
			string placementId = "", string adNetwork = "", string rewardName = "", string rewardId = "",
			int hcGain = -1, int scGain = -1, Dictionary<string, string> customData = null);
		void TrackGameCurrencyChange(string action, int hcGained = -1, int scGained = -1, string locationInGame = "",
			string rewardName = "", string rewardId = "", Dictionary<string, string> customData = null);
		/// <summary>
		/// Here status is an int, while IAttributionTracker.TrackIAP takes it as a string, so one
		/// purchase sent to both roles needs a conversion.
		/// </summary>
		void TrackIAP(DravaRioSDK.IapTrackingMode trackingType, float localRevAmount, string currencyIsoCode,
			string sku, int status, string receiptData, string transactionId, float usdRevAmount = 0.0f,
			string storeCountry = "", string locationInGame = "", int hcGained = -1, int scGained = -1,
			Dictionary<string, string> customData = null);
		void TrackConnect(DravaRioSDK.ConnectedNetworks network, string rewardName, string rewardId, string action = "",
			int hcGain = -1, int scGain = -1, Dictionary<string, string> customData = null);
		void TrackClaimedReward(string rewardType, string itemName, string rewardName, int rewardId,
			int energyGained = -1, int consecutiveDays = -1, Dictionary<string, string> customData = null);
		float TrackIapStore(DravaRioSDK.IapStoreActions action, string locationInGame, Dictionary<string, string> customData = null);
		void TrackCustomEvent(string eventName, Dictionary<string, string> customData);
	}

	/// <summary>
	/// Attribution role: a narrower set of events, with no customData on the launch, IAP or ad
	/// calls; its CS event data maps to object values rather than strings.
	/// </summary>
	public interface IAttributionTracker
	{
		void Initialize();
		void TrackAppLaunch();
		void TrackTutorialComplete();
		void TrackIAP(DravaRioSDK.IapTrackingMode trackingType, float localRevAmount, string currencyIsoCode, string sku,
			string status, string receiptData, string transactionId, float usdRevAmount = 0f, string storeCountry = "");
		void TrackAdEvent(DravaRioSDK.AdEventNames eventEnum, DravaRioSDK.AdTypes adType, string adLocation);
		/// <summary>
		/// eventData here is Dictionary&lt;string, object&gt;, unlike the string-valued
		/// dictionaries of every other custom data parameter in both interfaces.
		/// </summary>
		void TrackCSEvent(DravaRioSDK.CSEventNames eventEnum, Dictionary<string, object> eventData);
		void TrackLevelProgressEvent(string levelName);
		void TrackCustomEvent(string eventName, Dictionary<string, string> eventData);
	}
}
