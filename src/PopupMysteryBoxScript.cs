/*
 * Presents a mystery box reward popup. Initialize hands the box's collectible rewards to the
 * MysteryBoxPresentation and, half a second later, opens the box as if it had been clicked.
 * ConsumeMysteryBox removes the box through ResourceManager and, for crown boxes, also deducts
 * MysteryBoxManager.MAX_CROWNS crowns.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMysteryBoxScript : TTPopupBase 
{
	private MysteryBox	_theBox;
	private List <CollectibleReward>	_collectiblesToAward;
	
	public MysteryBoxPresentation MysteryBoxAnimation;
	private void Awake()
	{
		base.PopupInit(true);
        // The presentation gets a back-reference to this popup before any Initialize call.
        MysteryBoxAnimation.ParentPopup = this;
	}
	
	public void Initialize (MysteryBox box)
	{
		// Invoke looks the method up by its name string, so the string must match
		// AnimateInMysteryBox; the fields below are set well before the 0.5-second delay ends.
		Invoke ("AnimateInMysteryBox", 0.5f);
		
		_theBox = box;
		_collectiblesToAward = box.CollectibleRewards;
		MysteryBoxAnimation.SetRewards (_collectiblesToAward);

	    Logger.Info("COLLECTABLE REWARD LENGTH = " + _collectiblesToAward.Count, "cyan");

    }
	
	private void AnimateInMysteryBox ()
	{
		MysteryBoxAnimation.OnBoxClicked ();
	}
	
	public void OnScreenPress ()
	{
		MysteryBoxAnimation.OnBoxClicked ();
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
	}
	
	public void OnCloseClicked ()
	{
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		Invoke ("OnPopupHidden", 0.1f);
	}
	
	public void ConsumeMysteryBox ()
	{
		ResourceManager.Instance.ConsumeMysteryBox (_theBox);
		if (_theBox.IsCrownBox)  //if we used crowns to get the box, deduct crowns
		{
			ResourceManager.Instance.DeductCrowns (MysteryBoxManager.MAX_CROWNS);
		}

		if (HUDScript.Instance != null)
			HUDScript.Instance.DoHUDUpdate();
	}
	
	private void OnPopupHidden()
	{
		if (HUDScript.Instance != null)
			HUDScript.Instance.DoHUDUpdate();
		ClosePopup ();
	}


    private MysteryBox GetHackBox()
    {
        MysteryBox box = new MysteryBox();

        return box;
    }

}
