/*
 * Gathers the string keys the SDK shares across its parts: event names, event property names,
 * PlayerPrefs keys, metadata keys and tags, plus one spending figure. Every member is a const, so
 * each value is compiled into the code that uses it, and changing one needs those callers rebuilt.
 * Changing a PlayerPrefs key also leaves values saved under the old key unreachable.
 */
namespace DravaRio {
    // This class holds system wide constants
    // All low level SDK names (event names, variables names, etc.) should go here.
    public class TPSystemNames {
        // System wide game events names.
        public const string Event_AppLaunch = "app_launch";
        /// <summary>
        /// Other code uses the string values, not these member names, so edit a value only together
        /// with whatever reads it.
        /// </summary>
        public const string Event_Tutorial_Complete = "tutorial_complete";
        public const string Event_Iap_Buy = "buy_iap";
        public const string Event_Iap_Fail = "fail_iap";
        public const string Event_Ad = "ad_event";
        public const string Event_CS = "cs_event";
        public const string Event_Custom = "custom_event";
        public const string Event_LevelProgress = "level_progress";

        // External connectivity ID properties.
        public const string Prop_Connectivity_FacebookId = "facebook_id";
        public const string Prop_Connectivity_GamecenterId = "gamecenter_id";
        /// <summary>
        /// Prop_Connectivity_GooglPlayId and CSMetadataKey_GoolgePlayId share the value
        /// googleplay_id, and both Facebook members share facebook_id. The members stay separate so
        /// each group can change on its own.
        /// </summary>
        public const string Prop_Connectivity_GooglPlayId = "googleplay_id";

        public const string Prop_Build_TesterFlag = "tester_flag";
        public const string Prop_Build_GameVersion = "app_version";
        public const string Prop_Build_GameVersionBuild = "app_version_build";
        public const string Prop_Build_BundleId = "bundle_id";
        // System wide game event attributes constants.
        public const string Prop_Device_Tpdid = "tpdid";
        public const string Prop_Device_Install_Key = "install_key";
        public const string Prop_Device_Test_Device = "test_device";
        public const string Prop_Device_AndroidAId = "andi";
        public const string Prop_Device_OS = "device_os";
        public const string Prop_Device_Model = "device_model";
        public const string Prop_Device_SdkVersion = "sdk_version";
        public const string Prop_Device_OsVersion = "os_version";
        public const string Prop_Lifecycle_IsFirstLaunch = "is_first_launch";
        public const string Prop_Event_Name = "evtname";
        public const string Prop_Event_Name_Sub = "evtname_sub";
        public const string Prop_Current_Level = "current_level";

        // IAP event attribute names.
        public const string Prop_Iap_Sku = "sku";
        public const string Prop_Iap_PriceUSD = "price_usd";
        public const string Prop_Iap_StoreCountry = "store_country";
        public const string Prop_Iap_IapStatus = "iap_status";
        public const string Prop_Iap_ReceiptData = "receipt_data";
        public const string Prop_Iap_TransactionId = "transaction_id";

        //Ad attribute names
        public const string Prop_Ad_Type = "ad_type";
        public const string Prop_Ad_Location = "ad_location";

        // Player Prefs.
        public const string PlayerPrefs_LocalSpendAmount = "dravario.sdk.local_spend_amount";
        public const string PlayerPrefs_LocalCurrencyIsoCode = "dravario.sdk.local_currency_iso_code";
        public const string PlayerPrefs_CurrentLevel = "dravario.sdk.current_level";
        /// <summary>
        /// TPDeviceInfo reads and writes the install key under this name, so renaming it makes
        /// every existing install generate a new key.
        /// </summary>
        public const string PlayerPrefs_InstallId = "dravario.sdk.install_id";
        /// <summary>
        /// Keep this value exactly as written, spelling included, because flags saved by earlier
        /// runs are found only by this exact string.
        /// </summary>
        public const string PlayerPrefs_PreviouslyLaunched = "dravario.sdk.game_previously_lanched";
        public const string PlayerPrefs_Editor_Idfa = "dravario.sdk.editor_idfa";
        public const string PlayerPrefs_Editor_Idfv = "dravario.sdk.editor_idfv";
        public const string PlayerPrefs_Editor_Gaid = "dravario.sdk.editor_gaid";
        public const string PlayerPrefs_Editor_Android_Id = "dravario.sdk.editor_android_id";
        public const string PlayerPrefs_Tpdid = "dravario.sdk.tpdid";
        public const string PlayerPrefs_IsTestDevice = "dravario.sdk.is_test_device";

        // CS Metadata.
        public const string CSMetadataKey_LocalSpend = "local_spend";
        public const string CSMetadataKey_LocalCurrency = "local_currency";
        public const string CSMetadataKey_PlayerUserId = "player_userid";
        public const string CSMetadataKey_PlayerUsername = "player_username";
        public const string CSMetadataKey_GamecentreId = "gamecentre_id";
        public const string CSMetadataKey_GoolgePlayId = "googleplay_id";
        public const string CSMetadataKey_FacebookId = "facebook_id";
        public const string CSMetadataKey_FtueCompleted = "ftue_completed";
        public const string CSMetadataKey_LevelProgression = "game_progression";
        public const string CSMetaDataKey_AdvertisingId = "advertising_id";
        public const string CSMetaDataKey_SandboxMode = "sandbox_mode";

        // tags
        public const string CSTag_LocalPayer = "local_payer";
        /// <summary>
        /// Tag values, kept apart from the metadata keys above.
        /// </summary>
        public const string CSTag_LocalWhale = "local_whale";

        // CS References.
        public const float WhaleSpendAmount = 99f;
    }
}
