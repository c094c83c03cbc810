/*
 * Drives the stable screen, where the player pages through regions (tiers) one at a time to see
 * that tier's horse and stats, and jumps to the breeding, upgrades or appearance screens. Awake
 * activates the scene's user camera control and puts the camera button into its non-camera state.
 * Start fixes the back-navigation target, reads the current region into _viewingRegion and calls
 * Initialize. The left and right handlers wrap _viewingRegion within 1..MAX_REGIONS and call
 * Initialize again, which refreshes the lock panel, the stable camera and an animated stats panel.
 * Navigation handlers copy _viewingRegion into RegionDataManager.CUR_REGION before loading the
 * next screen after a short delay.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

public class MyStableScreenScript : MonoBehaviour
{	
	[Header( "Panel Components" )]
	public UIPanel			PrimaryPanel;
	
	public GameObject		CameraButton;
	public GameObject		CamIconCamera;
	public GameObject		CamIconClose;
	
	[Header( "Labels" )]
	public UILabel			CurHorseLabel;
	public UILabel			CurTierLabel;
	
	[Header( "Stats" )]
	public GameObject		StatsObject;
	public UILabel			TotalEarningsLabel;
	public UILabel			TotalRacesLabel;
	public UILabel			FinishesLabel;
	public UILabel			HorseValueLabel;
	public UILabel			FastestFullLabel;
	public UILabel			FastestSprintLabel;
	
	[Header( "Buttons" )]
	public GameObject		AppearanceButton;
	public GameObject		BreedingButton;
	public GameObject		UpgradesButton;
	public GameObject		RightButton;
	public GameObject		LeftButton;
	public GameObject		LockPanel;
	public UILabel			BreedingButtonLabel;

	/// <summary>
	/// 1-based tier/region shown on screen, kept in 1..MAX_REGIONS by the arrow handlers and used
	/// as the tier for horse lookups.
	/// </summary>
	private int				_viewingRegion;
	private TTUserCameraControl _userCameraControl;
	/// <summary>
	/// Starts true so the single ToggleCameraMode call in Awake flips it to false, the normal UI
	/// view.
	/// </summary>
	private bool			_inCameraMode = true;
	private Vector3			_defaultCamButtonPos;
	/// <summary>
	/// Kept so a new panel fade can kill the previous one before starting.
	/// </summary>
	private Tweener			_alphaTween;

	
	void Awake() 
	{
		_userCameraControl = FindObjectOfType<TTUserCameraControl>();
		_userCameraControl.Activate();

		// get the default 'out of camera' location;
		_defaultCamButtonPos = CameraButton.transform.localPosition;
		// From the initial true state this one toggle shows the camera icon, hides the close icon,
		// moves the button to its stored position and fades PrimaryPanel toward alpha 1. It must
		// come after the position capture above, which it reads.
		ToggleCameraMode();  // switch and immediately switch back(hacky but it works)
	}

	void Start() 
	{
		BarnHelpers.Instance.RefreshStable( false );

		// restore the last screen that was loaded before this one
		if (ScreenManager.Instance.GetLastScreenName() != Screens.SCREEN_MAINMENU){

			// if we are about to load the MainMenu as a return but this screen was NOT the one that loaded it
			// we need to reset the lastscreen to prevent a loop
			if (ScreenManager.Instance.GetLastScreenName() == Screens.SCREEN_UPGRADES ||
			    ScreenManager.Instance.GetLastScreenName() == Screens.SCREEN_HORSEBREEDING ||
			    ScreenManager.Instance.GetLastScreenName() == Screens.SCREEN_HORSEAPPEARANCE ||
			    ScreenManager.Instance.GetLastScreenName() == Screens.SCREEN_MYSTABLE){
				// Back now leads to the main menu instead of into one of the stable's own
				// sub-screens or itself.
				ScreenManager.Instance.ResetLastScreen (Screens.SCREEN_MAINMENU);
			}else{
				// Any other previous screen sends back to the map. When the main menu was last,
				// the stored last screen is left as it is.
				ScreenManager.Instance.ResetLastScreen (Screens.SCREEN_MAP);
			}
		}

		ScreenManager.Instance.SetBackgroundVisibility( false );
		BarnHelpers.Instance.EnableMainCamera();
		// Seed the viewed tier from the game's current region.
		_viewingRegion = RegionDataManager.Instance.CUR_REGION;

		Initialize();
	}

	public void OnLeftSelected() 
	{
		_viewingRegion--;
		// Wraps below 1 to the top tier: with MAX_REGIONS 5, going left from 1 gives 0 and then 5.
		if( _viewingRegion <= 0 )
			_viewingRegion = RegionDataManager.Instance.MAX_REGIONS;
		RegionDataManager.Instance.ChangeCurViewingRegion( _viewingRegion );
		UIUtils.PunchScale( LeftButton, Vector3.zero, 0.3f );
		Initialize();

		AudioManager.instance.PlayButtonSound();
	}
	
	public void OnRightSelected()
	{
		_viewingRegion++;
		// Wraps past the top back to 1: with MAX_REGIONS 5, going right from 5 gives 6 and then 1.
		if( _viewingRegion > RegionDataManager.Instance.MAX_REGIONS )
			_viewingRegion = 1;
		RegionDataManager.Instance.ChangeCurViewingRegion( _viewingRegion );
		UIUtils.PunchScale( RightButton, Vector3.zero, 0.3f );
		Initialize();
		
		AudioManager.instance.PlayButtonSound();
	}
	
	private void Initialize()
	{
		Horse curHorse = UserHorseManager.GetHorseByTier( _viewingRegion );
		
		// The lock panel covers the screen when the region is locked or its horse is not an adult.
		// The whoosh only plays for an open stable with an adult horse.
		if( RegionDataManager.Instance.GetIsRegionLocked(_viewingRegion) || curHorse.lifeStage != Horse.LifeStage.ADULT ) {
			LockPanel.SetActive( true );	
		} else {
			LockPanel.SetActive( false );
			AudioManager.instance.PlayWhooshSound();
		}
		
		// select the stable camera
		BarnHelpers.Instance.ShowStableCamera( _viewingRegion );

		// Snap the stats to rest, slide them below the visible area in 0.15s, then swap in the new
		// horse's text while hidden and slide back in over 0.3s. For a screen height of 768 the
		// hidden y is -384-100 = -484.
		TTUtils.ResetToZero( StatsObject.transform );
		float stableHeight = ScreenManager.Instance.GetNGUIScreenSize().y;
		StatsObject.transform.DOLocalMoveY( -(stableHeight/2)-100, 0.15f, false).OnComplete( () => 
	        {
				// curHorse is captured by the lambda, so the labels show the horse looked up when
				// this Initialize ran.
				UpdateHorseDetails( curHorse );
        		StatsObject.transform.DOLocalMoveY( 0, 0.3f, false);
	        }
		);
		
		// if the current viewing is less than the max, populate the button name
		if( _viewingRegion < RegionDataManager.Instance.MAX_REGIONS ) {
			// Names the tier breeding would produce: viewing tier 2 shows tier 3. The top tier has
			// no next tier, so its label has no number.
			BreedingButtonLabel.text = iLoc.T("lblBreeding") + " - " + iLoc.T("tier") + " " + (_viewingRegion+1);
		}
		else {
			BreedingButtonLabel.text = iLoc.T("lblBreeding");
		}
	}
	
	/// <summary>
	/// Foals get a foal tag and their breed, adults get their name only, and any other stage shows
	/// the localized TBD.
	/// </summary>
	private void UpdateHorseDetails( Horse curHorse )
	{
		if( curHorse.lifeStage == Horse.LifeStage.FOAL ) {
			CurHorseLabel.text = curHorse.name + " (" + iLoc.T("FOAL") + ")";
			CurTierLabel.text = iLoc.T("TIER") + " " + _viewingRegion + " " + iLoc.T(curHorse.breed);
		}
		else if( curHorse.lifeStage == Horse.LifeStage.ADULT ) {
			CurHorseLabel.text = curHorse.name;
			CurTierLabel.text = iLoc.T("TIER") + " " + _viewingRegion;
		}
		else {
			CurHorseLabel.text = iLoc.T("TBD"); // not sure we hit this case
			CurTierLabel.text = iLoc.T("TIER") + " " + _viewingRegion;
		}
		
		// Stats only appear for an adult in an unlocked region. Every other case blanks all six
		// labels.
		if( curHorse.lifeStage == Horse.LifeStage.ADULT && !RegionDataManager.Instance.GetIsRegionLocked(_viewingRegion) ) {
			// Both "#,0" and "N0" give digit grouping with no decimals, so 1234567 becomes
			// 1,234,567.
			TotalEarningsLabel.text = iLoc.T("statTotalEarnings") + ": $" + curHorse.stats.totalEarnings.ToString("#,0");
			TotalRacesLabel.text = iLoc.T("statTotalRaces")+ ": " + curHorse.stats.starts;
			FinishesLabel.text = iLoc.T("statFinishes") + ": " + curHorse.stats.firsts + " (" + iLoc.T("place1") + "), " + 
				curHorse.stats.seconds + " (" + iLoc.T("place2") + "), " + curHorse.stats.thirds + " (" + iLoc.T("place3") + ")";
			
			HorseValueLabel.text = iLoc.T("statHorseValue") + ": $" + curHorse.stats.horseValue.ToString("N0");
			
			string fastestFull = iLoc.T("TBD");
			// A fastest time of 999 or more counts as no recorded race and shows TBD. Otherwise
			// "F" gives two decimals, so 61.5 shows as 61.50s.
			if (curHorse.stats.fastestFull < 999)
			{
				fastestFull = curHorse.stats.fastestFull.ToString("F");
			}
			FastestFullLabel.text = iLoc.T("statFastestFull") + ": " + fastestFull + "s";
			
			string fastestSprint = "TBD";
			if (curHorse.stats.fastestSprint < 999)
			{
				fastestSprint = curHorse.stats.fastestSprint.ToString("F");
			}
			FastestSprintLabel.text = iLoc.T("statFastestSprint") + ": " + fastestSprint + "s";
		}
		else {
			TotalEarningsLabel.text = string.Empty;
			TotalRacesLabel.text = string.Empty;
			FinishesLabel.text = string.Empty;
			HorseValueLabel.text = string.Empty;
			FastestFullLabel.text = string.Empty;
			FastestSprintLabel.text = string.Empty;
		}
	}


#region 'Navigation Callbacks'

	public void OnBreedingSelect( GameObject btn )
	{
		if( AudioManager.instance != null )
			AudioManager.instance.PlayButtonSound();

		string msg = string.Empty;
		// Top tier: there is nothing to breed into, so only an info popup appears and the button
		// does not punch.
		if (_viewingRegion == RegionDataManager.Instance.MAX_REGIONS)
		{
			PopupButton okayButton = new PopupButton(LocalizationKey.OKAY, gameObject);

			msg = "No new horses available at the end of the game.";
			ScreenManager.Instance.CreateFTUEPopup(iLoc.T("INFORMATION"), iLoc.T("popupBreedingNotAvailable") + " " + msg, okayButton, false, false);
			return;
		}

		int nextTier = _viewingRegion + 1;
		Horse nextHorse = UserHorseManager.GetHorseByTier( nextTier );
		Horse curHorse = UserHorseManager.GetHorseByTier( _viewingRegion );

		UIUtils.PunchScale( btn, Vector3.zero, 0.3f );

		// Breeding opens only when the next tier has no horse yet (NONE) and this tier's horse is
		// an adult. Each other case explains why in a popup.
		if (nextHorse.lifeStage == Horse.LifeStage.NONE)
		{
			if (curHorse.lifeStage == Horse.LifeStage.ADULT)
			{
				// Store the tier so the breeding screen works on the one being viewed.
				RegionDataManager.Instance.CUR_REGION = _viewingRegion;
				StartCoroutine(LoadScreenWithDelay(Screens.SCREEN_HORSEBREEDING,0.4f));
			}
			else
			{
				PopupButton okayButton = new PopupButton(LocalizationKey.OKAY, gameObject);

				msg = "You need a completed tier " + _viewingRegion + " scull.";
				ScreenManager.Instance.CreateFTUEPopup(iLoc.T("INFORMATION"), iLoc.T("popupBreedingNotAvailable") + " " + msg, okayButton, false, false);
			}
		}
		else
		{
			PopupButton okayButton = new PopupButton(LocalizationKey.OKAY, gameObject);

			msg = "You have already built a tier " + nextTier + " scull.";
			ScreenManager.Instance.CreateFTUEPopup(iLoc.T("INFORMATION"), iLoc.T("popupBreedingNotAvailable") + " " + msg, okayButton, false, false);
		}
	}

	public void OnUpgradeSelect( GameObject btn ) 
	{
		// Hands the viewed tier to the next screen through the shared region value.
		RegionDataManager.Instance.CUR_REGION = _viewingRegion;
		
		if( AudioManager.instance != null )
			AudioManager.instance.PlayButtonSound();
		
		UIUtils.PunchScale( btn, Vector3.zero, 0.3f );
		StartCoroutine(LoadScreenWithDelay(Screens.SCREEN_UPGRADES,0.4f));
	}

	public void OnAppearanceSelect( GameObject btn ) 
	{
		RegionDataManager.Instance.CUR_REGION = _viewingRegion;
		
		if( AudioManager.instance != null )
			AudioManager.instance.PlayButtonSound();
		
		UIUtils.PunchScale( btn, Vector3.zero, 0.3f );
		StartCoroutine(LoadScreenWithDelay(Screens.SCREEN_HORSEAPPEARANCE,0.4f));
	}

	/// <summary>
	/// The 0.4s default wait outlasts the 0.3s punch-scale, so the press animation finishes before
	/// the screen changes.
	/// </summary>
	private IEnumerator LoadScreenWithDelay(string screenName,float delay = 0.4f)
	{
		yield return new WaitForSeconds(delay);
		ScreenManager.Instance.InitializeNewScreen( screenName, "TWEEN_NONE", true );
	}

#endregion

	private void OnDestroy()
	{
		// Undoes the Activate call made in Awake.
		if (_userCameraControl != null)
		{
			_userCameraControl.Deactivate();
		}
	}


#region Camera

	public void ToggleCameraMode() 
	{	
		UIUtils.PunchScale( CameraButton, Vector3.zero, 0.3f );
		AudioManager.instance.PlayButtonSound();
		_inCameraMode = !_inCameraMode;
		CamIconCamera.SetActive( !_inCameraMode );
		CamIconClose.SetActive( _inCameraMode );
		float alpha = 0.0f;
		// Camera mode lifts the button to y 85 and fades PrimaryPanel out to 0 so the stable is
		// unobstructed. Leaving camera mode returns the button to its Awake position and fades the
		// panel back to 1.
		if (_inCameraMode) // we are going up
		{
			CameraButton.transform.DOLocalMoveY( 85, 0.3f, false);
		}
		else // we are going down
		{
			CameraButton.transform.DOLocalMoveY( _defaultCamButtonPos.y, 0.3f, false);
			alpha = 1.0f;
		}
		
		// Stop any running fade without completing it, so two tweens never drive
		// PrimaryPanel.alpha at once.
		_alphaTween.Kill(false);
		_alphaTween = DOTween.To (()=> PrimaryPanel.alpha, x=> PrimaryPanel.alpha = x, alpha, 0.5f);
	}

#endregion

}
