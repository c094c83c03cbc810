/*
 * Fills the win screen on start with the active horse, jockey and race title, and lets the player
 * share a screenshot or leave. For a championship mission the title uses the region's country and
 * the mission index, and a pulsing silk-unlock panel shows once that region's championships are
 * complete. Otherwise the title comes from a key built from the viewing region and the current
 * major mission. Sharing hides both buttons, waits for the screenshot callback, posts, then shows
 * them again.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class MajorWinScreenScript : MonoBehaviour {
	
	public GameObject ExitButton;
	public GameObject ShareButton;
	// labels
	public UILabel HorseLabel;
	public UILabel JockeyLabel;
	public UILabel RaceNameLabel;
	public GameObject JockeySilkUnlockHolder;
	public UILabel JockeySilkMessage;
	public UISprite JockeySilkFlag;
	public UISprite UnlockSprite;
	public UISprite JockeyShirtFlag;
	
	void  Start () {
		HorseLabel.text = UserHorseManager.GetActiveHorse().name;
		JockeyLabel.text = UserHorseManager.GetActiveHorse().jockeyname;

		// action show major event
		HorseManager.Instance.HideCPUHorses();

		JockeySilkUnlockHolder.SetActive(false);

		// Fallback index, kept when no major mission is found.
		int majorID = 5;
		// check for championship
		if (UserDataManager.Instance._activeMission.type == MissionManager.MissionType.Championship)
		{
			majorID =  UserDataManager.Instance._activeMission.idx;
			
			// rename race
			
			string country =  TTCountry.GetCountryFromRegion (RegionDataManager.Instance.CUR_REGION).ToString();
			
			string flag = TTCountry.GetSpriteNameFromCountry(TTCountry.GetCountryFromRegion(RegionDataManager.Instance.CUR_REGION));
			
			RaceNameLabel.text = (iLoc.T ( country,null)+" "+iLoc.T (LocalizationKey.Championship, null)+" "+majorID).ToUpper();
			
			
			if (RegionDataManager.Instance.IsEventTypeComplete(MissionManager.MissionType.Championship, RegionDataManager.Instance.CUR_REGION)) {
				JockeySilkUnlockHolder.SetActive (true);
				
				// Scales to 0.9 over one second with endless yoyo loops, so the panel pulses
				// between its own size and 0.9.
				JockeySilkUnlockHolder.transform.DOScale (0.9f,1f).SetEase (Ease.Linear).SetLoops (-1,LoopType.Yoyo);
				
				JockeySilkFlag.spriteName = flag;
				
				JockeyShirtFlag.spriteName =  flag;
				
				JockeySilkMessage.text = (iLoc.T ( country,null)+" "+iLoc.T (LocalizationKey.Jockey_Silk, null)+" "+iLoc.T (LocalizationKey.Unlocked, null)).ToUpper();
				
			}
			
			
		}else{ // others its major race championship
			
			if (RegionDataManager.Instance.GetCurMajorMission(-1) != null) {
				// The key uses idx minus one, e.g. mission idx 3 gives major 2.
				majorID =  RegionDataManager.Instance.GetCurMajorMission(-1).idx-1;
			}

			// E.g. region 1 and majorID 2 give "t1major2_name".
			string translateName = "t"+RegionDataManager.Instance.CUR_VIEWING_REGION+"major"+(majorID)+"_name";		
			
			RaceNameLabel.text = (iLoc.T (translateName,null).ToUpper() + " " + iLoc.T (LocalizationKey.CHAMPION, null).ToUpper());
			
		}		
		
		HUDScript.Instance.HideHUD();

	}
	
	public void OnShareButtonPressed()
	{
		// Hidden before the capture so they stay out of the screenshot; ReEnableControls turns
		// them back on.
		ExitButton.SetActive(false); // vis
		ShareButton.SetActive(false); // vis
		
		
		TTScreenshotMaker.Instance.GetScreenshot(OnShareReady);
		
		
		if(AudioManager.instance != null)
			AudioManager.instance.PlayButtonSound();
	}
	
	void OnShareReady(Texture2D screenGrab)
	{
		
		// Uses the major-mission index even when the screen followed a championship.
		int majorID = 5;		
		if (RegionDataManager.Instance.GetCurMajorMission(-1) != null) {
			majorID =  RegionDataManager.Instance.GetCurMajorMission(-1).idx-1;
		}
		
		string tweetMessage = iLoc.T ( "tweetMajorRace"+majorID, null);
		TTNativeUtils.Instance.ShareMedia(tweetMessage, screenGrab);
		// The texture is destroyed as soon as ShareMedia returns.
		GameObject.Destroy(screenGrab);
		
		ReEnableControls();
	}
	
	void ReEnableControls()
	{
		ExitButton.SetActive(true); // enable
		ShareButton.SetActive(true); // enable
	}
	
	
	public void  OnExitScreen (){
		if(AudioManager.instance != null)
			AudioManager.instance.PlayButtonSound();
		
		InGameFlowManager.Instance.Finish (string.Empty);
	}
}
