/*
 * Supplies string names for screens and for screen transition tweens. Almost every value is a
 * static field holding a fixed string. SCREEN_MAP is a property that chooses between two map
 * screens on every read. It checks a stored player preference first and falls back to a runtime
 * variable when no preference is stored.
 */
using UnityEngine;


/// <summary>
/// Each tween name's value is the same as its field name.
/// </summary>
public static class ScreenTweens
{
    public static string TWEEN_DOWN = "TWEEN_DOWN";
    public static string TWEEN_UP = "TWEEN_UP";
    public static string TWEEN_LEFT = "TWEEN_LEFT";
    public static string TWEEN_RIGHT = "TWEEN_RIGHT";
    public static string NONE = "NONE";
}


public static class Screens
{
    public static string HUD = "HUD";

    public static string SCREEN_INTRO 					= "IntroScreen";
    /// <summary>
    /// This is worked out again on each read and never cached. If the UseOldMap pref is stored as
    /// 0, it returns MapScreenScroll. If it is stored as 1 or any other nonzero value, it returns
    /// MapScreen. If no pref is stored, shouldUseNewMap decides, and true gives MapScreenScroll.
    /// </summary>
    public static string SCREEN_MAP
    {
        get
        {
            string ReturnString = "MapScreen";
            // A stored pref always overrides the runtime flag.
            if (PlayerPrefs.HasKey(PlayerPrefKeys.UseOldMap))
            {
                if(PlayerPrefs.GetInt(PlayerPrefKeys.UseOldMap) == 0)
                {
                    ReturnString = "MapScreenScroll";
                }
            }
            else
            {
                // This branch reads TTRuntime.Instance.Variables, so the runtime must exist
                // whenever no pref is stored.
                if (TTRuntime.Instance.Variables.shouldUseNewMap)
                {
					ReturnString = "MapScreenScroll";
                }
            }
            return ReturnString;
        }
    }
    /// <summary>
    /// Holds the same string as SCREEN_MAP's scroll branch, for callers that want the scrolling map
    /// whatever the settings say.
    /// </summary>
    public static string SCREEN_MAP_SCROLL = "MapScreenScroll";
    public static string SCREEN_OPTIONS 				= "OptionsScreen";
    public static string SCREEN_MAINMENU 				= "MainMenuScreen";
    public static string SCREEN_UPGRADES 				= "UpgradesScreen";
    public static string SCREEN_LOADING 				= "LoadingScreen";
    public static string SCREEN_LOADING_NOIMAGE 		= "LoadingScreenNoImage";
    public static string SCREEN_HORSEAPPEARANCE 		= "HorseAppearanceScreen";
    /// <summary>
    /// SCREEN_HORSEBREEDING and SCREEN_SHIPBUILDER hold the same string, so both names refer to one
    /// screen.
    /// </summary>
    public static string SCREEN_HORSEBREEDING 			= "ShipBuilderScreen";
    public static string SCREEN_MYSTABLE 				= "MyStableScreen";
    public static string SCREEN_TRIPLECROWNINTRO 		= "TripleCrownIntroScreen";
    public static string SCREEN_SHARE 					= "ShareScreen";
    public static string SCREEN_CREDITS 				= "CreditsScreen";
    public static string SCREEN_MAJORWIN 				= "MajorWinScreen";
    public static string SCREEN_AGESELECT 				= "AgeSelectionScreen";
    public static string SCREEN_DAILYBONUS 				= "DailyBonusScreen";
    public static string SCREEN_DEBUGRACE 				= "DebugRaceSelectScreen";
    public static string SCREEN_HORSESELECT 			= "HorseSelectScreen";
    public static string SCREEN_FOALTRAINING 			= "FoalHomeScreen";
    public static string SCREEN_FOALREADYTORACE 		= "FoalReadyToRaceScreen";
    public static string SCREEN_MAGAZINECOVER 			= "MagazineCoverScreen";
    public static string SCREEN_TARGETEDOFFER 			= "TargetedOfferScreen";
    public static string SCREEN_ONLINESTAKES 			= "OnlineStakesScreen";
    public static string SCREEN_IAP 					= "IAPScreen";
    public static string SCREEN_ONLINE_STAKES_LEADERBOARD = "OnlineStakesLeaderboard";
    public static string SCREEN_SHIPBUILDER             = "ShipBuilderScreen";
    public static string SCREEN_RACEINTRO               = "RaceIntroScreen";

    public static string SCREEN_GAMEPLAYHUD             = "GameplayHud";
    public static string SCREEN_RACEFINISHBRIEF         = "RaceFinishBrief";
    public static string SCREEN_RACEFINISHFULL          = "RaceFinishFull";
    public static string SCREEN_COUNTDOWN               = "CountdownScreen";

    public static string SCREEN_ONLINERACEINTRO         = "OnlineRaceIntroScreen";
    public static string SCREEN_MAJORRACEINTRO          = "MajorRaceIntroScreen";
}
