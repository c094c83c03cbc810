/*
 * Shows a timed race sale. Start points each event graphic at the current race deal id. While
 * seconds remain, a countdown rereads the remaining time every second and switches to the
 * sale-ending text at zero. Exiting refreshes the HUD and slides the popup down before closing.
 */
using UnityEngine;
using System.Collections;

public class TimedSpecialOfferScreen : TTPopupBase
{
	public UILabel CountdownLabel;
	
	private TTStoreItem _itemToPurchase;
	
	public SpecialEventGraphic[] EventGraphics;
	
	void Awake()
	{
		PopupInit();
		
		
	}
	
	// Use this for initialization
	void Start()
	{
		// Update the special graphics
		string raceId = TTRuntime.Instance.Variables.raceDealRaceId;
		foreach (SpecialEventGraphic s in EventGraphics)
		{
			s.UpdateGraphic(raceId);
		}
			
		if (UserDataManager.Instance.userData.specialRaceOfferSecondsRemaining > 0)
		{
			StartCoroutine(DoCountdown());
		}
		else
		{
			CountdownLabel.text = iLoc.T((LocalizationKey)"lblSaleEnding");
		}
	}
	
	private IEnumerator DoCountdown()
	{
		while (gameObject != null && this != null)
		{
			// secs is reread from user data every second, so the label follows whatever updates
			// that value; once it reaches zero the loop ends.
			int secs = UserDataManager.Instance.userData.specialRaceOfferSecondsRemaining;
			if (secs > 0)
			{
				CountdownLabel.text = iLoc.T((LocalizationKey)"lblSaleEnds", new iLocHash(new string[]{ "time", UIUtils.GetTimeStringFromSecs(secs) }));
			}
			else
			{
				CountdownLabel.text = iLoc.T((LocalizationKey)"lblSaleEnding");
				break;
			}
			yield return new WaitForSeconds(1f);
			secs = UserDataManager.Instance.userData.specialRaceOfferSecondsRemaining;
		}
	}
	
	public void OnOfferOneSelected()
	{
		Logger.Error("Not ready yet");
	}
	
	public void OnOfferTwoSelected()
	{
		Logger.Error("Not ready yet");
	}
	
	public void OnOfferThreeSelected()
	{
		Logger.Error("Not ready yet");
	}
	
	public void OnExitScreen()
	{
		HUDScript.Instance.DoHUDUpdate();
		
		// Play click sound
		AudioManager.instance.PlayButtonSound();
		
		UIUtils.SlideDown(gameObject, 0.25f, ClosePopup);
	}
}
