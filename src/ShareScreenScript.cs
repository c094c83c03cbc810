using UnityEngine;

public class ShareScreenScript : MonoBehaviour
{
	public GameObject ShareButton;
	public GameObject ExitButton;
	public UILabel HorseLabel;
	public UILabel JockeyLabel;
	
		
	// Use this for initialization
	void Start()
	{
		// Set the player and jockey labels
		HorseLabel.text = UserHorseManager.GetActiveHorse().name;
		JockeyLabel.text = UserHorseManager.GetActiveHorse().jockeyname;
		
		// Turn on any fancy special effects
		if (Helpers.instance.QUEUE_CUP_WIN == true)
		{
			BarnHelpers.Instance.ShowTrophyPresentation();
		}
		else
		{
			
			BarnHelpers.Instance.EnableActiveCinematicCamera();
		}
		
		// Remove the HUD
		HUDScript.Instance.HideHUD();
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	public void OnShareButtonPressed()
	{
		ShareButton.SetActive(false);
		ExitButton.SetActive(false);
		
		TTScreenshotMaker.Instance.GetScreenshot(OnShareReady);
		
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
	}
	
	private void OnShareReady(Texture2D screenGrab)
	{
		// Share the message
		TTNativeUtils.Instance.ShareMedia(iLoc.T((LocalizationKey)"tweetContender").ToString(), screenGrab);
		
		// Destroy screengrab
		Destroy(screenGrab);
		
		ShareButton.SetActive(true);
		ExitButton.SetActive(true);
	}
	
	public void OnExitScreen()
	{
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		
		// Turn off any fancy special effects
		BarnHelpers.Instance.HideTrophyPresentation();
		
		// Change screens
		if (Helpers.instance.QUEUE_CUP_WIN == true)
		{
			Helpers.instance.QUEUE_CUP_WIN = false;
			ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAP, ScreenTweens.NONE, false);
		}
		else
		{
			ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAINMENU, ScreenTweens.NONE, false);
		}
		
		// Add the HUD back
		HUDScript.Instance.ShowHUD();
	}
}
