/// <summary>
/// Holds string names for events and the parameter keys that go with them, grouped by event kind,
/// plus the RaceAction enum. No method runs here; it is all constants. Many key strings repeat
/// across groups, such as action, location, reward_id, hc_gained and sc_gained. Constants from
/// different groups can therefore produce the same key. Editing one string changes only that
/// constant and not its twins in other groups.
/// </summary>
public class TTEventNames
{
    // Standard Events
    public const string Event_AppLaunch 	= "app_launch";
    /// <summary>
    /// Event names are lower snake_case. Several of them, such as om_user, om_load, om_ftue and
    /// om_alias, carry the om_ prefix exactly as written.
    /// </summary>
    public const string Event_Iap_Buy 		= "buy_iap";
    public const string Event_Watch_ad 	= "watch_ad";
	/// <summary>
	/// Ad completed, clicked and skipped are separate event names alongside watch_ad, not values of
	/// a parameter.
	/// </summary>
	public const string Event_Ad_Completed	= "ad_completed";
	public const string Event_Ad_Clicked	= "ad_clicked";
	public const string Event_Ad_Skipped	= "ad_skipped";
    public const string Event_Race 		= "race";
    public const string Event_Horse_Breed_Training = "horse_breed_training";
    public const string Event_Horse_Breed_Complete = "horse_breed_complete";
    public const string Event_User 		= "om_user";
    public const string Event_Load 		= "om_load";
	public const string Event_FBConnect	= "facebook_connect";
    public const string Event_Ftue 		= "om_ftue";

    public const string Event_IGC_Item_Purchase = "igc_item_purchase";
    public const string Event_Claim_Reward = "claim_reward";
    public const string Event_Open_Crate = "open_crate";
    public const string Event_Popup = "popup";
    public const string Event_Alias = "om_alias";
	public const string Event_Tapjoy = "tapjoy";

    // Parameter Strings
    public const string Prop_Global_Idfa = "idfa";
    /// <summary>
    /// Global keys cover device identifiers and running totals. The premium and cash balances use
    /// the keys hc_balance and sc_balance, and later groups follow the same pattern for gains and
    /// spends.
    /// </summary>
    public const string Prop_Global_Idfv = "idfv";
    public const string Prop_Global_AndroidId = "aid";
    public const string Prop_Global_GoogleAdId = "gaid";
    public const string Prop_Global_TotalGameTime = "total_game_time";
    public const string Prop_Global_PremiumBalance = "hc_balance";
    public const string Prop_Global_CashBalance = "sc_balance";

    /// <summary>
    /// Load event keys. version, game_version, client_version and unity_version are four distinct
    /// keys, and nothing here ties them to one value.
    /// </summary>
    public const string Prop_Load_DeviceFamily = "device_family";
    public const string Prop_Load_DiskSpace = "free_disk_space";
    public const string Prop_Load_IP = "ip_address";
    public const string Prop_Load_FirstTime = "first_time_launch";
    public const string Prop_Load_UserLevel = "user_level";
    public const string Prop_Load_Version = "version";
    public const string Prop_Load_OS = "sys_os";
    public const string Prop_Load_Language = "system_language";
    public const string Prop_Load_UserRanking = "user_ranking";
    public const string Prop_Load_Platform = "platform";
    public const string Prop_Load_NetworkType = "network_type";
    public const string Prop_Load_GameVersion= "game_version";
    public const string Prop_Load_ClientVersion = "client_version";
    public const string Prop_Load_BundleId = "bundle_id";
    public const string Prop_Load_InstallMode = "install_mode";
    public const string Prop_Load_UnityVersion="unity_version";

    /// <summary>
    /// Iap keys map premium to hc_gained and cash to sc_gained. Prop_Iap_Location uses the same
    /// location string as the Item, Ads and later groups.
    /// </summary>
    public const string Prop_Iap_OfferingId = "offering_id";
    public const string Prop_Iap_TrackingId = "tracking_id";
    public const string Prop_Iap_Sku= "sku";
    public const string Prop_Iap_PremiumGained = "hc_gained";
    public const string Prop_Iap_CashGained = "sc_gained";
    public const string Prop_Iap_PriceUSD = "price_usd";
    public const string Prop_Iap_StoreCountry = "store_country";
    public const string Prop_Iap_IapStatus = "iap_status";
    public const string Prop_Iap_ReceiptData = "receipt_data";
    public const string Prop_Iap_Environment = "environment";
    public const string Prop_Iap_Location = "location";
    public const string Prop_Iap_TestPurchase = "test_purchase";

    /// <summary>
    /// User profile keys, sent under the plain strings shown, such as first_name and fb_id.
    /// </summary>
    public const string Prop_User_First = "first_name";
    public const string Prop_User_Last = "last_name";
    public const string Prop_User_InstallDate = "install_date";
    public const string Prop_User_LanguageCode = "language_code";
    public const string Prop_User_GameCenterId = "gamecenter_id";
    public const string Prop_User_GooglePlayId = "googleplay_id";
    public const string Prop_User_FacebookId = "fb_id";
    public const string Prop_User_City = "city";
    public const string Prop_User_Country = "country";
    public const string Prop_User_PlayerLevel = "player_level";
    public const string Prop_User_TotalSpendUSD = "total_spend_usd";
    public const string Prop_User_MaxLevel = "max_level_reached";
    public const string Prop_User_SilkColor = "silk_color";

    /// The amount of attempts the user has done with the online wagering feature.
    public const string Prop_User_WagerAttempts = "wager_attempts";

    /// <summary>
    /// Values follow declaration order: Win 0, Lose 1, Quit 2, Restart 3, Start 4. Inserting a
    /// member anywhere but the end shifts every later value, which matters wherever the number
    /// rather than the name is stored or sent.
    /// </summary>
    public enum RaceAction { Win, Lose, Quit, Restart, Start }
    /// <summary>
    /// The action key is shared with the Facebook, FTUE, Ads, Popup and later action groups, all
    /// spelled action.
    /// </summary>
    public const string Prop_Race_Action = "action";
    public const string Prop_Race_Race_Id = "race_id";
    public const string Prop_Race_Race_Name = "race_name";
    public const string Prop_Race_Race_Type = "race_type";
    public const string Prop_Race_Race_Tier = "race_tier";
    /// <summary>
    /// Race gains reuse hc_gained and sc_gained, the same strings as the Iap, Item, Reward, Ads and
    /// Crate groups.
    /// </summary>
    public const string Prop_Race_Hc_Gained = "hc_gained";
    public const string Prop_Race_Sc_Gained = "sc_gained";
    public const string Prop_Race_Energy_Balance = "energy_balance";
    public const string Prop_Race_Horse_Type = "horse_type";
    public const string Prop_Race_Horse_Tier = "horse_tier";
    public const string Prop_Race_Horse_Speed = "horse_speed";
    public const string Prop_Race_Horse_Accel = "horse_accel";
    public const string Prop_Race_Horse_Stamina = "horse_stamina";
    public const string Prop_Race_Horse_Finish = "horse_finish";
    public const string Prop_Race_Energy_Spend = "energy_spend";
    public const string Prop_Race_Crown_Gained = "crown_gained";
    public const string Prop_Race_Crown_Balance = "crown_balance";
    public const string Prop_Race_Crate_Remaining_Time = "crate_remaining_time";
    /// <summary>
    /// The five bonus keys line up with RaceType.RaceBonus fields Start, Fame, Finish, Odds and
    /// Wager. Wager is reported on its own, just as GetTotal leaves it out.
    /// </summary>
    public const string Prop_Race_Start_Bonus = "start_bonus";
    public const string Prop_Race_Fame_Bonus = "fame_bonus";
    public const string Prop_Race_Finish_Bonus = "finish_bonus";
    public const string Prop_Race_Odds_Bonus = "odds_bonus";
    public const string Prop_Race_Wager_Bonus = "wager_bonus";
    public const string Prop_Race_Wager_Bet_Amount = "wager_bet_amt";
    public const string Prop_Race_Wager_Win_Amount = "wager_win_amt";
    public const string Prop_Race_Wager_Premium_Cost = "wager_prem_cost";

    /// <summary>
    /// Training and Breed both use horse_type, horse_tier, training_type, max_point, current_point
    /// and training_count with identical strings, and both share horse_type and horse_tier with the
    /// Race group.
    /// </summary>
    public const string Prop_Training_Horse_Type = "horse_type";
    public const string Prop_Training_Horse_Tier = "horse_tier";
    public const string Prop_Training_Training_Type = "training_type";
    public const string Prop_Training_Max_Point = "max_point";
    public const string Prop_Training_Current_Point = "current_point";
    public const string Prop_Training_Point_To_Gain = "point_to_gain";
    public const string Prop_Training_Training_Count = "training_count";
    public const string Prop_Training_Time_Remain = "time_remain";
    /// <summary>
    /// hc_spend is shared with the Item group.
    /// </summary>
    public const string Prop_Training_Hc_Spend = "hc_spend";

    public const string Prop_Breed_Horse_Type = "horse_type";
    public const string Prop_Breed_Horse_Tier = "horse_tier";
    public const string Prop_Breed_Training_Type = "training_type";
    public const string Prop_Breed_Max_Point = "max_point";
    public const string Prop_Breed_Current_Point = "current_point";
    public const string Prop_Breed_Training_Count = "training_count";
    /// <summary>
    /// max_used appears only in the Breed group.
    /// </summary>
    public const string Prop_Breed_Max_Used = "max_used";

    /// <summary>
    /// These are the same reward keys as the Ads and Crate groups, plus item_price, which the
    /// Reward group also uses.
    /// </summary>
    public const string Prop_Facebook_Action = "action";
    public const string Prop_Facebook_Reward_Id = "reward_id";
    public const string Prop_Facebook_Reward_Name = "reward_name";
    public const string Prop_Facebook_Item_Price = "item_price";
    public const string Prop_Facebook_Hc_Gained = "hc_gained";
    public const string Prop_Facebook_Sc_Gained = "sc_gained";

    /// <summary>
    /// step is the same string as Prop_Item_Step. ftue_version, step_number and the three timing
    /// keys belong only to this group.
    /// </summary>
    public const string Prop_FTUE_Step = "step";
    public const string Prop_FTUE_Step_Number = "step_number";
    public const string Prop_FTUE_Ftue_Version = "ftue_version";
    public const string Prop_FTUE_Time_Since_Last = "time_since_last";
    public const string Prop_FTUE_Time_Since_Start = "time_since_start";
    public const string Prop_FTUE_Total_Game_Time = "total_ftue_game_time";
    public const string Prop_FTUE_Action = "action";

    /// <summary>
    /// The Item group carries spend and gained keys for both currencies, plus item_amount and
    /// currency.
    /// </summary>
    public const string Prop_Item_Location = "location";
    public const string Prop_Item_Item_Name = "item_name";
    public const string Prop_Item_Item_Id = "item_id";
    public const string Prop_Item_Item_Category = "item_category";
    public const string Prop_Item_Hc_Spend = "hc_spend";
    public const string Prop_Item_Sc_Spend = "sc_spend";
    public const string Prop_Item_Item_Amount = "item_amount";
    public const string Prop_Item_Currency = "currency";
    public const string Prop_Item_Step = "step";
    public const string Prop_Item_Sc_Gained = "sc_gained";
    public const string Prop_Item_Hc_Gained = "hc_gained";

    /// <summary>
    /// item_name and offering_id repeat the strings used by the Item and Iap groups.
    /// </summary>
    public const string Prop_Reward_Item_Name = "item_name";
    public const string Prop_Reward_Offering_Id = "offering_id";
    public const string Prop_Reward_Item_Price = "item_price";
    public const string Prop_Reward_Type = "type";
    public const string Prop_Reward_Reward_Name = "reward_name";
    public const string Prop_Reward_Hc_Gained = "hc_gained";
    public const string Prop_Reward_Sc_Gained = "sc_gained";
    public const string Prop_Reward_Energy_Awarded = "energy_awarded";
    /// <summary>
    /// day_collected belongs only to the Reward group.
    /// </summary>
    public const string Prop_Reward_Day_Collected = "day_collected";

    public const string Prop_Ads_Action = "action";
    public const string Prop_Ads_Reward_Id = "reward_id";
    public const string Prop_Ads_Reward_Name = "reward_name";
    public const string Prop_Ads_Hc_Gained = "hc_gained";
    public const string Prop_Ads_Sc_Gained = "sc_gained";
    /// <summary>
    /// energy_gained is shared with the Crate group. The Reward group uses energy_awarded instead.
    /// </summary>
    public const string Prop_Ads_Energy_Gained = "energy_gained";
    public const string Prop_Ads_Placement = "placement";
    public const string Prop_Ads_Location = "location";

    /// <summary>
    /// Crate keys are a subset of the Ads reward keys, with the same strings.
    /// </summary>
    public const string Prop_Crate_Reward_Id = "reward_id";
    public const string Prop_Crate_Reward_Name = "reward_name";
    public const string Prop_Crate_Hc_Gained = "hc_gained";
    public const string Prop_Crate_Sc_Gained = "sc_gained";
    public const string Prop_Crate_Energy_Gained = "energy_gained";

    /// <summary>
    /// Popup keys other than action are popup_ prefixed.
    /// </summary>
    public const string Prop_Popup_Action = "action";
    public const string Prop_Popup_Popup_Id = "popup_id";
    public const string Prop_Popup_Popup_Name = "popup_name";
    public const string Prop_Popup_Popup_Type = "popup_type";
    public const string Prop_Popup_Popup_Location = "popup_location";

    /// <summary>
    /// The Alias keys are om_ prefixed and differ from the Global identifier keys. The Global group
    /// uses idfa, gaid and aid, while these use om_idfa, om_google_aid and om_android_id.
    /// </summary>
    public const string Prop_Alias_Idfa = "om_idfa";
    public const string Prop_Alias_Gaid = "om_google_aid";
    public const string Prop_Alias_AndroidId = "om_android_id";
	
	// Tapjoy
	public const string Prop_Tapjoy_Action		= "action";
	/// <summary>
	/// This location is the plain key. The group below uses ad_location instead.
	/// </summary>
	public const string Prop_Tapjoy_Location	= "location";
	public const string Prop_Tapjoy_Hc_Gained	= "hc_gained";
	public const string Prop_Tapjoy_Sc_Gained	= "sc_gained";
	
	// General Ads
	public const string Prop_Ad_Type 		= "ad_type";	
	/// <summary>
	/// ad_type and ad_location are separate strings from the Ads group's placement and location
	/// keys.
	/// </summary>
	public const string Prop_Ad_Location	= "ad_location";
}
