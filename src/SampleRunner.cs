/*
 * Wires a demo scene's buttons to the DravaRioSDK singleton and writes SDK events into an on-screen
 * text log. Awake attaches anonymous handlers to static SDK events before its final Initialize
 * call, so registration, deeplink, support and permission events raised from then on already have
 * listeners; it keeps them in fields so that OnDestroy detaches them. Start finds the log Text
 * and makes several buttons interactable, while OnEnable and
 * OnDisable attach and detach the ad handlers as named methods. Public On...Btn methods are button
 * targets that each make one SDK call. Purchase handlers are attached on every buy press and
 * detach themselves from inside their own callbacks. All output goes through LogToUI, which
 * depends on the Text that Start looks up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;    // used only for demo scene loading
using UnityEngine.Purchasing;
using DravaRio;


using adjustComPurchase = com.adjust.sdk.purchase;

/// <summary>
/// All samples in Unity Harness are controlled by this class.
///
/// Interaction flow should be in two layers, to allow simple transferability of samples between engines (e.g. Unreal).
///
/// Each sample's UI front-end should talk only to the Runner (e.g. via Button's OnClick action)
/// The sample Runner should talk only to DravaRioSDK
///
/// E.g. DravaRioSDKDemos ==&gt; SampleRunner ==&gt; DravaRioSDK
/// </summary>
public class SampleRunner : MonoBehaviour
{
	// Demo App title fields
	private Text _debugTxt;

	// Custom data for test
	private string _dummyUserId = "johnSilverSmith";

	// The handlers Awake adds to static SDK events, kept so that OnDestroy can remove them
	private Action<int> _onCsNotificationCount;
	private Action<string> _onCsSessionBegan, _onCsSessionEnded, _onGcmRegistrationId, _onPushData, _onDeeplink, _onDeferredDeeplink;
	private Action<List<AndroidPermissionRequestResult>> _onPermissions;
	private Action<RegistrationResponse> _onRegistration;

//==================================================================================================
//==================================================================================================
//========= SDK callback handling
//==================================================================================================
#region SDK callback handling
	private void Awake()
	{
		// Delegates to SDK events

		//=============================================================
		// Customer suppport
		DravaRioSDK.OnCsNotificationCountReceived += _onCsNotificationCount = (int notificationCount) =>
		{
			LogToUI(string.Format("[Customer Support] You have {0} new notifications from Customer Support", notificationCount));
		};
		// Session begin and end are separate events, and each carries the SDK's message string,
		// which is printed exactly as given.
		DravaRioSDK.OnCsSessionBegan += _onCsSessionBegan = (String responseMessage) =>
		{
			LogToUI(string.Format("[Customer Support] Customer support session started with mesage: {0}", responseMessage));
		};
		DravaRioSDK.OnCsSessionEnded += _onCsSessionEnded = (String responseMessage) =>
		{
			LogToUI(string.Format("[Customer Support] Customer support session ended with mesage: {0}", responseMessage));
		};

		//=============================================================
		// CRM
		DravaRioSDK.OnAndroidGcmRegistrationIdRetrieved += _onGcmRegistrationId = (string gcmRegistrationId) =>
		{
			// The id is only printed. This class never stores it.
			LogToUI(string.Format("[CRM] Received GCM registration id: {0}", gcmRegistrationId));
		};
		// The payload is logged as the raw JSON string the SDK hands over, without any parsing.
		DravaRioSDK.OnPushNotificationDataReceived += _onPushData = (String jsonPayload) =>
		{
			LogToUI(string.Format("[CRM] Received custom push data: {0}", jsonPayload));
		};

		// One callback can carry several results, one per requested permission, so they are joined
		// into a single multi-line log entry.
		DravaRioSDK.OnAndroidPermissionCallback += _onPermissions = (List<AndroidPermissionRequestResult> requestResult) =>
		{
			StringBuilder infoString = new StringBuilder();
			infoString.Append("[Android Permissions] Results for premission request:");
			foreach (AndroidPermissionRequestResult result in requestResult)
			{
				infoString.Append("\n  Permission: " + result.Permission);
				// Status is printed both as its enum name and as RawStatus, so the mapped value
				// and the value it came from appear side by side.
				infoString.Append(string.Format("\n    Result: {0} ({1})", result.Status.ToString(), result.RawStatus));

				infoString.Append("\n    CanNotAskAgain: " + result.NeverAskAgain);
			}

			// When the list is empty, the entry is only the header line.
			LogToUI(infoString.ToString());
		};

		//=============================================================
		// Initialization
		DravaRioSDK.OnDeviceRegistrationComplete += _onRegistration = (RegistrationResponse registrationResponse) =>
		{
			// A null response skips the detail lines but still reaches the final 'Registration
			// complete' line, so completion is logged either way.
			if(registrationResponse != null)
			{
				LogToUI("[DravaRioSDK] TPDID: " + registrationResponse.tpdid);
				LogToUI("[DravaRioSDK] Test device: " + registrationResponse.test_device);
				LogToUI("[DravaRioSDK] Registration message: " + registrationResponse.message);
				// The error line is written only for non-empty error text. A null or empty error
				// adds nothing.
				if(!string.IsNullOrEmpty(registrationResponse.error))
				{
					LogToUI("[DravaRioSDK] Registration error: " + registrationResponse.error);
				}
			}
			LogToUI("[DravaRioSDK] Registration complete");
		};

		//=============================================================
		// Deeplinks
		DravaRioSDK.OnDeeplinkData += _onDeeplink = (String message) =>
		{
			// Deeplink content is sent both to TPLogger and to the on-screen log, whereas the
			// other handlers here write only to the screen.
			TPLogger.Log("[CRM] Deeplink content: " + message);
			LogToUI("[CRM] Deeplink content: " + message);
		};
		// Deferred deeplinks come through a separate event from immediate ones but are logged the
		// same way under their own label.
		DravaRioSDK.OnDeferredDeeplinkData += _onDeferredDeeplink = (String message) =>
		{
			TPLogger.Log("[CRM] Deferred Deeplink content: " + message);
			LogToUI("[CRM] Deferred Deeplink content: " + message);
		};

		// Start the SDK
		DravaRioSDK.Instance.Initialize();
	}
#endregion

//==================================================================================================
//==================================================================================================
//========= UI / Button responses
//==================================================================================================
#region Unity
	private void Start()
	{
		// Debug output
		_debugTxt = GameObject.Find("Canvas/Panel/ScrollView/Text-Debug").GetComponent<Text>();

		// Enable (auto-disabled) buttons
		GameObject.Find("Canvas/Container_Android_Permissions/Button_Status_Write_External_Storage").GetComponent<Button>().interactable = true;
		// GameObject.Find returns null when no object has this exact hierarchy path, and calling
		// GetComponent on that null throws. Renaming or moving any of these scene objects
		// therefore stops Start at that point.
		GameObject.Find("Canvas/Container_Android_Permissions/Button_Request_Write_External_Storage").GetComponent<Button>().interactable = true;
		GameObject.Find("Canvas/Container_Player_Profile/Button_Google_Play_ID").GetComponent<Button>().interactable = true;
		GameObject.Find("Canvas/Container_Other/Button_Set_Custom_Push_Icon").GetComponent<Button>().interactable = true;

		// These lines run after _debugTxt has been assigned at the top of Start, so LogToUI has a
		// Text to write to.
		LogToUI("[DravaRioSDK] SDK version: " + TPSDKVersion.version);
		LogToUI("[TPDeviceInfo] Build number: " + TPDeviceInfo.GameBuildNumber);
		LogToUI("[TPDeviceInfo] Version: " + TPDeviceInfo.GameVersion);
		LogToUI("[TPDeviceInfo] Bundle ID: " + TPDeviceInfo.BundleId);
		LogToUI("[TPDeviceInfo] GAID: : " + TPDeviceInfo.Gaid);
		LogToUI("[TPDeviceInfo] Android ID: : " + TPDeviceInfo.AndroidId);
	}

	/// <summary>
	/// Every += here needs a matching -= in OnDisable. Method groups are used instead of lambdas so
	/// that the removal targets the same delegate that was added.
	/// </summary>
	private void OnEnable()
	{
		// Subscribe to ad events at scene startup
		DravaRioSDK.OnRewaredVideoAdInitSuccess += RewardedVideoInitSuccess;
		DravaRioSDK.OnRewaredVideoAdInitFailure += RewardedVideoInitFailure;
		DravaRioSDK.OnRewardedVideoAdOpened += RewardedVideoAdOpened;
		DravaRioSDK.OnRewardedVideoAdClosed += RewardedVideoAdClosed;
		DravaRioSDK.OnRewardedVideoAdAvailabilityChange += VideoAvailabilityChanged;
		DravaRioSDK.OnRewardedVideoAdReward += VideoAdReward;
		DravaRioSDK.OnRewardedVideoAdStart += VideoStart;
		DravaRioSDK.OnRewardedVideoAdEnd += VideoEnd;

		DravaRioSDK.OnInterstitialAdInitSuccess += InterstitialInitSuccess;
		DravaRioSDK.OnInterstitialAdInitFailed += InterstitialInitFailed;
		DravaRioSDK.OnInterstitialAdReady += InterstitialReady;
		DravaRioSDK.OnInterstitialAdLoadFailed += InterstitialLoadFailed;
		DravaRioSDK.OnInterstitialAdShowSuccess += InterstitialShowSuccess;
		DravaRioSDK.OnInterstitialAdShowFailed += InterstitialShowFailed;
		DravaRioSDK.OnInterstitialAdClick += InterstitialAdClicked;
		DravaRioSDK.OnInterstitialAdOpen += InterstitialAdOpened;
		DravaRioSDK.OnInterstitialAdClose += InterstitialAdClosed;
	}

	/// <summary>
	/// Removes exactly the set OnEnable added. A handler left attached would keep this component
	/// referenced by a static event after it is disabled.
	/// </summary>
	private void OnDisable()
	{
		// Remove ad event listeners at scene shutdown
		DravaRioSDK.OnRewaredVideoAdInitSuccess -= RewardedVideoInitSuccess;
		DravaRioSDK.OnRewaredVideoAdInitFailure -= RewardedVideoInitFailure;
		DravaRioSDK.OnRewardedVideoAdOpened -= RewardedVideoAdOpened;
		DravaRioSDK.OnRewardedVideoAdClosed -= RewardedVideoAdClosed;
		DravaRioSDK.OnRewardedVideoAdAvailabilityChange -= VideoAvailabilityChanged;
		DravaRioSDK.OnRewardedVideoAdReward -= VideoAdReward;
		DravaRioSDK.OnRewardedVideoAdStart -= VideoStart;
		DravaRioSDK.OnRewardedVideoAdEnd -= VideoEnd;

		DravaRioSDK.OnInterstitialAdInitSuccess -= InterstitialInitSuccess;
		DravaRioSDK.OnInterstitialAdInitFailed -= InterstitialInitFailed;
		DravaRioSDK.OnInterstitialAdReady -= InterstitialReady;
		DravaRioSDK.OnInterstitialAdLoadFailed -= InterstitialLoadFailed;
		DravaRioSDK.OnInterstitialAdShowSuccess -= InterstitialShowSuccess;
		DravaRioSDK.OnInterstitialAdShowFailed -= InterstitialShowFailed;
		DravaRioSDK.OnInterstitialAdClick -= InterstitialAdClicked;
		DravaRioSDK.OnInterstitialAdOpen -= InterstitialAdOpened;
		DravaRioSDK.OnInterstitialAdClose -= InterstitialAdClosed;
	}

	/// <summary>
	/// Removes the handlers Awake added, so that they no longer reach this destroyed component (and
	/// its Text) and a reload of the scene does not add a second set.
	/// </summary>
	private void OnDestroy()
	{
		DravaRioSDK.OnCsNotificationCountReceived -= _onCsNotificationCount;
		DravaRioSDK.OnCsSessionBegan -= _onCsSessionBegan;
		DravaRioSDK.OnCsSessionEnded -= _onCsSessionEnded;
		DravaRioSDK.OnAndroidGcmRegistrationIdRetrieved -= _onGcmRegistrationId;
		DravaRioSDK.OnPushNotificationDataReceived -= _onPushData;
		DravaRioSDK.OnAndroidPermissionCallback -= _onPermissions;
		DravaRioSDK.OnDeviceRegistrationComplete -= _onRegistration;
		DravaRioSDK.OnDeeplinkData -= _onDeeplink;
		DravaRioSDK.OnDeferredDeeplinkData -= _onDeferredDeeplink;
	}
#endregion

#region PlayerProfile
	/// <summary>
	/// The same _dummyUserId is later passed to both ad init calls, so the player id and the ad
	/// user id match in this demo.
	/// </summary>
	public void OnSetPlayerIdBtn()
	{
		DravaRioSDK.Instance.PlayerID = _dummyUserId;

		LogToUI("User ID set as: " + _dummyUserId);
	}

	public void OnSetFirstNameBtn()
	{
		DravaRioSDK.Instance.PlayerFirstName = "John";
	}

	public void OnSetLastNameBtn()
	{
		DravaRioSDK.Instance.PlayerLastName = "Smith";
	}

	public void OnSetEmailBtn()
	{
		DravaRioSDK.Instance.PlayerEmail = "john.smith@mail.example";
	}

	/// <summary>
	/// Standard profile fields go through SetPlayerProfileProperty, keyed by the
	/// PlayerProfile.Properties enum, and every value is passed as a string.
	/// </summary>
	public void OnProfileSetInGameNameBtn()
	{
		DravaRioSDK.Instance.SetPlayerProfileProperty(PlayerProfile.Properties.InGameName, "newYorkMadness99");
	}

	public void OnProfileSetDobBtn()
	{
		// The date of birth is a year-month-day string. Age is set separately, as an int, by
		// OnProfileAgeBtn.
		DravaRioSDK.Instance.SetPlayerProfileProperty(PlayerProfile.Properties.Dob, "1995-01-01");
	}

	public void OnProfileAgeBtn()
	{
		// Age and gender have their own typed setters instead of the string-valued property call.
		DravaRioSDK.Instance.SetPlayerProfileAge(21);
	}

	public void OnProfileSetCountryBtn()
	{
		DravaRioSDK.Instance.SetPlayerProfileProperty(PlayerProfile.Properties.Country, "US");
	}

	public void OnProfileSetCityBtn()
	{
		DravaRioSDK.Instance.SetPlayerProfileProperty(PlayerProfile.Properties.City, "New York");
	}

	public void OnProfileSetGenderBtn()
	{
		DravaRioSDK.Instance.SetPlayerProfileGender(PlayerProfile.PlayerGenders.Male);
	}

	public void OnProfileSetGameCentreIdBtn()
	{
		DravaRioSDK.Instance.SetPlayerProfileProperty(PlayerProfile.Properties.GamecenterId, "222");
	}

	public void OnProfileSetGooglePlayIdBtn()
	{
		DravaRioSDK.Instance.SetPlayerProfileProperty(PlayerProfile.Properties.GoogleplayId, "333");
	}

	public void OnProfileSetFacebookIdBtn()
	{
		DravaRioSDK.Instance.SetPlayerProfileProperty(PlayerProfile.Properties.FacebookId, "11111111");
	}

	public void OnProfileCustomAllianceNameBtn()
	{
		// Custom properties use a free string key. OnProfileRemoveCustomAllianceNameBtn removes by
		// the same 'alliance_name' key, so the two strings must stay identical.
		DravaRioSDK.Instance.SetCustomPlayerProfileProperty("alliance_name", "4LLiaNcE n4m3");
	}

	public void OnProfileRemoveCustomAllianceNameBtn()
	{
		DravaRioSDK.Instance.RemoveCustomPlayerProfileProperty("alliance_name");
	}
#endregion // PlayerProfile

#region OtherEvents
	public void OnLoadSceneBtn()
	{
		// LoadScene finds a scene by name only if it is in the build's scene list. Unloading this
		// scene disables this component, which runs OnDisable.
		SceneManager.LoadScene("SceneTwo");
	}

	public void OnTestReceiptUploadBtn()
	{
		// Both arguments are fixed test strings, not a real store receipt.
		DravaRioSDK.Instance.UploadReceipt("22222-333333-444444", "sdfgsdfgsdfgsdfgsdfg sdfg sdgf sdgf sdfg dsfh sdfh sdfh ");
	}


#region AndroidPermissions
	public void OnAndroidPermissionsStatusBtn()
	{
		// Status is read synchronously as a return value. A request, made by the next method, is
		// answered later through OnAndroidPermissionCallback, handled in Awake.
		AndroidPermissionStatusResponse result = DravaRioSDK.Instance.GetAndroidPermissionStatus("android.permission.WRITE_EXTERNAL_STORAGE");
		LogToUI("[Android Permissions] WRITE_EXTERNAL_STORAGE status: " + result.ToString());
	}

	public void OnAndroidPermissionsRequestBtn()
	{
		// The array lets one request ask for several permissions. Results return as a list to the
		// Awake handler, with one entry per permission.
		DravaRioSDK.Instance.RequestAndroidPermissions(new string[]{"android.permission.WRITE_EXTERNAL_STORAGE"});
		LogToUI("[Android Permissions] Requesting Android permission: android.permission.WRITE_EXTERNAL_STORAGE");
	}
#endregion

	public void OnOtherGotoAppSettingsBtn()
	{
		DravaRioSDK.Instance.GotoAndroidAppSettings();
	}

	public void OnShowAppReviewBtn()
	{
		// This shows the store review panel directly (if applicable).
		String url = "itms-apps://itunes.apple.com/app/idAPP_STORE_ID";
		url = "market://details?id=com.dravario.unityharness";
		// The outcome arrives through the callback, not as a return value, so the log line is
		// written whenever the SDK reports it.
		DravaRioSDK.Instance.ShowAppRatingDialog(url, (DravaRioSDK.AppReviewResponses appReviewResponse) =>
		{
            LogToUI("[Customer Support] App review " + appReviewResponse.ToString());
		});
	}
#endregion // OtherEvents


#region Tracking
	public void OnTrackingFtueStepBtn()
	{
		DravaRioSDK.Instance.TrackFtueStep("first step", 1, 1);
	}

	public void OnTrackingFtueCompletedBtn()
	{
		DravaRioSDK.Instance.TrackFtueCompleted();
	}

	public void OnTrackingConnectBtn()
	{
		// Omnipresent SDK version
		DravaRioSDK.Instance.TrackConnect(DravaRioSDK.ConnectedNetworks.Facebook, "connect_reward", "cr_01", "reward_Action");
	}

	public void OnTrackingClaimRewardBtn()
	{
		// Omnipresent SDK version
		DravaRioSDK.Instance.TrackClaimedReward("daily_chest", "stars", "daily_chcest_reward", 5);
	}

	public void OnTrackingIapStoreOpenBtn()
	{
		// Open and Close use one call and differ only in the IapStoreActions value. Both pass
		// 'main_store', so the two events name the same store.
		DravaRioSDK.Instance.TrackIapStore(DravaRioSDK.IapStoreActions.Open, "main_store");
	}

	public void OnTrackingIapStoreCloseBtn()
	{
		DravaRioSDK.Instance.TrackIapStore(DravaRioSDK.IapStoreActions.Close, "main_store");
	}

	public void OnTrackingCustomEventBtn()
	{
		Dictionary<string, string> customEventParams = new Dictionary<string, string>()
		{
			{"num_stars_gathered", "500"}, // can only send string values, so parse to string
			{"user_opened_chest", "yes"}
		};
		DravaRioSDK.Instance.TrackCustomEvent("my_custom_event", customEventParams);
	}

	public void OnTrackingGameProgressBtn()
	{
		DravaRioSDK.Instance.TrackGameProgression("new_stage_description");
	}

	public void OnTrackingManualIapBtn()
	{
		// Tracks with the VerificationFailed mode, while OnTrackingAutoTestModeIapBtn uses
		// SuccessWithAutoDetermineTestMode. In both, the receipt and transaction ids are
		// placeholder strings.
		DravaRioSDK.Instance.TrackIAP(DravaRioSDK.IapTrackingMode.VerificationFailed, 0.99f, "USD", "com.dravario.dummysku", 1, "placeholder_receipt_data", "placeholder_transaction_id");
	}

	public void OnTrackingAutoTestModeIapBtn()
	{
		DravaRioSDK.Instance.TrackIAP(DravaRioSDK.IapTrackingMode.SuccessWithAutoDetermineTestMode, 1.99f, "USD", "com.evvetec.dummysku_2", 1, "placeholder_receipt_data", "placeholder_transaction_id");
	}

	public void OnTrackingInGameCurrencyChange()
	{
		DravaRioSDK.Instance.TrackGameCurrencyChange("reward_claim", 100, -1, "main_menu", "stars", "s_01");
	}
#endregion // TrackingEvents


#region CustomerSupport
	public void OnCsPrepareBtn()
	{
		// Prepare and Show each return a bool, which is only logged and decides nothing else here.
		bool isSuccess = DravaRioSDK.Instance.PrepareCustomerSupport();
		LogToUI("[Customer Support] Prepare CS success: " + isSuccess);
	}

	public void OnCsShowFaqBtn()
	{
		bool isSuccess = DravaRioSDK.Instance.ShowCustomerSupport();
		LogToUI("[Customer Support] Show Help success: " + isSuccess);
	}

	public void OnCsGetNotificationCountBtn()
	{
		// Nothing is returned. The count arrives later through OnCsNotificationCountReceived,
		// whose handler is attached in Awake.
		DravaRioSDK.Instance.RequestCustomerSupportNotificationCount();
	}

	public void OnCsAddMetadataTag()
	{
		// The tag calls are static on DravaRioSDK rather than on Instance. Add and remove pass the
		// same tag, so one undoes the other.
		DravaRioSDK.AddCustomerSupportTags(new List<string>() {"fast-learner"});
	}

	public void OnCsRemoveMetadataTag()
	{
		DravaRioSDK.RemoveCustomerSupportTags(new List<string>() {"fast-learner"});
	}
#endregion //CustomerSupport


#region Ads
	public void OnAdsRewardedInitBtn()
	{
		LogToUI("[Ads] Initializing Rewarded Video");
		// The result is not returned. It arrives through RewardedVideoInitSuccess or
		// RewardedVideoInitFailure, and only success enables the Show button.
		DravaRioSDK.Instance.InitRewardedVideoAd(_dummyUserId);
	}

	public void OnAdsRewardedShowBtn()
	{
		LogToUI("[Ads] Trying to show rewarded video");
		// A false return is logged as not available. On a true return, reporting is left to the ad
		// handlers attached in OnEnable.
		if (!DravaRioSDK.Instance.ShowRewardedVideoAd())
		{
        	LogToUI("[Ads] Rewarded video ad not available");
		}
	}

	public void OnAdsInterstitialInitBtn()
	{
		LogToUI("[Ads] Initializing Interstitials");
		// Interstitials go through three steps in order: init, load, show. InterstitialInitSuccess
		// enables Load and InterstitialReady enables Show, so the buttons become usable in that
		// order.
		DravaRioSDK.Instance.InitInterstialAd(_dummyUserId, false);
	}

	public void OnAdsInterstitialLoadBtn()
	{
		LogToUI("[Ads] Loading Interstitial");
		DravaRioSDK.Instance.LoadInterstitialAd();
	}

	public void OnAdsInterstitialShowBtn()
	{
		// As with rewarded video, only a false return is logged here. A shown ad reports through
		// the interstitial handlers.
		if (!DravaRioSDK.Instance.ShowInterstitialAd())
		{
        	LogToUI("[Ads] Interstitial ad not available");
		}
	}
#endregion // Ads

#region Purchasing
	public void OnPurchasingInitializeBtn()
	{
		// Both handlers are attached before InitPurchasing is called, so a result raised by that
		// call already has a listener. Success enables the list and buy buttons, so those become
		// pressable only after a successful init.
		DravaRioSDK.OnPurchasingInitialized += (IStoreController controller) =>
		{
			LogToUI("[Purchasing] Initialization successful!");


			GameObject.Find("Canvas/Container_Purchasing/Button_List_Products").GetComponent<Button>().interactable = true;
			GameObject.Find("Canvas/Container_Purchasing/Button_Buy_10_Apples").GetComponent<Button>().interactable = true;
			GameObject.Find("Canvas/Container_Purchasing/Button_Buy_20_Apples").GetComponent<Button>().interactable = true;
			GameObject.Find("Canvas/Container_Purchasing/Button_Buy_30_Apples").GetComponent<Button>().interactable = true;
		};
		DravaRioSDK.OnPurchasingInitializeFailure += (string reason) =>
		{
			LogToUI(string.Format("[Purchasing] Initialization failed with reason: {0}", reason));
		};


		// The first string of each entry is the id the buy buttons pass to PurchaseProduct. For
		// example, Buy 20 Apples sends 'twenty', which matches the second entry here.
		List<CrossPlatformProduct> products = new List<CrossPlatformProduct>()
		{
			new CrossPlatformProduct("ten", "apples_10", "com.dravario.unityharness.apples_10", ProductType.Consumable),
			new CrossPlatformProduct("twenty", "apples_20", "com.dravario.unityharness.apples_20", ProductType.Consumable),
			new CrossPlatformProduct("thirty", "apples_30", "com.dravario.unityharness.apples_30", ProductType.Consumable)
		};
		DravaRioSDK.Instance.InitPurchasing(products, true);
	}

	public void OnPurchasingListProductsBtn()
	{
		// PuchasingAvailable guards the list call, so pressing the button before purchasing is
		// available logs a message instead of reading products.
		if (DravaRioSDK.Instance.PuchasingAvailable)
		{
			Product[] products = DravaRioSDK.Instance.ListAvailableProducts();
			StringBuilder sb = new StringBuilder();
			sb.Append("[Purchasing] Available products:");
			foreach(Product product in products)
			{
				// Each product becomes an indented block ending in a blank line. With two
				// products, the entry is the header followed by two such blocks.
				sb.Append("\n- definition.storeSpecificId: " + product.definition.storeSpecificId);
				sb.Append("\n  - definition.type: " + product.definition.type);
				sb.Append("\n  - metadata.localizedPrice: " + product.metadata.localizedPrice);
				sb.Append("\n  - metadata.isoCurrencyCode: " + product.metadata.isoCurrencyCode);
				sb.Append("\n");
			}

			LogToUI(sb.ToString());
		}
		else
		{
			LogToUI("[Purchasing] Puchasing not available");
		}
	}

	public void OnPurchasingBuy10ApplesBtn()
	{
		if (DravaRioSDK.Instance.PuchasingAvailable)
		{
			// Handlers are attached per press and removed by the callbacks themselves.
			// PurchaseSuccessful drops success and failure, PurchaseFailed drops all three, and
			// PurchaseVerificationComplete drops only itself.
			DravaRioSDK.OnProductPurchaseSuccess += PurchaseSuccessful;
			DravaRioSDK.OnProductPurchaseFailed += PurchaseFailed;
			// Will hang until the verification call fails or returns
			DravaRioSDK.OnPurchaseVerificationComplete += PurchaseVerificationComplete;

			// 'ten' is the id of the first CrossPlatformProduct registered in
			// OnPurchasingInitializeBtn.
			DravaRioSDK.Instance.PurchaseProduct("ten");
		}
		else
		{
			LogToUI("[Purchasing] Puchasing not available");
		}
	}

	public void OnPurchasingBuy20ApplesBtn()
	{
		if (DravaRioSDK.Instance.PuchasingAvailable)
		{
			// Each press adds one more copy of each handler, and each -= in the callbacks removes
			// one copy. Two presses before any callback therefore produce two log lines for that
			// callback.
			DravaRioSDK.OnProductPurchaseSuccess += PurchaseSuccessful;
			DravaRioSDK.OnProductPurchaseFailed += PurchaseFailed;
			// Will hang until the verification call fails or returns
			DravaRioSDK.OnPurchaseVerificationComplete += PurchaseVerificationComplete;

			DravaRioSDK.Instance.PurchaseProduct("twenty");
		}
		else
		{
			LogToUI("[Purchasing] Puchasing not available");
		}
	}

	public void OnPurchasingBuy30ApplesBtn()
	{
		if (DravaRioSDK.Instance.PuchasingAvailable)
		{
			DravaRioSDK.OnProductPurchaseSuccess += PurchaseSuccessful;
			DravaRioSDK.OnProductPurchaseFailed += PurchaseFailed;
			// Will hang until the verification call fails or returns
			DravaRioSDK.OnPurchaseVerificationComplete += PurchaseVerificationComplete;

			DravaRioSDK.Instance.PurchaseProduct("thirty");
		}
		else
		{
			LogToUI("[Purchasing] Puchasing not available");
		}
	}
#endregion // Purchasing

	public void OnLocalNotifInFiveSecondsBtn()
	{
		// The last argument matches the number in the title and message text: 5 here and 10 in the
		// next button.
		DravaRioSDK.Instance.ScheduleLocalNotification("Awesome title 5", "...with awesome message, 5 sec", 5);
	}

	public void OnLocalNotifInTenSecondsBtn()
	{
		DravaRioSDK.Instance.ScheduleLocalNotification("Awesome title 10", "...with awesome message, 10 sec", 10);
	}

	public void OnClearAlLocalNotificationsBtn()
	{
		DravaRioSDK.Instance.ClearAllLocalNotifications();
	}

//======================
#region Dynamic Game Data
	public void OnGetChannelDataBtn()
	{
		// The channel number 21 is fixed. The data comes back as a string to the callback, which
		// is where it is logged.
		DravaRioSDK.Instance.GetChannelData(21, (string channelData) =>
		{
			LogToUI("[Dynamic Game Data] Channel Data retrieved: " + channelData);
		});
	}
#endregion // Dynamic Game Data


#region Native
	public void OnShowNativeAlertBtn()
	{
		// Title, message and the two button labels come first, then two callbacks in the same
		// order as the labels: the first logs 'Yes' and the second logs 'No'.
		DravaRioSDK.Instance.ShowNativeAlert("'Lert Title", "Apple vs oranges", "Yes", "No",
			() =>
			{
				LogToUI("[Native] Native Alert response: Yes");
			},
			() =>
			{
				LogToUI("[Native] Native Alert response: No");
			}
		);
	}

	public void OnSetCustomPushIconBtn()
	{
		DravaRioSDK.Instance.SetCustomPushNotificationIcon("custom_icon");
	}
#endregion // Native


#region Other
	public void OnOtherClearPlayerPrefsBtn()
	{
		// PlayerPrefs.DeleteAll removes every stored key for the app, not only keys written by
		// this demo.
		PlayerPrefs.DeleteAll();
	}

	public void OnOtherForceUnityExceptionBtn()
	{
		// Thrown on purpose from a button handler. Nothing here catches it, so it reaches Unity's
		// handling of uncaught exceptions.
		throw new Exception("Forced Unity Exception from SampleRunner.cs");
	}

	public void OnOtherForceNativeExceptionBtn()
	{
		NativeUtils.ForceNativeException();
	}
#endregion // Other


//==================================================================================================
#region Facebook
	public void OnFBLoginBtn()
	{
		// Both Facebook buttons only log a warning and make no SDK call.
		TPLogger.LogWarning("ENABLE_FB_TESTING scripting define is not set");
	}

	public void OnFBShareBtn()
	{
		TPLogger.LogWarning("ENABLE_FB_TESTING scripting define is not set");
	}
#endregion // Facebook


//==================================================================================================
#region Ad callbacks
// Rewarded video
	private void RewardedVideoInitSuccess()
	{
		// Enable the show btn after init success
		GameObject.Find("Canvas/Container_Ads_Rewarded_Video/Button_2_Show").GetComponent<Button>().interactable = true;

		// The Show button is enabled just before this line, so it becomes pressable only after a
		// successful init.
		LogToUI("[Ads] Rewarded video ad successfully initialized");
	}
	private void RewardedVideoInitFailure(AdsError error)
	{
		// A failure only logs the code and description. No button state changes.
		LogToUI(string.Format("Init rewarded video ad error {0}: {1}", error.ErrorCode, error.Description));
	}

	private void RewardedVideoAdOpened()
	{
		LogToUI("[Ads] Rewarded video ad opened");
	}

	private void RewardedVideoAdClosed()
	{
		LogToUI("[Ads] Rewarded video ad closed");
	}

	private void VideoStart()
	{
		LogToUI("[Ads] Rewared video ad started");
	}

	private void VideoEnd()
	{
		LogToUI("[Ads] Rewared video ad ended");
	}

	private void VideoAvailabilityChanged(bool available)
	{
		// Fires on both gains and losses of availability. The flag says which, but the Show button
		// is not changed here.
		LogToUI("[Ads] Rewarded video ad availabiliy changed - available: " + available);
	}

	private void VideoAdReward(AdsPlacement placement)
	{
		// The placement carries the reward amount and name. For example, 5 of a reward named coins
		// is logged as 'reward: 5 coins'.
		LogToUI(string.Format("[Ads] Rewarded video ad event, placement: {0}, reward: {1} {2}", placement.PlacementName, placement.RewardAmount, placement.RewardName));
	}
	#endregion // Ad callbacks

//==================================================================================================
#region Interstitials
	private void InterstitialInitSuccess()
	{
		LogToUI("[Ads] Interstitial ad successfully initialized");

		// Load button
		GameObject.Find("Canvas/Container_Ads_Interstitials/Button_2_Load").GetComponent<Button>().interactable = true;
	}

	private void InterstitialInitFailed(AdsError error)
	{
		LogToUI(string.Format("Init interstitial ad error {0}: {1}", error.ErrorCode, error.Description));
	}

	private void InterstitialReady()
	{
		// The Show button is enabled here, so it becomes usable only once a load has produced a
		// ready ad.
		LogToUI("[Ads] Interstitial ad ready");

		// Show button
		GameObject.Find("Canvas/Container_Ads_Interstitials/Button_3_Show").GetComponent<Button>().interactable = true;
	}

	private void InterstitialLoadFailed(AdsError error)
	{
		LogToUI(string.Format("Interstitial load error {0}: {1}", error.ErrorCode, error.Description));
	}

	private void InterstitialShowSuccess()
	{
		LogToUI("[Ads] Interstitial ad successfully shown");
	}

	private void InterstitialShowFailed(AdsError error)
	{
		LogToUI(string.Format("Show interstitial ad error {0}: {1}", error.ErrorCode, error.Description));
	}

	private void InterstitialAdClicked()
	{
		LogToUI("[Ads] Interstitial ad clicked");
	}

	private void InterstitialAdOpened()
	{
		LogToUI("[Ads] Interstitial ad opened");
	}

	private void InterstitialAdClosed()
	{
		LogToUI("[Ads] Interstitial ad closed");
	}
	#endregion // Interstitials

//==================================================================================================
#region IAP
	private void PurchaseFailed(Product product, string reason)
	{
		// Remove event listeners
		DravaRioSDK.OnProductPurchaseSuccess -= PurchaseSuccessful;
		// All three handlers are removed here, so a failed purchase leaves none of them attached
		// for that press.
		DravaRioSDK.OnProductPurchaseFailed -= PurchaseFailed;
		// Will hang until the verification call fails or returns
		DravaRioSDK.OnPurchaseVerificationComplete -= PurchaseVerificationComplete;

		LogToUI(string.Format("[Purchasing] Failed to purchase {0} with reason: {1}", product.definition.storeSpecificId, reason));
	}

	private void PurchaseVerificationComplete(adjustComPurchase.ADJPVerificationInfo verificationInfo, Product product)
	{
		// Remove event listeners
		DravaRioSDK.OnPurchaseVerificationComplete -= PurchaseVerificationComplete;
		// Only this handler is removed, because success and failure were already dropped by
		// whichever of them ran. The state is printed by its enum name, together with the SDK's
		// message.
		LogToUI(string.Format("[Purchasing] Purchase verification complete for product: {0}, with verification state: {1}, message: {2}", product.definition.storeSpecificId, verificationInfo.VerificationState.ToString(), verificationInfo.Message));
	}

	private void PurchaseSuccessful(PurchaseEventArgs pEvtArgs)
	{
		// Remove event listeners
		DravaRioSDK.OnProductPurchaseSuccess -= PurchaseSuccessful;
		// The verification handler stays attached here, so the later verification result is still
		// logged.
		DravaRioSDK.OnProductPurchaseFailed -= PurchaseFailed;

		LogToUI(string.Format("[Purchasing] Successfully purchased {0}", pEvtArgs.purchasedProduct.definition.storeSpecificId));
	}
#endregion // IAP

//==================================================================================================
//==================================================================================================
//========= Utility
//==================================================================================================
#region Utility
	// Log to the on-screen window
	void LogToUI(string message)
	{
		// Each message is appended on a new line, and the text is never trimmed. _debugTxt is
		// assigned in Start, so a call before Start runs throws a NullReferenceException.
		_debugTxt.text += "\n" + message;
	}
#endregion
}
