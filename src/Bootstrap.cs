using UnityEngine;
using DravaRio;
using PhotoFinish.Storage;

/* Purpose: the game's start. The boot scene holds it after the persistent managers; it starts the data
 * managers nothing else starts, reads the save and answers IsReady. TTSceneManager then loads the UI scene. */
public class Bootstrap : MonoBehaviour
{
	private static bool _isReady;

	public static bool IsReady()
	{
		return _isReady;
	}

	// The player shows no splash screen, so there is nothing to fade.
	public static void FadeOutSplashScreen()
	{
	}

	void Awake()
	{
		DravaRioSDK.Instance.Initialize();

		TextAssetManager assets = TextAssetManager.Instance;
		RegionDataManager.Initialize(assets.MISSION_DATA.text);
		UpgradeManager.Initialize(assets.UPGRADE_DATA.text);
		UserHorseManager.Initialize();
		PersistentData.Register(UpgradeManager.Instance);
		PersistentData.Register(UserHorseManager.Instance);
		PersistentData.Register(RegionDataManager.Instance);
		PersistentData.Load();

		LocalNotifications.Initialize(iLoc.T("notifTitle"));
		TTAnalyticsManager.Instance.Initialize();
		_isReady = true;
	}
}
