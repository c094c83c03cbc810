/*
 * The facade every caller of the company SDK goes through: one persistent object "DravaRioSDK", made on first use
 * of Instance. Initialize loads the config (the asset, filled from the Base64 key in Resources/DravaRioSDKConfig
 * when empty), reads the device info, starts Adjust (attribution) and Omniata (analytics), and registers the device
 * with the SDK collector; the answer fires OnDeviceRegistrationComplete. Track calls fan out to both trackers.
 * Profile edits go into the Omniata player profile and are saved at once. Purchases run through Unity IAP and,
 * when asked, the Adjust purchase verification; bought receipts are uploaded and tracked. Ads, Helpshift, the
 * Android side and channel data (an Omniata channel over HTTP) report back through the static events and callbacks;
 * native and Helpshift answers arrive as messages to this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ads;
using com.adjust.sdk.purchase;
using NativeJSON;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Experimental.Networking;
using UnityEngine.Purchasing;

namespace DravaRio
{
	/// <summary>
	/// Implements IStoreListener and IAdListener, so Unity IAP and the ad network report straight
	/// to this component. Per-session state sits in the instance fields below. The events, the
	/// metadata map and the support tag set are static, so they are shared with code that never
	/// touches Instance.
	/// </summary>
	public class DravaRioSDK : MonoBehaviour, IStoreListener, IAdListener
	{
		/// <summary>
		/// alertToRateAppAction parses the help desk's answer into these names without regard to
		/// case; Fail also stands for any answer it cannot parse.
		/// </summary>
		public enum AppReviewResponses { Success, Feedback, Close, Fail }
		public enum ConnectedNetworks { Facebook }
		/// <summary>
		/// Open is the callers' name for Enter; the analytics tracker times a store visit from Enter.
		/// </summary>
		public enum IapStoreActions { Enter, Open, Close }
		/// <summary>
		/// ProcessPurchase and OnPurchaseVerified use SuccessWithAutoDetermineTestMode for a good
		/// purchase and VerificationFailed when Adjust rejects it or returns no info; Success is
		/// only passed on by callers of TrackIAP.
		/// </summary>
		public enum IapTrackingMode { Success, SuccessWithAutoDetermineTestMode, VerificationFailed }
		public enum AdEventNames { Shown, Rewarded }
		public enum AdTypes { RewardedVideo, Interstitial }
		public enum CSEventNames { FaqShown, SessionBegan, SessionEnded }

		/// <summary>
		/// Device registration posts its JSON body here with the config's TpApiKey as the x-api-key
		/// header.
		/// </summary>
		const string RegistrationEndpoint = "https://collector.example/devices";
		/// <summary>
		/// Filled by FetchChannel: {0} the Omniata org, {1} the escaped API key, {2} the escaped
		/// user id, {3} the channel number.
		/// </summary>
		const string ChannelEndpoint = "https://{0}.omniata.example/channel?api_key={1}&uid={2}&channel_id={3}";
		/// <summary>
		/// The PlayerPrefs key under which Profile and SaveProfile keep the player profile as JSON.
		/// </summary>
		const string ProfileKey = "tp.omniata.playerprofile";
		/// <summary>
		/// Passed to the analytics tracker as the network name of every ad event in TrackAd.
		/// </summary>
		const string AdNetworkName = "supersonic";

		/// <summary>
		/// These events are static, so a handler can be attached before Instance exists. A handler
		/// stays attached until it is removed; each raise checks for null, so having no subscribers
		/// is allowed.
		/// </summary>
		public static event Action<int> OnCsNotificationCountReceived;
		public static event Action<string> OnCsSessionBegan;
		public static event Action<string> OnCsSessionEnded;
		public static event Action<string> OnAndroidGcmRegistrationIdRetrieved;
		public static event Action<string> OnPushNotificationDataReceived;
		public static event Action<List<AndroidPermissionRequestResult>> OnAndroidPermissionCallback;
		public static event Action<RegistrationResponse> OnDeviceRegistrationComplete;
		public static event Action<string> OnDeeplinkData;
		public static event Action<string> OnDeferredDeeplinkData;

		/// <summary>
		/// Raised from the IAdListener methods near the end of the class, mostly one-to-one with
		/// the network's callbacks.
		/// </summary>
		public static event Action OnRewaredVideoAdInitSuccess;
		public static event Action<AdsError> OnRewaredVideoAdInitFailure;
		public static event Action OnRewardedVideoAdOpened;
		public static event Action OnRewardedVideoAdClosed;
		public static event Action<bool> OnRewardedVideoAdAvailabilityChange;
		public static event Action<AdsPlacement> OnRewardedVideoAdReward;
		public static event Action OnRewardedVideoAdStart;
		public static event Action OnRewardedVideoAdEnd;
		public static event Action OnInterstitialAdInitSuccess;
		public static event Action<AdsError> OnInterstitialAdInitFailed;
		public static event Action OnInterstitialAdReady;
		public static event Action<AdsError> OnInterstitialAdLoadFailed;
		public static event Action OnInterstitialAdShowSuccess;
		public static event Action<AdsError> OnInterstitialAdShowFailed;
		public static event Action OnInterstitialAdClick;
		public static event Action OnInterstitialAdOpen;
		public static event Action OnInterstitialAdClose;

		/// <summary>
		/// Raised from the IStoreListener methods and from the Adjust verification callback in the
		/// purchasing region.
		/// </summary>
		public static event Action<IStoreController> OnPurchasingInitialized;
		public static event Action<string> OnPurchasingInitializeFailure;
		public static event Action<PurchaseEventArgs> OnProductPurchaseSuccess;
		public static event Action<Product, string> OnProductPurchaseFailed;
		public static event Action<ADJPVerificationInfo, Product> OnPurchaseVerificationComplete;

		/// <summary>
		/// Set by Instance or by Awake, whichever runs first.
		/// </summary>
		static DravaRioSDK _instance;
		/// <summary>
		/// Null until IsFirstLaunch is first read; after that it caches the answer for the session.
		/// </summary>
		static bool? _isFirstLaunch;
		/// <summary>
		/// Mirrors the tags already sent to the help desk, so Add/RemoveCustomerSupportTags only
		/// forward real changes.
		/// </summary>
		static readonly HashSet<string> _supportTags = new HashSet<string>();

		/// <summary>
		/// Null until Initialize succeeds. Most public methods treat a null value as "not started"
		/// and do nothing.
		/// </summary>
		IAnalyticsTracker _analytics;
		IAttributionTracker _attribution;
		/// <summary>
		/// Created in Initialize. Before that, the customer-support methods return false or do
		/// nothing.
		/// </summary>
		CustomerSupportManager _support;
		/// <summary>
		/// Added as a component in Initialize. OnAdvertisingIdReady relies on it, so it must exist
		/// before Adjust starts.
		/// </summary>
		TPBackgroundWorker _worker;
		/// <summary>
		/// Holds the profile loaded from PlayerPrefs until the analytics tracker owns one; see
		/// Profile.
		/// </summary>
		PlayerProfile _profile;
		string _firstName, _lastName, _email;
		/// <summary>
		/// Set by OnInitialized; while it is null, purchasing is unavailable.
		/// </summary>
		IStoreController _store;
		/// <summary>
		/// Both flags are read later by callbacks: ProcessPurchase reads the first and
		/// OnInterstitialInitSuccess reads the second.
		/// </summary>
		bool _verifyPurchases, _loadInterstitialOnInit;
		/// <summary>
		/// Each of these callbacks is one-shot. The answer handler clears it before invoking it,
		/// and a new dialog replaces a pending one.
		/// </summary>
		Action<AppReviewResponses> _reviewCallback;
		Action _alertYes, _alertNo;

		public static DravaRioSDK Instance
		{
			get
			{
				// On first use this creates a GameObject kept across scene loads. AddComponent
				// runs Awake, which already sets _instance, and the assignment below sets it again
				// to the same component.
				if (_instance == null)
				{
					var go = new GameObject("DravaRioSDK");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<DravaRioSDK>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Read once per session: the stored marker answers true only to its first reader, and several parts of the
		/// SDK ask.
		/// </summary>
		public static bool IsFirstLaunch
		{
			get
			{
				// TPLocalData answers true only to its first reader, so the value is cached here
				// and every later reader in the session gets the same answer.
				if (_isFirstLaunch == null) _isFirstLaunch = TPLocalData.IsFirstLaunch;
				return _isFirstLaunch.Value;
			}
		}

		/// <summary>
		/// Shared key/value data about the player, handed to the help desk in ShowCustomerSupport.
		/// A key set to null is removed rather than stored.
		/// </summary>
		public static Dictionary<string, string> PlayerMetaData { get; } = new Dictionary<string, string>();

		public DravaRioSDKConfig AppConfig { get; private set; }
		/// <summary>
		/// False before Initialize has loaded a config.
		/// </summary>
		public bool SandboxMode { get { return AppConfig != null && AppConfig.SandboxMode; } }
		public string Tpdid { get { return TPLocalData.Tpdid; } }
		/// <summary>
		/// Persisted by RegisterDevice from the collector's test_device answer; otherwise it keeps
		/// the earlier stored value.
		/// </summary>
		public bool IsTestDevice { get { return TPLocalData.HasPersistedTestDeviceFlag; } }
		public byte[] IosPushToken { get; private set; }
		public string GcmRegistrationId { get; private set; }
		/// <summary>
		/// These ids read through Profile, so reading one before Initialize loads the saved profile
		/// from PlayerPrefs.
		/// </summary>
		public string FacebookId { get { return Profile.FbId; } }
		public string GooglePlayId { get { return Profile.GoogleplayId; } }
		public string GamecenterId { get { return Profile.GamecenterId; } }
		/// <summary>
		/// True only after Unity IAP has called OnInitialized.
		/// </summary>
		public bool PuchasingAvailable { get { return _store != null; } }

		string _playerId;
		public string PlayerID
		{
			get { return _playerId; }
			// Also records the id as player_userid metadata, where null removes it, and passes it
			// to the help desk once that exists.
			set
			{
				_playerId = value;
				AddPlayerMetadata("player_userid", value);
				if (_support != null) _support.SetPlayerID(value);
			}
		}

		/// <summary>
		/// Setting either name part rewrites both profile name fields from the current pair and
		/// saves them.
		/// </summary>
		public string PlayerFirstName { set { _firstName = value; SetName(); } }
		public string PlayerLastName { set { _lastName = value; SetName(); } }
		/// <summary>
		/// A missing part counts as empty and the result is trimmed. With only a first name set,
		/// this gives the first name without a trailing space, and with neither set it gives an
		/// empty string.
		/// </summary>
		public string PlayerFullName { get { return ((_firstName ?? "") + " " + (_lastName ?? "")).Trim(); } }

		public string PlayerEmail
		{
			get { return _email; }
			set
			{
				_email = value;
				// With no config loaded yet, the email is written to the profile as if tracking
				// were allowed. A loaded config can turn this off with TrackPlayerEmail.
				if (AppConfig == null || AppConfig.TrackPlayerEmail)
				{
					Profile.Email = value;
					SaveProfile();
				}
				if (_support != null) _support.SetPlayerNameAndEmail(PlayerFullName, _email);
			}
		}

		/// <summary>
		/// Falls back to the install key until registration has stored a tpdid, so a first launch
		/// still has an id for Omniata and channel requests.
		/// </summary>
		string UserId { get { return string.IsNullOrEmpty(Tpdid) ? TPDeviceInfo.InstallKey : Tpdid; } }

		void Awake()
		{
			// Covers a component added by other means. If _instance is already set, this component
			// is left unregistered.
			if (_instance == null) _instance = this;
		}

		public void Initialize()
		{
			// _analytics serves as the "started" marker. A run that fails on the config leaves it
			// null, so a later call tries again.
			if (_analytics != null)
			{
				TPLogger.Log("DravaRioSDK already initialized", true);
				return;
			}
			AppConfig = DravaRioSDKConfig.LoadFromResources();
			// An asset with no key is filled from the Base64 text asset of the same name. The text
			// is trimmed first, so trailing newlines are not part of the key.
			if (AppConfig != null && string.IsNullOrEmpty(AppConfig.ConfigKey))
			{
				var key = Resources.Load<TextAsset>("DravaRioSDKConfig");
				if (key != null) AppConfig.InitFromConfigKeyString(key.text.Trim());
			}
			if (AppConfig == null || !AppConfig.IsValid)
			{
				TPLogger.LogError("No valid DravaRioSDKConfig in Resources; the SDK is not started", true);
				return;
			}
			// Verbose logging is on only in sandbox mode.
			TPLogger.Verbose = SandboxMode;
			TPDeviceInfo.SetDeviceInfo();
			// Created before Adjust, because the advertising-id callback marshals onto the main
			// thread through this worker.
			_worker = gameObject.AddComponent<TPBackgroundWorker>();
			_support = new CustomerSupportManager();

			// The only subscription to the static deferred-deeplink event. It is attached before
			// the attribution tracker starts, and the guard above stops a second Initialize from
			// adding it again.
			AdjustTracker.OnDeferredDeeplinkData += data => { if (OnDeferredDeeplinkData != null) OnDeferredDeeplinkData(data); };
			_attribution = new AdjustTracker(OnAdvertisingIdReady);
			_attribution.Initialize();
			_attribution.TrackAppLaunch();

			// Assigned before the line below reads Profile, so that getter hands the saved profile
			// to this tracker before AppDidLaunch sends anything.
			_analytics = new OmniataTracker();
			AddPlayerMetadata(Profile.ToDictionary());
			_analytics.AppDidLaunch(UserId);

			// Each native call is wrapped in Native, so a missing or failing plugin is logged and
			// device registration still starts.
			Native(NativeUtils.UnityIsReady);
			Native(() => NativeUtils.TrackingIsReady());
			if (!string.IsNullOrEmpty(AppConfig.GCMSenderId)) Native(() => NativeUtils.RegisterWithGcm(AppConfig.GCMSenderId));
			StartCoroutine(RegisterDevice());
		}

		/// <summary>
		/// Adjust may hand the advertising id over on another thread; the worker brings it back to the main thread.
		/// </summary>
		void OnAdvertisingIdReady(string advertisingId)
		{
			// Until the id arrives, PlayerMetaData simply has no advertising_id key.
			_worker.ExecuteInMainThread(() => AddPlayerMetadata("advertising_id", advertisingId));
		}

		/// <summary>
		/// Posts the device ids to the collector. A new tpdid and the test-device flag are kept; on failure the
		/// stored ones are reported with the error, so tracking still starts.
		/// </summary>
		IEnumerator RegisterDevice()
		{
			// Measured in unscaled real time, so the reported duration in seconds includes the
			// network wait even if the game is paused.
			float start = Time.realtimeSinceStartup;
			var body = new Dictionary<string, string>
			{
				{ "tpdid", Tpdid }, { "install_key", TPDeviceInfo.InstallKey }, { "gaid", TPDeviceInfo.Gaid },
				{ "android_id", TPDeviceInfo.AndroidId }, { "game", TPDeviceInfo.BundleId },
				{ "game_version", TPDeviceInfo.GameVersion }, { "platform", "android" }, { "sdk_version", TPSDKVersion.version }
			};
			WWWForm form = new WWWForm();
			// The form only sets up a POST. Its upload handler is replaced below by the raw JSON
			// body.
			form.AddField("placeholder", "none");
			RegistrationResponse response = null;
			string error = null;
			using (UnityWebRequest request = UnityWebRequest.Post(RegistrationEndpoint, form))
			{
				request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
				request.SetRequestHeader("x-api-key", AppConfig.TpApiKey);
				yield return request.Send();
				try
				{
					// Parsing is tried even when the request failed. A parse error is only kept if
					// no transport or HTTP error replaces it below.
					response = JsonConvert.DeserializeObject<RegistrationResponse>(request.downloadHandler.text);
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				if (request.isError) error = request.error;
				else if (request.responseCode != 200) error = "HTTP " + request.responseCode;
			}
			// Success needs all four conditions: no local error, a parsed answer, no error text
			// from the server, and a non-empty tpdid. Only then are the new id and the test flag
			// stored.
			if (error == null && response != null && string.IsNullOrEmpty(response.error) && !string.IsNullOrEmpty(response.tpdid))
			{
				TPLocalData.Tpdid = response.tpdid;
				TPLocalData.HasPersistedTestDeviceFlag = response.test_device;
			}
			else
			{
				// The server's own error text wins; otherwise the local error is used, otherwise
				// "no tpdid". For example, HTTP 500 with {"error":"bad key"} reports "bad key",
				// while an HTTP 200 body without a tpdid reports "no tpdid".
				error = response != null && !string.IsNullOrEmpty(response.error) ? response.error : error ?? "no tpdid";
				TPLogger.LogWarning("Device registration failed: " + error, true);
				// Listeners get a response in both cases; on failure it carries the stored tpdid
				// and flag, which may be empty on a first launch.
				response = new RegistrationResponse { tpdid = Tpdid, test_device = IsTestDevice, error = error };
			}
			response.duration = Time.realtimeSinceStartup - start;
			// Raised once per Initialize, whether registration succeeded or failed.
			if (OnDeviceRegistrationComplete != null) OnDeviceRegistrationComplete(response);
		}

		static void Native(Action call)
		{
			try
			{
				// Any exception is logged and swallowed; callers get no signal that the call
				// failed.
				call();
			}
			catch (Exception e)
			{
				TPLogger.LogError("Native call failed: " + e.Message, true);
			}
		}

		static T CallSupport<T>(string method, params object[] args)
		{
			using (var support = new AndroidJavaClass("com.dravario.unitytools.UnitySupport"))
			using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The current activity is always put first. For example, ("checkPermission", p)
				// calls checkPermission(activity, p) on the Java support class.
				var all = new object[args.Length + 1];
				all[0] = activity;
				args.CopyTo(all, 1);
				// The using blocks release the Java class and activity references after the call.
				return support.CallStatic<T>(method, all);
			}
		}

		#region Player profile and metadata
		/// <summary>
		/// The analytics tracker's profile once it has one; before that the saved profile, handed to the tracker at
		/// Initialize so that its events (TrackConnect) never meet a missing profile before registration.
		/// </summary>
		PlayerProfile Profile
		{
			get
			{
				var omniata = _analytics as OmniataTracker;
				// Once the tracker has its own profile, that one is used and _profile is no longer
				// read.
				if (omniata != null && omniata.playerProfile != null) return omniata.playerProfile;
				if (_profile == null)
				{
					string json = PlayerPrefs.GetString(ProfileKey, string.Empty);
					// With no saved JSON, a fresh profile is used. Custom properties are stored
					// separately and are read in either case.
					_profile = string.IsNullOrEmpty(json) ? new PlayerProfile() : JsonUtility.FromJson<PlayerProfile>(json);
					_profile.ReadPersistedCustomProfileProps();
				}
				// Hands the loaded profile to the tracker the first time this getter runs after
				// _analytics exists.
				if (omniata != null) omniata.playerProfile = _profile;
				return _profile;
			}
		}

		void SaveProfile()
		{
			PlayerPrefs.SetString(ProfileKey, JsonUtility.ToJson(Profile));
			// Every save also copies the profile fields into PlayerMetaData; fields that are null
			// remove their keys.
			AddPlayerMetadata(Profile.ToDictionary());
		}

		void SetName()
		{
			// With no config loaded, names are stored as if tracking were allowed. TrackPlayerName
			// in the config can turn this off.
			if (AppConfig == null || AppConfig.TrackPlayerName)
			{
				Profile.FirstName = _firstName;
				Profile.LastName = _lastName;
				SaveProfile();
			}
			if (_support != null) _support.SetPlayerNameAndEmail(PlayerFullName, _email);
		}

		public void SetPlayerProfileProperty(PlayerProfile.Properties property, string value)
		{
			PlayerProfile profile = Profile;
			switch (property)
			{
				case PlayerProfile.Properties.InGameName: profile.PlayerName = value; break;
				case PlayerProfile.Properties.Dob: profile.Dob = value; break;
				// A value that is not a whole number stores -1 rather than keeping the old age.
				case PlayerProfile.Properties.Age: if (!int.TryParse(value, out profile.Age)) profile.Age = -1; break;
				// The parse ignores case. If it fails, TryParse writes the enum's zero value into
				// Gender.
				case PlayerProfile.Properties.Gender: Enum.TryParse(value, true, out profile.Gender); break;
				case PlayerProfile.Properties.Country: profile.Country = value; break;
				case PlayerProfile.Properties.City: profile.City = value; break;
				case PlayerProfile.Properties.LanguageCode: profile.LanguageCode = value; break;
				case PlayerProfile.Properties.GamecenterId: profile.GamecenterId = value; break;
				case PlayerProfile.Properties.GoogleplayId: profile.GoogleplayId = value; break;
				case PlayerProfile.Properties.FacebookId: profile.FbId = value; break;
			}
			// Saved after any property, including one the switch does not handle.
			SaveProfile();
		}

		public void SetPlayerProfileAge(int age)
		{
			Profile.Age = age;
			SaveProfile();
		}

		public void SetPlayerProfileGender(PlayerProfile.PlayerGenders gender)
		{
			Profile.Gender = gender;
			SaveProfile();
		}

		public void SetCustomPlayerProfileProperty(string name, string value)
		{
			// Unchanged values are skipped. A change is persisted through the profile's own
			// custom-property store, not through SaveProfile.
			if (Profile.HasPropertyChangedValue(name, value))
			{
				Profile.AddCustomProperty(name, value);
				Profile.PersistCustomProfileProps();
			}
		}

		public void RemoveCustomPlayerProfileProperty(string name)
		{
			Profile.RemoveCustomProperty(name);
		}

		/// <summary>
		/// A null value removes the key, so unset profile fields do not reach the trackers or the help desk.
		/// </summary>
		public static void AddPlayerMetadata(string key, string value)
		{
			if (value == null) PlayerMetaData.Remove(key);
			else PlayerMetaData[key] = value;
		}

		public static void AddPlayerMetadata(Dictionary<string, string> metadata)
		{
			// A null dictionary throws here. Null values inside the dictionary remove their keys,
			// as in the single-key form.
			foreach (var pair in metadata) AddPlayerMetadata(pair.Key, pair.Value);
		}
		#endregion

		#region Tracking
		public void TrackFtueStep(string step, int stepNumber, int ftueVersion, Dictionary<string, string> customData = null)
		{
			if (_analytics != null) _analytics.TrackFtueStep(step, stepNumber, ftueVersion, customData);
		}

		public void TrackFtueCompleted(Dictionary<string, string> customData = null)
		{
			AddPlayerMetadata("ftue_completed", "true");
			// ftue_completed is recorded in metadata even before Initialize; the tracker calls
			// need it to have run.
			if (_analytics == null) return;
			_attribution.TrackTutorialComplete();
			_analytics.TrackFtueCompleted(customData);
		}

		public void TrackConnect(ConnectedNetworks network, string rewardName, string rewardId, string action = "",
			int hcGain = -1, int scGain = -1, Dictionary<string, string> customData = null)
		{
			if (_analytics != null) _analytics.TrackConnect(network, rewardName, rewardId, action, hcGain, scGain, customData);
		}

		public void TrackClaimedReward(string rewardType, string itemName, string rewardName, int rewardId,
			int energyGained = -1, int consecutiveDays = -1, Dictionary<string, string> customData = null)
		{
			if (_analytics != null) _analytics.TrackClaimedReward(rewardType, itemName, rewardName, rewardId, energyGained, consecutiveDays, customData);
		}

		public float TrackIapStore(IapStoreActions action, string locationInGame)
		{
			// Returns -1 when the SDK has not started; otherwise it returns whatever the analytics
			// tracker reports for the action.
			if (_analytics == null) return -1f;
			return _analytics.TrackIapStore(action == IapStoreActions.Open ? IapStoreActions.Enter : action, locationInGame);
		}

		/// <summary>
		/// Adjust gets its own copy: Omniata adds its shared properties to the dictionary it is given.
		/// </summary>
		public void TrackCustomEvent(string eventName, Dictionary<string, string> customData)
		{
			if (_analytics == null) return;
			// A null map becomes an empty one, so both trackers always receive a dictionary.
			var data = customData ?? new Dictionary<string, string>();
			_attribution.TrackCustomEvent(eventName, new Dictionary<string, string>(data));
			_analytics.TrackCustomEvent(eventName, data);
		}

		public void TrackGameProgression(string level)
		{
			// Stored locally, in metadata and in the profile even before Initialize. Only Adjust
			// is told, and only once it exists.
			TPLocalData.CurrentLevel = level;
			AddPlayerMetadata("game_progression", level);
			Profile.MaxLevelReached = level;
			SaveProfile();
			if (_attribution != null) _attribution.TrackLevelProgressEvent(level);
		}

		public void TrackIAP(IapTrackingMode trackingMode, float localRevAmount, string currencyIsoCode, string sku,
			int status, string receiptData, string transactionId, float usdRevAmount = 0f, string storeCountry = "")
		{
			if (_analytics == null) return;
			// Adjust takes the status as text, so 1 becomes "1"; Omniata keeps the number.
			_attribution.TrackIAP(trackingMode, localRevAmount, currencyIsoCode, sku, status.ToString(), receiptData, transactionId, usdRevAmount, storeCountry);
			_analytics.TrackIAP(trackingMode, localRevAmount, currencyIsoCode, sku, status, receiptData, transactionId, usdRevAmount, storeCountry);
		}

		public void TrackGameCurrencyChange(string action, int hcGained, int scGained, string locationInGame,
			string rewardName, string rewardId)
		{
			if (_analytics != null) _analytics.TrackGameCurrencyChange(action, hcGained, scGained, locationInGame, rewardName, rewardId);
		}

		void TrackAd(AdEventNames name, AdTypes type, string placement, string rewardName)
		{
			if (_analytics == null) return;
			_attribution.TrackAdEvent(name, type, placement);
			// The placement is passed twice, filling two of the analytics tracker's fields with
			// the same value.
			_analytics.TrackAdEvent(name, type, placement, placement, AdNetworkName, rewardName);
		}

		void TrackSupport(CSEventNames name)
		{
			if (_analytics == null) return;
			_attribution.TrackCSEvent(name, new Dictionary<string, object>());
			_analytics.TrackCSEvent(name);
		}
		#endregion

		#region Customer support
		public bool PrepareCustomerSupport()
		{
			if (_support == null) return false;
			// Helpshift is installed lazily on the first call; the result says whether it is
			// installed now.
			if (!_support.Installed) _support.InstallHelpshift();
			return _support.Installed;
		}

		public bool ShowCustomerSupport()
		{
			if (_support == null) return false;
			TrackSupport(CSEventNames.FaqShown);
			// The FAQ event is tracked before the help view opens, whatever ShowHelp returns.
			return _support.ShowHelp(PlayerMetaData);
		}

		public void RequestCustomerSupportNotificationCount()
		{
			if (_support != null) _support.GetNotificationCount();
		}

		public void ShowAppRatingDialog(string reviewUrl, Action<AppReviewResponses> onResponse)
		{
			if (_support == null) return;
			// A second dialog before an answer replaces the first callback, so only the latest
			// caller is answered.
			_reviewCallback = onResponse;
			_support.ShowAppRatingDialog(reviewUrl);
		}

		/// <summary>
		/// Each tag is passed to the help desk once, however often a caller adds it.
		/// </summary>
		public static void AddCustomerSupportTags(List<string> tags)
		{
			// HashSet.Add serves as the filter, so only tags new to the set pass. With {"vip"}
			// stored, ["vip","new","new"] sends only ["new"].
			var added = tags.FindAll(_supportTags.Add);
			if (added.Count > 0) CustomerSupportManager.AddPlayerTags(added);
		}

		public static void RemoveCustomerSupportTags(List<string> tags)
		{
			// Only tags that were in the set are sent for removal; unknown tags are ignored.
			var removed = tags.FindAll(_supportTags.Remove);
			if (removed.Count > 0) CustomerSupportManager.RemovePlayerTags(removed);
		}

		/// <summary>
		/// Called by message name from the help desk side, so the method name must stay as is. Text
		/// that is not a number reports 0.
		/// </summary>
		void didReceiveNotificationCount(string count)
		{
			int notificationCount;
			int.TryParse(count, out notificationCount);
			if (OnCsNotificationCountReceived != null) OnCsNotificationCountReceived(notificationCount);
		}

		/// <summary>
		/// Session start and end are tracked on both trackers before the game's listeners are told.
		/// </summary>
		void helpshiftSessionHasBegun(string message)
		{
			TrackSupport(CSEventNames.SessionBegan);
			if (OnCsSessionBegan != null) OnCsSessionBegan(message);
		}

		void helpshiftSessionHasEnded(string message)
		{
			TrackSupport(CSEventNames.SessionEnded);
			if (OnCsSessionEnded != null) OnCsSessionEnded(message);
		}

		void alertToRateAppAction(string action)
		{
			AppReviewResponses response;
			if (!Enum.TryParse(action, true, out response)) response = AppReviewResponses.Fail;
			// The callback is cleared before it runs, so it fires once, and a new dialog opened
			// from inside it keeps its own callback.
			var callback = _reviewCallback;
			_reviewCallback = null;
			if (callback != null) callback(response);
		}
		#endregion

		#region Android and native
		public void UploadReceipt(string transactionId, string receipt)
		{
			// Also called for every processed purchase, with the product's transaction id and
			// receipt.
			ReceiptUploader.PostReceipt(this, transactionId, receipt);
		}

		public AndroidPermissionStatusResponse GetAndroidPermissionStatus(string permission)
		{
			try
			{
				// Here 0 from the Java side counts as granted and any other number as denied; a
				// failed Java call returns Error instead.
				return CallSupport<int>("checkPermission", permission) == 0 ? AndroidPermissionStatusResponse.Success : AndroidPermissionStatusResponse.Denied;
			}
			catch (Exception e)
			{
				TPLogger.LogError("Permission status failed: " + e.Message, true);
				return AndroidPermissionStatusResponse.Error;
			}
		}

		/// <summary>
		/// The Java side answers with a JSON array of {permission, status, neverAskAgain}, one per permission.
		/// </summary>
		public void RequestAndroidPermissions(string[] permissions)
		{
			var results = new List<AndroidPermissionRequestResult>();
			try
			{
				// Permissions go to Java as a JSON array of strings; each returned object becomes
				// one result.
				foreach (JObject answer in JArray.Parse(CallSupport<string>("requestPermissions", JsonConvert.SerializeObject(permissions))))
				{
					int raw = (int)answer["status"];
					results.Add(new AndroidPermissionRequestResult
					{
						Permission = (string)answer["permission"],
						RawStatus = raw,
						Status = raw == 0 ? AndroidPermissionStatus.Granted : AndroidPermissionStatus.Denied,
						NeverAskAgain = (bool?)answer["neverAskAgain"] ?? false
					});
				}
			}
			catch (Exception e)
			{
				// A failed call or a malformed answer raises no callback at all, not even an empty
				// list.
				TPLogger.LogError("Permission request failed: " + e.Message, true);
				return;
			}
			if (OnAndroidPermissionCallback != null) OnAndroidPermissionCallback(results);
		}

		public void GotoAndroidAppSettings()
		{
			// The boolean result of the Java call is discarded.
			Native(() => CallSupport<bool>("openAppSettings"));
		}

		public void ScheduleLocalNotification(string title, string message, int delayInSeconds, string soundResource = null)
		{
			// The custom sound is set first, so it applies to the notification scheduled next.
			if (!string.IsNullOrEmpty(soundResource)) Native(() => NativeUtils.SetCustomPushNotificationSoundResource(soundResource));
			Native(() => NativeUtils.ScheduleLocalNotification(title, message, delayInSeconds));
		}

		public void ClearAllLocalNotifications()
		{
			Native(NativeUtils.ClearAllLocalNotifications);
		}

		public void SetCustomPushNotificationIcon(string resourceName)
		{
			Native(() => NativeUtils.SetCustomPushNotificationIconResource(resourceName));
		}

		public void ShowNativeAlert(string title, string message, string yes, string no, Action onYes, Action onNo)
		{
			_alertYes = onYes;
			_alertNo = onNo;
			// The native dialog answers by sending OnNativeAlertButton to this object's name, so
			// the object name and the method name must both stay.
			Native(() => NativeUtils.ShowNativeAlert(new DialogConfig
			{
				title = title, message = message, positiveButton = yes, negativeButton = no,
				callbackObject = gameObject.name, callbackMethod = "OnNativeAlertButton"
			}));
		}

		void OnNativeAlertButton(string button)
		{
			// Only "positive" picks the yes action; any other button text runs the no action. Both
			// are cleared before either runs.
			var callback = button == "positive" ? _alertYes : _alertNo;
			_alertYes = _alertNo = null;
			if (callback != null) callback();
		}

		void OnGcmRegistrationId(string registrationId)
		{
			// Stored as well as broadcast, so late readers can use the GcmRegistrationId property.
			GcmRegistrationId = registrationId;
			if (OnAndroidGcmRegistrationIdRetrieved != null) OnAndroidGcmRegistrationIdRetrieved(registrationId);
		}

		void OnPushNotificationData(string json)
		{
			if (OnPushNotificationDataReceived != null) OnPushNotificationDataReceived(json);
		}

		void OnDeeplink(string url)
		{
			if (OnDeeplinkData != null) OnDeeplinkData(url);
		}

		/// <summary>
		/// Loads an Omniata content channel from the org's channel host; the callback gets the body, or null when it
		/// cannot be loaded.
		/// </summary>
		public void GetChannelData(int channelId, Action<string> onData)
		{
			if (_analytics == null)
			{
				TPLogger.LogError("Channel data requested before Initialize", true);
				// Before Initialize, the callback is answered at once with null instead of
				// starting a request.
				if (onData != null) onData(null);
				return;
			}
			StartCoroutine(FetchChannel(channelId, onData));
		}

		IEnumerator FetchChannel(int channelId, Action<string> onData)
		{
			string url = string.Format(ChannelEndpoint, AppConfig.OmOrg, WWW.EscapeURL(AppConfig.OmniataApiKey), WWW.EscapeURL(UserId), channelId);
			string data = null;
			using (UnityWebRequest request = UnityWebRequest.Get(url))
			{
				yield return request.Send();
				// Any transport error or non-200 status leaves data null; the callback still runs
				// once either way.
				if (request.isError || request.responseCode != 200)
					TPLogger.LogWarning("Channel " + channelId + " failed: " + (request.isError ? request.error : "HTTP " + request.responseCode), true);
				else
					data = request.downloadHandler.text;
			}
			if (onData != null) onData(data);
		}
		#endregion

		#region Ads
		/// <summary>
		/// Null until a config is loaded, so ad initialisation before Initialize passes a null key.
		/// </summary>
		string AdAppKey { get { return AppConfig != null ? AppConfig.SuperSonicAppKey : null; } }

		public void InitRewardedVideoAd(string userId)
		{
			// The listener is set on each init, so either ad type can be initialised first.
			AdNetwork.SetListener(this);
			AdNetwork.InitRewardedVideo(AdAppKey, userId);
		}

		public bool ShowRewardedVideoAd()
		{
			// Returns false without showing anything when the network has no video ready.
			if (!AdNetwork.IsRewardedVideoAvailable()) return false;
			AdNetwork.ShowRewardedVideo();
			return true;
		}

		public void InitInterstialAd(string userId, bool loadAfterInit)
		{
			_loadInterstitialOnInit = loadAfterInit;
			AdNetwork.SetListener(this);
			AdNetwork.InitInterstitial(AdAppKey, userId);
		}

		public void LoadInterstitialAd()
		{
			AdNetwork.LoadInterstitial();
		}

		public bool ShowInterstitialAd()
		{
			// Returns false unless a loaded interstitial is ready; LoadInterstitialAd or the
			// load-on-init flag must come first.
			if (!AdNetwork.IsInterstitialReady()) return false;
			AdNetwork.ShowInterstitial();
			return true;
		}

		static void Raise(Action e) { if (e != null) e(); }
		static void Raise(Action<AdsError> e, int code, string description)
		{
			if (e != null) e(new AdsError { ErrorCode = code, Description = description });
		}

		void IAdListener.OnRewardedVideoInitSuccess() { Raise(OnRewaredVideoAdInitSuccess); }
		void IAdListener.OnRewardedVideoInitFailed(int code, string description) { Raise(OnRewaredVideoAdInitFailure, code, description); }
		void IAdListener.OnRewardedVideoAvailabilityChanged(bool available)
		{
			if (OnRewardedVideoAdAvailabilityChange != null) OnRewardedVideoAdAvailabilityChange(available);
		}
		void IAdListener.OnRewardedVideoOpened() { Raise(OnRewardedVideoAdOpened); }
		void IAdListener.OnRewardedVideoStarted() { Raise(OnRewardedVideoAdStart); }
		void IAdListener.OnRewardedVideoEnded() { Raise(OnRewardedVideoAdEnd); }
		void IAdListener.OnRewardedVideoRewarded(string placement, string rewardName, int rewardAmount)
		{
			// The reward is tracked before the game hears of it.
			TrackAd(AdEventNames.Rewarded, AdTypes.RewardedVideo, placement, rewardName);
			if (OnRewardedVideoAdReward != null)
				OnRewardedVideoAdReward(new AdsPlacement { PlacementName = placement, RewardName = rewardName, RewardAmount = rewardAmount });
		}
		void IAdListener.OnRewardedVideoClosed() { Raise(OnRewardedVideoAdClosed); }
		void IAdListener.OnInterstitialInitSuccess()
		{
			Raise(OnInterstitialAdInitSuccess);
			// Loads right after a successful init only when InitInterstialAd asked for it.
			if (_loadInterstitialOnInit) LoadInterstitialAd();
		}
		void IAdListener.OnInterstitialInitFailed(int code, string description) { Raise(OnInterstitialAdInitFailed, code, description); }
		void IAdListener.OnInterstitialReady() { Raise(OnInterstitialAdReady); }
		void IAdListener.OnInterstitialLoadFailed(int code, string description) { Raise(OnInterstitialAdLoadFailed, code, description); }
		void IAdListener.OnInterstitialOpened() { Raise(OnInterstitialAdOpen); }
		void IAdListener.OnInterstitialShowSucceeded()
		{
			// Only a successful show is tracked, always under the fixed placement "interstitial"
			// with no reward name.
			TrackAd(AdEventNames.Shown, AdTypes.Interstitial, "interstitial", "");
			Raise(OnInterstitialAdShowSuccess);
		}
		void IAdListener.OnInterstitialShowFailed(int code, string description) { Raise(OnInterstitialAdShowFailed, code, description); }
		void IAdListener.OnInterstitialClosed() { Raise(OnInterstitialAdClose); }
		#endregion

		#region Purchasing
		/// <summary>
		/// verifyPurchases: each bought product is checked by the Adjust purchase verification, which then fires
		/// OnPurchaseVerificationComplete.
		/// </summary>
		public void InitPurchasing(List<CrossPlatformProduct> products, bool verifyPurchases)
		{
			// Stored for ProcessPurchase, which decides between verification and immediate
			// tracking.
			_verifyPurchases = verifyPurchases;
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (CrossPlatformProduct product in products)
			{
				// Each product is bought by its game id and maps only to its Google Play id under
				// the Google Play store name.
				builder.AddProduct(product.Id, product.Type, new IDs { { product.GooglePlayId, GooglePlay.Name } });
			}
			// Completes asynchronously through OnInitialized or OnInitializeFailed; until then
			// PurchaseProduct only logs.
			UnityPurchasing.Initialize(this, builder);
		}

		public Product[] ListAvailableProducts()
		{
			// An empty array until the store controller exists.
			return _store == null ? new Product[0] : _store.products.all;
		}

		public void PurchaseProduct(string productId)
		{
			Product product = _store == null ? null : _store.products.WithID(productId);
			if (product == null)
			{
				// An unknown id or a store that has not started is only logged, and no failure
				// event is raised.
				TPLogger.LogError("Cannot buy " + productId + ": " + (_store == null ? "purchasing is not initialized" : "unknown product"), true);
				return;
			}
			if (!product.availableToPurchase)
			{
				// An unavailable product reports through the same failure path as a store failure,
				// with ProductUnavailable.
				OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			_store.InitiatePurchase(product);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			_store = controller;
			if (OnPurchasingInitialized != null) OnPurchasingInitialized(controller);
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			if (OnPurchasingInitializeFailure != null) OnPurchasingInitializeFailure(error.ToString());
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			if (OnProductPurchaseFailed != null) OnProductPurchaseFailed(product, reason.ToString());
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			Product product = args.purchasedProduct;
			// Order of steps: listeners first, then the receipt upload, then either verification
			// or tracking.
			if (OnProductPurchaseSuccess != null) OnProductPurchaseSuccess(args);
			UploadReceipt(product.transactionID, product.receipt);
			// With verification on, tracking waits for the Adjust answer. An empty string is
			// passed for the developer payload.
			if (_verifyPurchases)
			{
				AdjustPurchase.VerifyPurchaseAndroid(product.definition.storeSpecificId, PurchaseToken(product), "",
					info => OnPurchaseVerified(info, product));
			}
			else
			{
				// Without verification the purchase is tracked at once with status 1.
				TrackPurchase(product, IapTrackingMode.SuccessWithAutoDetermineTestMode, 1);
			}
			// Complete is returned straight away, so Unity IAP finishes the transaction without
			// waiting for verification.
			return PurchaseProcessingResult.Complete;
		}

		void OnPurchaseVerified(ADJPVerificationInfo info, Product product)
		{
			// A null info counts as failed. A pass is tracked with status 1, anything else with
			// VerificationFailed and status 0.
			bool passed = info != null && info.VerificationState == ADJPVerificationState.ADJPVerificationStatePassed;
			TrackPurchase(product, passed ? IapTrackingMode.SuccessWithAutoDetermineTestMode : IapTrackingMode.VerificationFailed, passed ? 1 : 0);
			if (OnPurchaseVerificationComplete != null) OnPurchaseVerificationComplete(info, product);
		}

		void TrackPurchase(Product product, IapTrackingMode mode, int status)
		{
			// The decimal store price is cast to float. The USD amount and store country keep
			// their defaults of 0 and empty.
			TrackIAP(mode, (float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode,
				product.definition.storeSpecificId, status, product.receipt, product.transactionID);
		}

		/// <summary>
		/// Google Play's purchase token sits in the receipt: Payload (JSON) -> json (JSON) -> purchaseToken.
		/// </summary>
		static string PurchaseToken(Product product)
		{
			try
			{
				// The receipt holds a JSON string under Payload, and that holds another JSON
				// string under json, so parsing happens twice before the token is read.
				var payload = JObject.Parse((string)JObject.Parse(product.receipt)["Payload"]);
				var token = (string)JObject.Parse((string)payload["json"])["purchaseToken"];
				if (!string.IsNullOrEmpty(token)) return token;
			}
			catch (Exception)
			{
			}
			// An empty token or any parse failure falls back to the transaction id.
			return product.transactionID;
		}
		#endregion
	}
}
