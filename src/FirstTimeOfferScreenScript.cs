/*
 * Popup for three first-time offers. Each offer handler only logs an error. Exiting refreshes the
 * HUD, plays the button sound and slides the popup down before closing it.
 */
using UnityEngine;

public class FirstTimeOfferScreenScript : TTPopupBase
{
	public static readonly int FIRSTTIME_OFFER_DURATION = 1800;

	private void Awake()
	{
		PopupInit(true);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnOfferOneSelected()
	{
		Logger.Error("NOT IMPLEMENTED");
	}

	public void OnOfferTwoSelected()
	{
		Logger.Error("NOT IMPLEMENTED");
	}

	public void OnOfferThreeSelected()
	{
		Logger.Error("NOT IMPLEMENTED");
	}

	public void OnExitScreen()
	{
		HUDScript.Instance.DoHUDUpdate();
		AudioManager.instance.PlayButtonSound();
		UIUtils.SlideDown(base.gameObject, 0.25f, ClosePopup);
	}
}
