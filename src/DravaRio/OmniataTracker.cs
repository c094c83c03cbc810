/*
 * Sends game analytics events to Omniata and adds device and session details to each one. The
 * constructor gathers device identifiers into a shared property set and subscribes to device
 * registration. AppDidLaunch starts the SDK, and registration handling waits until that has
 * happened; it then adds the device id, loads the stored player profile and sends a session start.
 * Every Track method builds a string dictionary, merges caller data and optional fields, and hands
 * it to TrackOmniataEventInternal, which appends the shared and time-based properties before
 * calling the SDK. Purchases and the alias event call the SDK directly instead.
 */
using System;
using System.Collections.Generic;

using OmniataSDK;

using Omniata = OmniataSDK.Omniata;

using UnityEngine;

// ReSharper disable once CheckNamespace

namespace DravaRio
{
	using Logger = DravaRio.TPLogger;

	public class OmniataTracker : IAnalyticsTracker
	{
		/// <summary>
		/// Captured in AppDidLaunch, so session_start and the alias event still see first-launch
		/// status when registration completes later.
		/// </summary>
		private bool _firstTimeLaunch;
		/// <summary>
		/// Device and SDK properties merged into every event that goes through
		/// TrackOmniataEventInternal; registration handling later adds tpdid and test_device.
		/// </summary>
		private Dictionary<string, string> _globalEventProps;

		/// <summary>
		/// Null until registration handling loads it from PlayerPrefs; the enrichment and ticket
		/// methods read it.
		/// </summary>
		public PlayerProfile playerProfile;

		public OmniataTracker()
		{
			// register for device registration event, so we can track further properties
			DravaRioSDK.OnDeviceRegistrationComplete += OnDeviceRegistrationComplete;

			_globalEventProps = new Dictionary<string, string>();
			_globalEventProps["gaid"] = TPDeviceInfo.Gaid;
			_globalEventProps["aid"] = TPDeviceInfo.AndroidId;
			_globalEventProps["tp_sdk_version"] = TPSDKVersion.version;

			TrackerInitialized = true;
		}

		#region IAnalyticsTracker implementation

		public bool TrackerInitialized { get; private set; }

		public bool TrackerStarted { get; private set; }

		/// <summary>
		/// Built fresh on every read, so total_game_time is the current Time.realtimeSinceStartup
		/// in seconds, e.g. "93.25" about a minute and a half after start.
		/// </summary>
		private Dictionary<string, string> VolatileProps
		{
			get
			{
				var volatileProps = new Dictionary<string, string> { { "total_game_time", "" + Time.realtimeSinceStartup } };

				return volatileProps;
			}
		}

		/// <summary>
		/// Keeps a registration response that arrived before AppDidLaunch, so it can be replayed
		/// once the tracker has started.
		/// </summary>
		private RegistrationResponse _regResponse;

		/// <summary>
		/// Starts the SDK once; later calls only log and return. The SDK log level is Debug in
		/// sandbox mode and Error otherwise.
		/// </summary>
		public void AppDidLaunch(string userId)
		{
			if (TrackerStarted)
			{
				Logger.Log("[Omniata] OmniataTracker already intialized", true);
				return;
			}

			_firstTimeLaunch = DravaRioSDK.IsFirstLaunch;

			Omniata.LogLevel logLevel = DravaRioSDK.Instance.SandboxMode ? Omniata.LogLevel.Debug : Omniata.LogLevel.Error;

			Omniata.Instance.appDidLaunch(DravaRioSDK.Instance.AppConfig.OmniataApiKey, userId, DravaRioSDK.Instance.AppConfig.OmOrg, logLevel);
			TrackerStarted = true;

			// Registration finished before start and its handling was deferred, so it runs now.
			if (_regResponse != null)
			{
				OnDeviceRegistrationComplete(_regResponse);
			}

			//Tracker started. Send notification tokens if exists.
			if (DravaRioSDK.Instance.IosPushToken != null)
			{
				// Push setup is forwarded only here, after the SDK has been started.
				Omniata.Instance.EnablePushNotificationsFromTokenBytes(DravaRioSDK.Instance.IosPushToken);
			}
			if (DravaRioSDK.Instance.GcmRegistrationId != null)
			{
				Omniata.Instance.AutoEnableOmPushNotifications(DravaRioSDK.Instance.AppConfig.GCMSenderId);
			}
		}

		/// <summary>
		/// The realtimeSinceStartup value of the last store Enter, which TrackIapStore uses to work
		/// out time spent.
		/// </summary>
		private float _storeOpenTime = -1f;

		#endregion

		#region private methods

		/// <summary>
		/// Runs when the registration event fires or when AppDidLaunch replays a stored response.
		/// Before start it only keeps the latest response. After start it unsubscribes, so the
		/// setup below runs once per tracker.
		/// </summary>
		private void OnDeviceRegistrationComplete(RegistrationResponse regResponse)
		{
			if (!TrackerStarted)
			{
				_regResponse = regResponse;
				return;
			}
			// stop listening for device registration event
			DravaRioSDK.OnDeviceRegistrationComplete -= OnDeviceRegistrationComplete;

			// Added before session_start is built, so that event and all later ones carry the
			// device id and the test flag.
			_globalEventProps["tpdid"] = DravaRioSDK.Instance.Tpdid;
			_globalEventProps["test_device"] = "" + DravaRioSDK.Instance.IsTestDevice;

			if (_firstTimeLaunch && DravaRioSDK.Instance.AppConfig.SendOmniataOmAlias)
			{
				TrackOmAlias();
			}

			// Must run before EnrichDictionaryWithPlayerProfile below, which reads playerProfile's
			// fields directly.
			ReadPersistedPlayerProfile();

			if (playerProfile != null)
			{
				DravaRioSDK.AddPlayerMetadata(playerProfile.ToDictionary());
			}

			if (DravaRioSDK.Instance.AppConfig.SendOmniataSessionStart)
			{
				// first_time_launch is sent as "1" or "0"; sys_os is built from the release
				// string, e.g. "Android 9".
				Dictionary<string, string> startSessionProps = new Dictionary<string, string>
				{
					{ "first_time_launch", (_firstTimeLaunch ? 1 : 0).ToString() },
					{ "device_family", TPDeviceInfo.AndroidNativeInfo.deviceFamily },
					{ "sys_os", "Android " + TPDeviceInfo.AndroidNativeInfo.osVersionRelease },
					{ "system_language", Application.systemLanguage.ToString() },
					{ "platform", "android" },
					{ "client_version", TPDeviceInfo.GameVersion },
					{ "client_build_number", TPDeviceInfo.GameBuildNumber },
					{ "bundle_id", TPDeviceInfo.BundleId },
					{ "install_mode", Application.installMode.ToString() }
				};

				// registration_duration is added only when a response object was passed.
				if (regResponse != null)
				{
					startSessionProps["registration_duration"] = "" + regResponse.duration;
				}

				// Profile fields and custom properties are merged after the fixed keys, so a
				// custom property named, for example, platform replaces the value above.
				EnrichDictionaryWithPlayerProfile(ref startSessionProps);

				TrackOmniataEventInternal("session_start", startSessionProps);
			}

			if (DravaRioSDK.IsFirstLaunch)
			{
				// Stores 0 under the first-launch key once the session start has been handled.
				PlayerPrefs.SetInt("tp.omniata.firstlaunch", 0);
			}
		}

		/// <summary>
		/// Loads the profile saved by WritePersistedPlayerProfile, or starts an empty one. Custom
		/// properties are then loaded from their own key, because JsonUtility does not serialize
		/// the CustomProperties dictionary.
		/// </summary>
		private void ReadPersistedPlayerProfile()
		{
			string playerProfileString = PlayerPrefs.GetString("tp.omniata.playerprofile", string.Empty);

			if (string.IsNullOrEmpty(playerProfileString))
			{
				playerProfile = new PlayerProfile();
			}
			else
			{
				playerProfile = JsonUtility.FromJson<PlayerProfile>(playerProfileString);
			}

			playerProfile.ReadPersistedCustomProfileProps();
		}

		/// <summary>
		/// Saves only the public fields, via JsonUtility; PlayerProfile.PersistCustomProfileProps
		/// saves the custom properties separately. Does nothing before the profile is loaded.
		/// </summary>
		public void WritePersistedPlayerProfile()
		{
			if (playerProfile != null)
			{
				string playerProfileString = JsonUtility.ToJson(playerProfile);
				PlayerPrefs.SetString("tp.omniata.playerprofile", playerProfileString);
			}
		}

		/// <summary>
		/// Copies each source into the target in order and overwrites matching keys, so the last
		/// source wins. For example, target {a:1} with sources {a:2} and {a:3} ends as {a:3}. The
		/// target dictionary is changed in place.
		/// </summary>
		private static void EnrichDictionary(ref Dictionary<string, string> targetDictionary,
			params Dictionary<string, string>[] dictionaries)
		{
			for (int i = 0; i < dictionaries.Length; i++)
			{
				foreach (var kvp in dictionaries[i])
				{
					targetDictionary[kvp.Key] = kvp.Value;
				}
			}
		}

		/// <summary>
		/// Adds profile fields only when they are set: empty strings, Age -1 and Gender Unknow are
		/// skipped. Keys for age, dob, gender, country and city are the Properties enum names
		/// lowercased, e.g. Properties.Dob gives "dob". language_code is always written, and it
		/// comes from the system language, not from the profile.
		/// </summary>
		private void EnrichDictionaryWithPlayerProfile(ref Dictionary<string, string> eventData)
		{
			if (!string.IsNullOrEmpty(playerProfile.PlayerName))
			{
				eventData["ingame_name"] = playerProfile.PlayerName;
			}
			if (playerProfile.Age != -1)
			{
				eventData[PlayerProfile.Properties.Age.ToString().ToLower()] = "" + playerProfile.Age;
			}
			if (!string.IsNullOrEmpty(playerProfile.Dob))
			{
				eventData[PlayerProfile.Properties.Dob.ToString().ToLower()] = playerProfile.Dob;
			}
			if (playerProfile.Gender != PlayerProfile.PlayerGenders.Unknow)
			{
				eventData[PlayerProfile.Properties.Gender.ToString().ToLower()] = "" + playerProfile.Gender;
			}
			if (!string.IsNullOrEmpty(playerProfile.Country))
			{
				eventData[PlayerProfile.Properties.Country.ToString().ToLower()] = playerProfile.Country;
			}
			if (!string.IsNullOrEmpty(playerProfile.City))
			{
				eventData[PlayerProfile.Properties.City.ToString().ToLower()] = playerProfile.City;
			}
			if (!string.IsNullOrEmpty(playerProfile.FirstName))
			{
				eventData["first_name"] = playerProfile.FirstName;
			}
			if (!string.IsNullOrEmpty(playerProfile.LastName))
			{
				eventData["last_name"] = playerProfile.LastName;
			}
			if (!string.IsNullOrEmpty(playerProfile.Email))
			{
				eventData["email"] = playerProfile.Email;
			}

			eventData["language_code"] = LanguageHelper.Get2LetterISOCodeFromSystemLanguage();

			if (!string.IsNullOrEmpty(playerProfile.GoogleplayId))
			{
				eventData["googleplay_id"] = playerProfile.GoogleplayId;
			}
			if (!string.IsNullOrEmpty(playerProfile.FbId))
			{
				eventData["fb_id"] = playerProfile.FbId;
			}
			if (!string.IsNullOrEmpty(playerProfile.MaxLevelReached))
			{
				eventData["max_level_reached"] = "" + playerProfile.MaxLevelReached;
			}

			// Custom properties are copied last, so they overwrite any built-in key with the same
			// name.
			if (playerProfile.CustomProperties != null)
			{
				foreach (var kvp in playerProfile.CustomProperties)
				{
					eventData[kvp.Key] = kvp.Value;
				}
			}
		}

		/// <summary>
		/// Sent straight to the SDK without the shared or time properties; it pairs the advertising
		/// id with the Android id.
		/// </summary>
		private void TrackOmAlias()
		{
			Dictionary<string, string> eventData = new Dictionary<string, string>
			{
				{"om_google_aid", TPDeviceInfo.Gaid},
				{"om_android_id", TPDeviceInfo.AndroidId}
			};

			Omniata.Instance.TrackOm("om_alias", eventData);
		}

		/// <summary>
		/// Supplies an empty dictionary when none is given, then merges the shared properties and
		/// then the current game time. Both overwrite caller keys of the same name; for example, a
		/// caller's gaid is replaced by the device value. The caller's own dictionary receives
		/// these keys. When enrichWithGlobalProps is false, the data is sent unchanged.
		/// </summary>
		public void TrackOmniataEventInternal(string eventName, Dictionary<string, string> eventData, bool enrichWithGlobalProps = true)
		{
			if (eventData == null)
			{
				eventData = new Dictionary<string, string>();
			}
			if (enrichWithGlobalProps)
			{
				EnrichDictionary(ref eventData, _globalEventProps);
				EnrichDictionary(ref eventData, VolatileProps);
				Omniata.Instance.TrackOm(eventName, eventData);
			}
			else
			{
				Omniata.Instance.TrackOm(eventName, eventData);
			}
		}

		/// <summary>
		/// Timing is kept in PlayerPrefs across sessions. The first step stores the start time and
		/// sends no time_since_start. Each later step reports the time since that start and since
		/// the previous step. For example, with start 1000, previous step 1020 and this step 1050,
		/// it sends time_since_start 50 and time_since_last 30.
		/// </summary>
		public void TrackFtueStep(string step, int stepNumber, int ftueVersion, Dictionary<string, string> customData = null)
		{
			string ftueStartTimeString = PlayerPrefs.GetString("tp.omniata.ftuestarttime", string.Empty);

			string ftueLastProgressTimeString = PlayerPrefs.GetString("tp.omniata.ftuelastrogresstime", string.Empty);

			Dictionary<string, string> eventData = new Dictionary<string, string>
			{
				{ "step", step },
				{ "step_number", "" + stepNumber },
				{ "ftue_version", "" + ftueVersion }
			};
			if (customData != null) EnrichDictionary(ref eventData, customData);

			if (!string.IsNullOrEmpty(ftueStartTimeString))
			{
				double ftueStartTime = double.Parse(ftueStartTimeString);
				eventData["time_since_start"] = "" + (TPUtils.GetCurrentEpocTime() - ftueStartTime);
			}
			else
			{
				PlayerPrefs.SetString("tp.omniata.ftuestarttime", "" + TPUtils.GetCurrentEpocTime());
			}
			if (!string.IsNullOrEmpty(ftueLastProgressTimeString))
			{
				double ftueLastProgressTime = double.Parse(ftueLastProgressTimeString);
				eventData["time_since_last"] = "" + (TPUtils.GetCurrentEpocTime() - ftueLastProgressTime);
			}
			// Written after the difference above is computed, so the next step measures from now.
			PlayerPrefs.SetString("tp.omniata.ftuelastrogresstime", "" + TPUtils.GetCurrentEpocTime());

			TrackOmniataEventInternal("om_ftue", eventData);
		}

		/// <summary>
		/// A null customData becomes an empty event that carries only the shared properties.
		/// </summary>
		public void TrackFtueCompleted(Dictionary<string, string> customData)
		{
			if (customData == null)
			{
				customData = new Dictionary<string, string>();
			}
			TrackOmniataEventInternal("ftue_completed", customData);
		}

		/// <summary>
		/// Caller data can override action. The profile's name and email are then written over any
		/// caller values. The name is "First, Last", or only the first name when no last name is
		/// set; nothing is added when the first name is empty.
		/// </summary>
		public void TrackCSEvent(DravaRioSDK.CSEventNames eventType, Dictionary<string, string> customData = null)
		{
			Dictionary<string, string> eventData = new Dictionary<string, string> { { "action", "" + eventType } };
			if (customData != null && customData.Count > 0)
			{
				EnrichDictionary(ref eventData, customData);
			}

			if (playerProfile != null)
			{
				if (!string.IsNullOrEmpty(playerProfile.FirstName))
				{
					string playerName = playerProfile.FirstName + (string.IsNullOrEmpty(playerProfile.LastName) ? string.Empty : ", " + playerProfile.LastName);
					eventData["name"] = playerName;
				}
				if (!string.IsNullOrEmpty(playerProfile.Email))
				{
					eventData["email"] = playerProfile.Email;
				}
			}

			TrackOmniataEventInternal("helpshift_ticket", eventData);
		}


		/// <summary>
		/// Caller data is merged before the optional fields, so it can replace action, type and
		/// location, but not placement, network, reward or gain fields when those are passed. Empty
		/// strings and -1 leave a field out; a gain of 0 is still sent.
		/// </summary>
		public void TrackAdEvent(DravaRioSDK.AdEventNames action, DravaRioSDK.AdTypes adType,
			string locationInGame, string placementId = "", string adNetwork = "",
			string rewardName = "", string rewardId = "",
			int hcGain = -1, int scGain = -1,
			Dictionary<string, string> customData = null)
		{
			Dictionary<string, string> eventData = new Dictionary<string, string>
			{
				{"action", action.ToString().ToLower()},
				{"type", adType.ToString().ToLower()},
				{"location", locationInGame}
			};

			if (customData != null && customData.Count > 0)
			{
				EnrichDictionary(ref eventData, customData);
			}
			if (!string.IsNullOrEmpty(placementId))
			{
				eventData["placement"] = placementId;
			}
			if (!string.IsNullOrEmpty(adNetwork))
			{
				eventData["network"] = adNetwork;
			}
			if (!string.IsNullOrEmpty(rewardName))
			{
				eventData["reward_name"] = rewardName;
			}
			if (!string.IsNullOrEmpty(rewardId))
			{
				eventData["reward_id"] = rewardId;
			}
			if (hcGain != -1)
			{
				eventData["hc_gained"] = "" + hcGain;
			}
			if (scGain != -1)
			{
				eventData["sc_gained"] = "" + scGain;
			}

			TrackOmniataEventInternal("watch_ad", eventData);
		}

		/// <summary>
		/// When customData is given, that same dictionary is filled and sent, so the caller sees
		/// the added keys. action always overwrites a caller value, and -1 or empty strings leave
		/// fields out.
		/// </summary>
		public void TrackGameCurrencyChange(
			string action, int hcGained = -1, int scGained = -1, string locationInGame = "",
			string rewardName = "", string rewardId = "", Dictionary<string, string> customData = null)
		{
			Dictionary<string, string> eventData = new Dictionary<string, string>();

			if (customData != null)
			{
				eventData = customData;
			}

			eventData["action"] = action;

			if (hcGained != -1)
			{
				eventData["hc_gained"] = "" + hcGained;
			}
			if (scGained != -1)
			{
				eventData["sc_gained"] = "" + scGained;
			}
			if (!string.IsNullOrEmpty(locationInGame))
			{
				eventData["location"] = locationInGame;
			}
			if (!string.IsNullOrEmpty(rewardName))
			{
				eventData["reward_name"] = rewardName;
			}
			if (!string.IsNullOrEmpty(rewardId))
			{
				eventData["reward_id"] = rewardId;
			}

			TrackOmniataEventInternal("currency_change", eventData);
		}

		/// <summary>
		/// Builds the purchase event and merges the shared and time properties itself, because
		/// TrackOmRevenue does not go through TrackOmniataEventInternal. A usdRevAmount of 0 leaves
		/// price_usd out.
		/// </summary>
		public void TrackIAP(DravaRioSDK.IapTrackingMode trackingType, float localRevAmount, string currencyIsoCode,
			string sku, int status, string receiptData, string transactionId,
			float usdRevAmount = 0.0f, string storeCountry = "",
			string locationInGame = "", int hcGained = -1, int scGained = -1,
			Dictionary<string, string> customData = null)
		{
			Dictionary<string, string> eventData = new Dictionary<string, string>
			{
				{"price_local", "" + localRevAmount},
				{"currency_code", currencyIsoCode},
				{"sku", sku},
				{"iap_status", "" + status},
				{"transaction_id", transactionId}
			};

			if (customData != null && customData.Count > 0)
			{
				EnrichDictionary(ref eventData, customData);
			}
			if (usdRevAmount != 0.0f)
			{
				eventData["price_usd"] = "" + usdRevAmount;
			}
			if (!string.IsNullOrEmpty(storeCountry))
			{
				eventData["store_country"] = storeCountry;
			}
			if (!string.IsNullOrEmpty(locationInGame))
			{
				eventData["location"] = locationInGame;
			}
			if (hcGained != -1)
			{
				eventData["hc_gained"] = "" + hcGained;
			}
			if (scGained != -1)
			{
				eventData["sc_gained"] = "" + scGained;
			}

			// For revenue_test and revenue_fail the internal call merges these again, which only
			// refreshes total_game_time.
			EnrichDictionary(ref eventData, _globalEventProps, VolatileProps);

			// Auto mode sends om_revenue for real devices and revenue_test for test devices.
			// Success always sends om_revenue, VerificationFailed sends revenue_fail, and any
			// other mode sends revenue_test.
			if (trackingType == DravaRioSDK.IapTrackingMode.SuccessWithAutoDetermineTestMode)
			{
				if (!DravaRioSDK.Instance.IsTestDevice)
				{
					// The float is converted to a double through its string form, so 4.99f becomes
					// 4.99 rather than 4.989999771118164.
					Omniata.Instance.TrackOmRevenue(Double.Parse(localRevAmount.ToString()), currencyIsoCode, eventData);
					Logger.Log(string.Format("[Omniata] Purchase tracked as {0} event", "om_revenue"), true);
				}
				else
				{
					TrackOmniataEventInternal("revenue_test", eventData);
					Logger.Log(string.Format("[Omniata] Purchase tracked as {0} event", "revenue_test"), true);
				}
			}
			else if (trackingType == DravaRioSDK.IapTrackingMode.Success)
			{
				Omniata.Instance.TrackOmRevenue(Double.Parse(localRevAmount.ToString()), currencyIsoCode, eventData);
				Logger.Log(string.Format("[Omniata] Purchase tracked as {0} event", "om_revenue"), true);
			}
			else if (trackingType == DravaRioSDK.IapTrackingMode.VerificationFailed)
			{
				TrackOmniataEventInternal("revenue_fail", eventData);
				Logger.Log(string.Format("[Omniata] Purchase tracked as {0} event", "revenue_fail"), true);
			}
			else
			{
				TrackOmniataEventInternal("revenue_test", eventData);
				Logger.Log(string.Format("[Omniata] Purchase tracked as {0} event", "revenue_test"), true);
			}
		}

		/// <summary>
		/// Profile fields are merged after the network, reward and action fields, so a profile
		/// custom property can overwrite them. network is the enum name lowercased.
		/// </summary>
		public void TrackConnect(DravaRioSDK.ConnectedNetworks network, string rewardName, string rewardId, string action = "", int hcGain = -1, int scGain = -1, Dictionary<string, string> customData = null)
		{
			Dictionary<string, string> eventData = new Dictionary<string, string> { { "network", network.ToString().ToLower() } };

			if (customData != null && customData.Count > 0)
			{
				EnrichDictionary(ref eventData, customData);
			}

			if (!string.IsNullOrEmpty(rewardName))
			{
				eventData["reward_name"] = rewardName;
			}
			if (!string.IsNullOrEmpty(rewardId))
			{
				eventData["reward_id"] = rewardId;
			}
			if (!string.IsNullOrEmpty(action))
			{
				eventData["action"] = action;
			}
			if (hcGain != -1)
			{
				eventData["hc_gained"] = "" + hcGain;
			}
			if (scGain != -1)
			{
				eventData["sc_gained"] = "" + scGain;
			}

			EnrichDictionaryWithPlayerProfile(ref eventData);

			TrackOmniataEventInternal("connect", eventData);
		}

		/// <summary>
		/// rewardId is always sent as id; energy_gained and consecutive_days are left out at -1.
		/// </summary>
		public void TrackClaimedReward(string rewardType, string itemName, string rewardName, int rewardId, int energyGained = -1, int consecutiveDays = -1, Dictionary<string, string> customData = null)
		{
			Dictionary<string, string> eventData = new Dictionary<string, string>
			{
				{ "type", rewardType },
				{ "item_name", itemName },
				{ "reward_name", rewardName },
				{ "id", "" + rewardId }
			};

			if (customData != null && customData.Count > 0)
			{
				EnrichDictionary(ref eventData, customData);
			}
			if (energyGained != -1)
			{
				eventData["energy_gained"] = "" + energyGained;
			}
			if (consecutiveDays != -1)
			{
				eventData["consecutive_days"] = "" + consecutiveDays;
			}

			TrackOmniataEventInternal("claim_reward", eventData);
		}

		/// <summary>
		/// On Enter, records the open time and returns -1. Any other action reports and returns the
		/// seconds since the last Enter; for example, entering at 12.5 and leaving at 42.5 gives
		/// 30.
		/// </summary>
		public float TrackIapStore(DravaRioSDK.IapStoreActions action, string locationInGame, Dictionary<string, string> customData = null)
		{
			Dictionary<string, string> eventData = new Dictionary<string, string> { { "action", action.ToString().ToLower() }, { "location", locationInGame } };

			if (customData != null && customData.Count > 0)
			{
				EnrichDictionary(ref eventData, customData);
			}

			if (action == DravaRioSDK.IapStoreActions.Enter)
			{
				_storeOpenTime = Time.realtimeSinceStartup;
				TrackOmniataEventInternal("iap_store", eventData);
				return -1f;
			}

			float timeSpend = Time.realtimeSinceStartup - _storeOpenTime;
			eventData["time_spent"] = "" + timeSpend;

			TrackOmniataEventInternal("iap_store", eventData);
			return timeSpend;

		}

		public void TrackCustomEvent(string eventName, Dictionary<string, string> customData)
		{
			TrackOmniataEventInternal(eventName, customData);
		}

		/// <summary>
		/// Sends an event that carries only the shared and time properties.
		/// </summary>
		public void TrackCustomEvent(string eventName)
		{
			TrackCustomEvent(eventName, new Dictionary<string, string>());
		}

		#endregion
	}
}
