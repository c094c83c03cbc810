using UnityEngine;
using DravaRio;
using PhotoFinish.Storage;

/* Purpose: the game's start. The boot scene holds it after the persistent managers; it starts the data
 * managers nothing else starts, reads the save and answers IsReady. TTSceneManager then loads the UI scene. */
public class Bootstrap : MonoBehaviour
{
	public GameObject Splash;

	private static Bootstrap _instance;
	private static bool _isReady;

	public static bool IsReady()
	{
		return _isReady;
	}

	public static void FadeOutSplashScreen()
	{
		if (_instance != null && _instance.Splash != null)
			_instance.Splash.SetActive(false);
	}

	void Awake()
	{
		_instance = this;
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
