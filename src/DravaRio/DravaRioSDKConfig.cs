/*
 * Turns an encoded setup key into settings for attribution, customer support, ads and analytics,
 * and keeps them in a Unity asset. InitFromConfigKeyString decodes the key from Base64 to UTF-8
 * JSON, copies each value into a serialized private field and switches sandbox mode on. The
 * getters then expose mostly the Android variant of each setting. IsValid checks that the
 * attribution and support fields are filled, and logs the whole config through ToString when they
 * are not. LoadFromResources reads the asset back by name at run time.
 */
using UnityEngine;
using System;
using System.Text;
using com.adjust.sdk;

namespace DravaRio {
	/// <summary>
	/// Fields are private with [SerializeField] so Unity writes them into the asset while only the
	/// getters below expose them; the four tracking flags start as true.
	/// </summary>
	[Serializable]
	public class DravaRioSDKConfig : ScriptableObject {
		// ----------------------------------------
		// Private Vars/Consts
		// ----------------------------------------
		[SerializeField] private bool _trackPlayerName = true;
		[SerializeField] private bool _trackPlayerEmail = true;
		[SerializeField] private bool _sendOmniataOmAlias = true;
		[SerializeField] private bool _sendOmniataSessionStart = true;

		/// <summary>
		/// Records TPSDKVersion.version at the moment a key is decoded; no getter in this class
		/// reads it back.
		/// </summary>
		[SerializeField] private string _sdkVersionAtConfigTime;
		[SerializeField] private string _configVersion;
		[SerializeField] private string _tpApiKey;
		/// <summary>
		/// Holds the encoded key exactly as passed in, not the decoded JSON, so ConfigKey returns
		/// the original text.
		/// </summary>
		[SerializeField] private string _configurationKey;
		[SerializeField] private string _gcmSenderId;

		[SerializeField] private string _attributionSdk;

		[SerializeField] private string _adjustTokenIos;
		[SerializeField] private string _adjustTokenAndroid;

		[SerializeField] private string _adjustIosAppLaunch;
		[SerializeField] private string _adjustIosTutorialComplete;
		[SerializeField] private string _adjustIosIapBuy;
		[SerializeField] private string _adjustIosAdEvent;
		[SerializeField] private string _adjustIosCSEvent;
		[SerializeField] private string _adjustIosLevelProgressEvent;
		[SerializeField] private string _adjustIosCustomEvent;

		[SerializeField] private string _adjustAndroidAppLaunch;
		[SerializeField] private string _adjustAndroidTutorialComplete;
		[SerializeField] private string _adjustAndroidIapBuy;
		[SerializeField] private string _adjustAndroidAdEvent;
		[SerializeField] private string _adjustAndroidCSEvent;
		[SerializeField] private string _adjustAndroidLevelProgressEvent;
		[SerializeField] private string _adjustAndroidCustomEvent;

		[SerializeField] private string _hsApiKey;
		[SerializeField] private string _hsDomain;
		[SerializeField] private string _hsAndroidAppId;
		[SerializeField] private string _hsIosAppId;

		[SerializeField] private string _supersonicAppKeyAndroid;
		[SerializeField] private string _supersonicAppKeyIos;

		[SerializeField] private string _omOrg;
		[SerializeField] private string _omniataIosDevApiKey;
		[SerializeField] private string _omniataIosProdApiKey;
		[SerializeField] private string _omniataAndroidDevApiKey;
		[SerializeField] private string _omniataAndroidProdApiKey;

		/// <summary>
		/// Set to true once a key has been parsed and back to false only through SetSandboxMode; it
		/// decides which Omniata Android key OmniataApiKey returns.
		/// </summary>
		[SerializeField] private bool _sandboxMode;

		// ----------------------------------------
		// Public Vars/Consts
		// ----------------------------------------
		public enum AttributionSDKs {
			/// <summary>
			/// Known attribution SDK names; this class stores primary_sdk as a plain string and
			/// never converts it to this enum.
			/// </summary>
			ADJUST,
			APSALAR
		}

		// ----------------------------------------
		// Getters (Public)/Setters (Public)
		// ----------------------------------------
		public string ConfigVersion { get { return _configVersion;} }
		public string TpApiKey { get { return _tpApiKey;} }
		public string ConfigKey { get { return _configurationKey;} }
		public string GCMSenderId { get { return _gcmSenderId;} }

		public string AttributionSdk { get { return _attributionSdk;} }

		/// <summary>
		/// AppToken and the Adjust event getters below return the Android values; the iOS Adjust
		/// fields are read only inside this class, by IsValid and ToString.
		/// </summary>
		public string AppToken { get { return _adjustTokenAndroid;}}

		public string AdjustAppLaunchToken { get { return _adjustAndroidAppLaunch;} }
		public string AdjustTutorialComplete { get { return _adjustAndroidTutorialComplete;} }
		public string AdjustIapBuy { get { return _adjustAndroidIapBuy;}}
		public string AdjustAdEvent { get { return _adjustAndroidAdEvent;}}
		public string AdjustCSEvent { get { return _adjustAndroidCSEvent;}}
		public string AdjustLevelProgressEvent { get { return _adjustAndroidLevelProgressEvent;}}
		public string AdjustCustomEvent { get { return _adjustAndroidCustomEvent;}}

		public string HelpshiftApiKey { get { return _hsApiKey; } }
		public string HelpshiftDomain { get { return _hsDomain; } }
		public string HelpshiftAppId_CurrentPlatform { get { return _hsAndroidAppId; } }
		public string HelpShiftAppId_Android { get { return _hsAndroidAppId; } }
		public string HelpShiftAppId_Ios { get { return _hsIosAppId; } }

		/// <summary>
		/// Returns the Android key; the iOS Supersonic key appears only in ToString.
		/// </summary>
		public string SuperSonicAppKey { get { return _supersonicAppKeyAndroid; } }

		public string OmOrg { get { return _omOrg;} }
		/// <summary>
		/// Sandbox on, which every decode sets, gives android_dev_key; after SetSandboxMode(false)
		/// the same getter gives android_prod_key.
		/// </summary>
		public string OmniataApiKey { get { return SandboxMode ? _omniataAndroidDevApiKey : _omniataAndroidProdApiKey;}}

		public bool SandboxMode { get { return _sandboxMode;} }
		/// <summary>
		/// Only the four tracking flags can be changed from outside; every other setting comes from
		/// a decoded key.
		/// </summary>
		public bool TrackPlayerName { get { return _trackPlayerName;} set{ _trackPlayerName = value;} }
		public bool TrackPlayerEmail { get { return _trackPlayerEmail;} set{ _trackPlayerEmail = value;} }
		public bool SendOmniataOmAlias { get { return _sendOmniataOmAlias;} set{ _sendOmniataOmAlias = value;} }
		public bool SendOmniataSessionStart { get { return _sendOmniataSessionStart;} set{ _sendOmniataSessionStart = value;} }

		// ----------------------------------------
		// Overrides
		// ----------------------------------------
		public void InitFromConfigKeyString (string configKey) {
			// Any exception in this block ends in the catch below; fields assigned before the
			// failure keep their new values and later ones keep what they held before, so a failed
			// decode can leave a mix of old and new settings.
			try {
				// Convert.FromBase64String throws FormatException for text that is not valid
				// Base64, such as characters outside the Base64 alphabet.
				byte[] buff = Convert.FromBase64String(configKey);
				string jsonString =  Encoding.UTF8.GetString(buff, 0, buff.Length);
				// Later lines index this tree one key per bracket, following the nesting of the
				// JSON, and the (string) casts turn each leaf node into the stored text.
				JSONNode json = JSON.Parse(jsonString);

				// Force sandbox
				_sandboxMode = true;

				//--- Basic Info
				_sdkVersionAtConfigTime = TPSDKVersion.version;
				_configVersion = (string)json["config_version"];
				_tpApiKey = (string)json["tp_api_key"];
				_configurationKey = configKey;
				_gcmSenderId = (string)json["gcm_sender_id"];

				// Stored as given; nothing here checks it against AttributionSDKs, and IsValid
				// only requires it to be non-empty.
				_attributionSdk = (string)json["attribution"]["primary_sdk"];

				// ADJUST: iOS
				_adjustTokenIos = (string)json["attribution"]["adjust"]["ios"]["app_token"];
				_adjustIosAppLaunch = (string)json["attribution"]["adjust"]["ios"]["app_launch"];
				_adjustIosTutorialComplete = (string)json["attribution"]["adjust"]["ios"]["tutorial_complete"];
				_adjustIosIapBuy = (string)json["attribution"]["adjust"]["ios"]["iap_buy"];
				_adjustIosAdEvent = (string)json["attribution"]["adjust"]["ios"]["ad_event"];
				_adjustIosCSEvent = (string)json["attribution"]["adjust"]["ios"]["cs_event"] ;
				_adjustIosLevelProgressEvent = (string)json["attribution"]["adjust"]["ios"]["level_progress_event"];
				_adjustIosCustomEvent = (string)json["attribution"]["adjust"]["ios"]["custom_event"];

				// ADJUST: android
				_adjustTokenAndroid = (string)json["attribution"]["adjust"]["android"]["app_token"];
				_adjustAndroidAppLaunch = (string)json["attribution"]["adjust"]["android"]["app_launch"];
				_adjustAndroidTutorialComplete = (string)json["attribution"]["adjust"]["android"]["tutorial_complete"];
				_adjustAndroidIapBuy = (string)json["attribution"]["adjust"]["android"]["iap_buy"];
				_adjustAndroidAdEvent = (string)json["attribution"]["adjust"]["android"]["ad_event"];
				_adjustAndroidCSEvent = (string)json["attribution"]["adjust"]["android"]["cs_event"] ;
				_adjustAndroidLevelProgressEvent = (string)json["attribution"]["adjust"]["android"]["level_progress_event"];
				_adjustAndroidCustomEvent = (string)json["attribution"]["adjust"]["android"]["custom_event"];


				// One api key and domain serve both platforms, with one app id per platform;
				// IsValid requires all four.
				_hsApiKey = (string)json["customersupport"]["api_key"];
				_hsDomain = (string) json["customersupport"]["domain"];
				_hsAndroidAppId = (string)json["customersupport"] ["app_id"]["android"] ;
				_hsIosAppId = (string)json["customersupport"] ["app_id"]["ios"] ;

				// SUPERSONIC
				_supersonicAppKeyAndroid = (string)json["ads"]["supersonic"]["app_key"]["android"];
				_supersonicAppKeyIos = (string)json["ads"]["supersonic"]["app_key"]["ios"];

				// OMNIATA
				_omOrg = (string)json["analytics"]["omniata"]["org"];
				_omniataAndroidDevApiKey = (string)json["analytics"]["omniata"]["android_dev_key"];
				_omniataAndroidProdApiKey = (string)json["analytics"]["omniata"]["android_prod_key"];
				_omniataIosDevApiKey = (string)json["analytics"]["omniata"]["ios_dev_key"];
				_omniataIosProdApiKey = (string)json["analytics"]["omniata"]["ios_prod_key"];

			} catch
			{
				// The log carries no exception detail and the method returns normally, so a caller
				// learns of the failure only from the log or by checking IsValid afterwards.
				TPLogger.LogError("ConfigKey parsing failed - please check that you've entered a valid key during setup", true);
			}
		}

		/// <summary>
		/// Call after InitFromConfigKeyString, which turns sandbox mode back on and would override
		/// an earlier call.
		/// </summary>
		public void SetSandboxMode(bool sandboxModeOn) {
			_sandboxMode = sandboxModeOn;
		}

		/// <summary>
		/// Requires the attribution SDK name, both Adjust app tokens and all four customer support
		/// values to be non-empty; ads, analytics, the tp api key and the GCM sender id are not
		/// checked. Every read on an incomplete config writes a new error log containing all
		/// values.
		/// </summary>
		public bool IsValid {
			get {
				if( string.IsNullOrEmpty(AttributionSdk) ||
					   string.IsNullOrEmpty(_adjustTokenIos) || string.IsNullOrEmpty(_adjustTokenAndroid)
					|| string.IsNullOrEmpty(_hsApiKey) || string.IsNullOrEmpty(_hsDomain) 
					|| string.IsNullOrEmpty(_hsAndroidAppId) || string.IsNullOrEmpty(_hsIosAppId))
				{
					TPLogger.LogError("Config is invalid:\n" + this, true);
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Argument order must match the placeholder numbers: {0} is the iOS app token, {1}-{7} the
		/// iOS events, {8} the Android token, {9}-{15} the Android events, then attribution,
		/// support, Supersonic and Omniata up to {29}. A new line needs a placeholder and an
		/// argument in the same position, or string.Format throws FormatException once an index
		/// passes the last argument.
		/// </summary>
		public override string ToString () {
			return string.Format("adjust ios app token: {0}\n"
				+ "adjust ios app_launch: {1}\n"
				+ "adjust ios tutorial_complete: {2}\n"
				+ "adjust ios iap_buy: {3}\n"
				+ "adjust ios view_ad: {4}\n"
				+ "adjust ios cs_event: {5}\n"
				+ "adjust ios level_progress_event: {6}\n"
				+ "adjust ios custom_event: {7}\n"
				+ "adjust android app token: {8}\n"
				+ "adjust android app_launch: {9}\n"
				+ "adjust android tutorial_complete: {10}\n"
				+ "adjust android iap_buy: {11}\n"
				+ "adjust android ad_event: {12}\n"
				+ "adjust android cs_event: {13}\n"
				+ "adjust android level_progress_event: {14}\n"
				+ "adjust android custom_event: {15}\n"
				+ "attribution sdk: {16}\n"
				+ "hs api key: {17}\n"
				+ "hs domain: {18}\n"
				+ "hs app id(android): {19}\n"
				+ "hs app id(ios): {20}\n"
				+ "supersonic app key android: {21}\n"
				+ "supersonic app key ios: {22}\n"
				+ "omniata org: {23}\n" 
				+ "omniata dev api key ios: {24}\n" 
				+ "omniata prod api key ios: {25}\n" 
				+ "omniata dev api key android: {26}\n" 
				+ "omniata prod api key android: {27}\n"
				+ "tp api key: {28}\n"
				+ "gcm sender id: {29}",								_adjustTokenIos, 
				_adjustIosAppLaunch, _adjustIosTutorialComplete, _adjustIosIapBuy, _adjustIosAdEvent, _adjustIosCSEvent, _adjustIosLevelProgressEvent, _adjustIosCustomEvent, _adjustTokenAndroid,
				_adjustAndroidAppLaunch, _adjustAndroidTutorialComplete, _adjustAndroidIapBuy, _adjustAndroidAdEvent, _adjustAndroidCSEvent, _adjustAndroidLevelProgressEvent, _adjustAndroidCustomEvent,
				_attributionSdk,
				_hsApiKey, _hsDomain, _hsAndroidAppId, _hsIosAppId,
				_supersonicAppKeyAndroid, _supersonicAppKeyIos, _omOrg,
				_omniataIosDevApiKey, _omniataIosProdApiKey, _omniataAndroidDevApiKey, _omniataAndroidProdApiKey,
				_tpApiKey, _gcmSenderId);
		}

		/// <summary>
		/// Loads the asset named DravaRioSDKConfig from any Resources folder and returns null when
		/// there is no such asset of this type, so callers must handle null.
		/// </summary>
		public static DravaRioSDKConfig LoadFromResources() {
			DravaRioSDKConfig config = Resources.Load<DravaRioSDKConfig>("DravaRioSDKConfig");
			if(config == null) {
				return null;
			}
			//--- All good
			return config;
		}

	}
}
