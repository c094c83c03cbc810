/*
 * Plays the foal's graduation reveal. Start blanks the four rating bars and labels, hides the
 * continue button and starts a coroutine that fills each bar and counts up its label in turn, then
 * graduates the foal to an adult. The continue button slides in whether or not a foal exists. Its
 * popup leads to GoToMainMenu, which recolors the next tier's horse and marks persistent data
 * dirty.
 */
using PhotoFinish;
using PhotoFinish.Storage;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class FoalReadyToRaceScreenScript : MonoBehaviour
{
	private const int MAX_BAR_WIDTH = 521;

	[Header("Objects")]
	public GameObject ContinueButton;
	public GameObject FlashScrim;
	public GameObject FlashSprite;

	[Header("Attributes")]
	public UILabel Finish;
	public UILabel Stamina;
	public UILabel Accel;
	public UILabel TopSpeed;
	public UILabel BornDateLabel;
	public UILabel HorseTypeLabel;
	public UISprite FinishBar;
	public UISprite StaminaBar;
	public UISprite AccelBar;
	public UISprite TopSpeedBar;

	// Use this for initialization
	void Start ()
	{
		ContinueButton.SetActive(false);
        FlashScrim.SetActive(false);
        FlashSprite.SetActive(false);

        AccelBar.fillAmount = 0;
        FinishBar.fillAmount = 0;
        TopSpeedBar.fillAmount = 0;
        StaminaBar.fillAmount = 0;

        Accel.text = "??";
        Finish.text = "??";
        TopSpeed.text = "??";
        Stamina.text = "??";

        BornDateLabel.text = string.Empty;
        HorseTypeLabel.text = string.Empty;
		
		HUDScript.Instance.DisableBackButton();
		ScreenManager.Instance.ResetLastScreen(Screens.SCREEN_MAINMENU);
		
		StartCoroutine(DoBarAnimationSequence());
	}

	IEnumerator DoBarAnimationSequence()
    {
		
		
		Horse foal = UserHorseManager.GetFoalIfExists();

        if(foal != null)
        {
			BornDateLabel.text = iLoc.T("lblBorn") + ": " + foal.bornDate.ToShortDateString();
			HorseTypeLabel.text = iLoc.T("TIER") + " " + foal.tier + " " + iLoc.T(foal.breed).ToUpper();
	        // The bar's maximum depends on tier: tier 2 gives 300, so an attribute of 150 fills
	        // half the bar.
	        float maxAttr = (foal.tier + 1) * 100;
	        
            yield return new WaitForSeconds(0.4f);
            
            AudioManager.instance.PlayRatingCountupSound();
            // Each DoBarAnimation waits 1.2 s, so the four bars fill one after another over about
            // 4.8 s.
            yield return DoBarAnimation(foal.attr1, maxAttr, TopSpeed, TopSpeedBar);
            AudioManager.instance.PlayRatingCountupSound();
            yield return DoBarAnimation(foal.attr2, maxAttr, Accel, AccelBar);
			AudioManager.instance.PlayRatingCountupSound();
            yield return DoBarAnimation(foal.attr3, maxAttr, Stamina, StaminaBar);
			AudioManager.instance.PlayRatingCountupSound();
            yield return DoBarAnimation(foal.attr4, maxAttr, Finish, FinishBar);
		
	        yield return new WaitForSeconds(0.05f);
	        
	        // Graduation comes only after every bar has shown the foal's attributes.
	        FoalManager.Instance.GraduateFoalToAdult();
        }
        
        StartCoroutine(ScreenManager.Instance.CustomTransitionUpFromBottom(ContinueButton));
	}

	void OnFoalToAdult(Horse adultHorse)
	{
		
	}

	public void OnContinueClicked()
	{
		PopupButton yesPB = new PopupButton("OKAY", base.gameObject, "GoToMainMenu");
		ScreenManager.Instance.CreateFTUEPopup(iLoc.T("tutRegionDefeatedTitle"), iLoc.T("lblFoalIsAdult"), yesPB);
	}
	
	public void GoToMainMenu()
	{
		HUDScript.Instance.DisableBackButton();
	
		ScreenManager.Instance.ResetLastScreen(Screens.SCREEN_MAINMENU);
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAINMENU, "TWEEN_NONE", true);

		// update jersey for player's model based on horse he/she finalized
		Horse finalizeHorse = UserHorseManager.GetHorseByTier(UserHorseManager.GetActiveHorse().tier + 1);
		Color newColor = UIUtils.GetColorForRegion(UserHorseManager.GetActiveHorse().tier + 1);
		finalizeHorse.shellcolor = newColor;
		finalizeHorse.trimcolor = Color.white;
		finalizeHorse.oarcolor = newColor;

		PersistentData.SetDirty(true);
	}

    IEnumerator DoBarAnimation(float curAttr, float maxAttr, UILabel label, UISprite bar)
    {
        // The fill fraction for the bar: 150 of 300 gives 0.5.
        float pctOfFullWidth = curAttr / maxAttr;

        DOTween.To(() => bar.fillAmount, x => bar.fillAmount = x,
                   pctOfFullWidth, 1.2f);

        // The label counts from 0 to the attribute truncated to an int over 1 s, inside the 1.2 s
        // that the bar tween and the wait take.
        ScreenManager.Instance.AnimateText(label, 0, (int)curAttr, 1.0f, 0.0f);

        yield return new WaitForSeconds(1.2f);
    }
}
