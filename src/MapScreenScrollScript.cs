/*
 * Runs the map screen: it shows one region at a time, fills the event buttons and the event info
 * pane for the selected mission, and decides whether pressing play starts a race or opens a
 * guiding popup. ScreenInit is the hub. Start, every page change and the skip-gameplay path call
 * it. It refreshes the buttons, slides them in according to _isForward, selects a default mission
 * via SelectButtonOnScreenInit, and then runs DoPopupChecks. The selected mission lives in
 * UserDataManager.Instance._activeMission, and every pane, icon and race check reads it from
 * there. The _allowInput flag serialises taps, drags and page tweens. It is cleared whenever an
 * action starts and set again only once the info pane has appeared or a mission attempt has been
 * handled.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PhotoFinish;

using DG.Tweening;

/// <summary>
/// Swiping and the arrow buttons tween SlidingContainer off to one side and then step PageChanger.
/// The page-changed event then makes HandleOnPageChanged snap the container back and rebuild the
/// screen for the new region.
/// </summary>
public class MapScreenScrollScript : MonoBehaviour
{
    public HorseStatsModule HorseStats;

    public UILabel EventHeaderLabel;
    public UILabel EventDescriptionLabel;
    public UILabel EventRewardAmountLabel;

    public GameObject CircuitRaceButton;
    public GameObject MajorEventButton;
    public GameObject TrainingButton;
    public GameObject ChampionsButton;
    public GameObject BarnButton;

    public GameObject BouncyArrow;
    public GameObject OnlineStakesPoppit;

    public CountryMap Map;

    public GameObject ReqIcon01;
    public GameObject ReqIcon02;
    public GameObject ReqIcon03;
    public GameObject ReqIcon04;
    public UILabel HorseNameLabel;

    public GameObject MyHorseReqIcon;
    public GameObject RequirementReqIcon;
    public UISprite Compare;
    public UISprite Check;
    public UISprite UpgradeButtonIcon;

    public GameObject RequirementsPopup;

    public GameObject EventInfoPane;

    public GameObject EventLockPanel;
    public GameObject EventLockPanelIcon;

    public GameObject LevelContainer;

    public GameObject BottomBacking;

    public UnityEngine.Texture2D DefaultHeader;
    public UnityEngine.Texture2D Major1Header;
    public UnityEngine.Texture2D Major2Header;
    public UnityEngine.Texture2D Major3Header;

    public GameObject AnimatedHighlight;

    public UIWidget SlidingContainer;
	public PageDotComponent PageChanger;

    /// <summary>
    /// Main input gate. It starts false and only becomes true on the first screen transition-in,
    /// when the info pane finishes showing, or when a delayed mission attempt runs. While it is
    /// false, button handlers, dragging and page changes are all ignored.
    /// </summary>
    private bool _allowInput = false;
    /// <summary>
    /// Set by OnDrag and cleared on release or once a drag crosses the paging threshold in Update.
    /// While it is set, the paging arrow handlers do nothing.
    /// </summary>
    private bool _isDragging = false;
    /// <summary>
    /// Pointer position captured in OnPress. Update measures the horizontal drag offset against it.
    /// </summary>
    private Vector3 _origTouchPos;
    /// <summary>
    /// Direction of the last page change. ScreenInit uses it to pick the side the buttons and map
    /// slide in from, and Map.SetNextMap receives it too.
    /// </summary>
    private bool _isForward = true;
    /// <summary>
    /// Stays false until ScreenInit sees the region selector active. SelectButtonOnScreenInit
    /// passes this flag as animateIn, so the first qualifying init shows the info pane without
    /// animating and later inits animate it.
    /// </summary>
    private bool _hasLevelContainerAnimatedOnce = false;
    public UISprite LeftPagingArrow;
    public UISprite RightPagingArrow;

    public Transform MapButtonCenteringTransform;

    public HorseAppearanceIcon HorseIcon;
    public MapHeaderImage MapHeader;
    public UISprite ChampionButtonFlag;
    public UISprite WeatherSprite;
    public UILabel RaceTypeLabel;
    public GameObject SilkUnlock;
	public UISprite SilkUnlockFlag;
	public UILabel SilkUnlockLabel;

	/// <summary>
	/// Severity ranking for the upgrade warning icon. SetIconStatus only ever raises
	/// _eventUpgradeMaxState from NORMAL to RECCOMENDED to REQUIRED, and UpdateReqIcons resets it
	/// to NORMAL before each pass.
	/// </summary>
	public enum UpgradeState
	{
		NORMAL,
		RECCOMENDED,
		REQUIRED
	}

	/// <summary>
	/// Worst requirement state found during the current UpdateReqIcons pass. It is read at the end
	/// of that pass to choose the UpgradeButtonIcon sprite.
	/// </summary>
	private UpgradeState _eventUpgradeMaxState = UpgradeState.NORMAL;

	/// <summary>
	/// The transition handler is subscribed here, before Start runs, so the first transition-in of
	/// this screen is caught. The arrow stays hidden until ScreenInit finds the major event button
	/// inactive.
	/// </summary>
	private void Awake ()
	{
        ScreenManager.OnScreenTransitionIn += HandleOnScreenTransitionIn;
        this.BouncyArrow.SetActive(false);
	}

    /// <summary>
    /// The handler unsubscribes itself, so only the first screen transition-in enables input and
    /// disables the barn 3D cameras.
    /// </summary>
    private void HandleOnScreenTransitionIn(string screenName)
    {
        ScreenManager.OnScreenTransitionIn -= HandleOnScreenTransitionIn;
        this._allowInput = true;
		BarnHelpers.Instance.Disable3dCameras();
    }

	/// <summary>
	/// The viewing region is reset to the player's current region before the first ScreenInit. The
	/// page-change handler is attached only afterwards, so the initial SetPageIndex call inside
	/// ScreenInit happens before this screen listens for page changes.
	/// </summary>
	private void Start()
	{
        RegionDataManager.Instance.ChangeCurViewingRegion(RegionDataManager.Instance.CUR_REGION);
		this.ScreenInit();

		PageDotComponent.OnPageChanged += HandleOnPageChanged;
	}

    /// <summary>
    /// The container is detached from its anchor so the tween can move it; without this the anchor
    /// would keep pulling it back. The page index only advances when the 0.5 s slide to -1136
    /// completes, which in turn fires HandleOnPageChanged. Input stays locked until the new page's
    /// info pane is shown.
    /// </summary>
    private void OnNextPageClicked()
    {
        if (_allowInput == true && _isDragging == false)
        {
            SlidingContainer.SetAnchor((Transform)null);
			this.SlidingContainer.transform.DOLocalMoveX(-(1136), 0.5f).OnComplete(this.PageChanger.IncrementPage);
            _allowInput = false;
        }
    }

	/// <summary>
	/// Mirror of OnNextPageClicked. It slides to +1136 and decrements the page when the tween
	/// completes.
	/// </summary>
	private void OnPrevPageClicked()
	{
        if (_allowInput == true && _isDragging == false)
        {
            SlidingContainer.SetAnchor((Transform)null);
			this.SlidingContainer.transform.DOLocalMoveX(1136, 0.5f).OnComplete(this.PageChanger.DecrementPage);
            _allowInput = false;
        }
	}

    /// <summary>
    /// Direction is worked out by comparing the old and new viewing regions. For example, going
    /// from 3 to 4 gives forward and 4 to 3 gives backward. The two wrap cases below override this,
    /// so 10 to 1 counts as forward and 1 to 10 as backward.
    /// </summary>
    private void HandleOnPageChanged(int idx)
	{
        int prevCurViewingRegion = RegionDataManager.Instance.CUR_VIEWING_REGION;
        RegionDataManager.Instance.ChangeCurViewingRegion(idx);

        int curViewingRegion = RegionDataManager.Instance.CUR_VIEWING_REGION;
        if(prevCurViewingRegion < curViewingRegion)
        {
            this._isForward = true;
        }
        else
        {
            this._isForward = false;
        }

        // EDGE CASES
        if(curViewingRegion == 1 && prevCurViewingRegion == RegionDataManager.Instance.MAX_REGIONS)
        {
            // came from the last region and retraced, to the beginning
            this._isForward = true;
        }

        if (curViewingRegion == RegionDataManager.Instance.MAX_REGIONS && prevCurViewingRegion == 1)
        {
            // came from the first region and retraced, to the last 
            this._isForward = false;
        }

        // The container and its first child are put back at the origin and re-anchored here,
        // because the drag or page tween left them off-screen. The arrows are dimmed until the
        // info pane callback restores them.
        this.SlidingContainer.transform.localPosition = Vector3.zero;
        this.SlidingContainer.transform.GetChild(0).transform.localPosition = Vector3.zero;
        this.SlidingContainer.SetAnchor(this.transform); // TRACK ANCHOR
        this.SetPagingArrowsVisiblyEnabled(false);
        this.ScreenInit();
	}

	/// <summary>
	/// The arrows are never deactivated, only faded. Full alpha means paging is available, and 0.33
	/// means a transition is still running.
	/// </summary>
	private void SetPagingArrowsVisiblyEnabled (bool VisiblyEnabled)
	{
		if (VisiblyEnabled) 
		{
			this.LeftPagingArrow.alpha = 1.0f;
			this.RightPagingArrow.alpha = 1.0f;
		} 
		else 
		{
			this.LeftPagingArrow.alpha = 0.33f;
			this.RightPagingArrow.alpha = 0.33f;
		}	
	}

	/// <summary>
	/// Resets the button to its active look first, with the icon fully opaque, scale feedback on
	/// and no check mark. Only then, if the event type is complete in the viewing region, does it
	/// dim the icon to 0.33, disable the scale effect and show the check.
	/// </summary>
	private void SetIsButtonComplete(GameObject myButton, string myRaceType, UISprite icon)
	{
		UISprite checkMarkSprite = myButton.transform.FindChild ("Check").GetComponent<UISprite>();
        UIButtonScale bScale = myButton.GetComponent<UIButtonScale>();

		icon.alpha = 1.0f;
        bScale.enabled = true;

        checkMarkSprite.enabled = false;

        if (RegionDataManager.Instance.IsEventTypeComplete(myRaceType, RegionDataManager.Instance.CUR_VIEWING_REGION))
        {
            bScale.enabled = false;
            checkMarkSprite.enabled = true;
            icon.alpha = 0.33f;
        }
	}

	/// <summary>
	/// Every branch follows the same order. Lock and check are cleared, the lock display or the
	/// count holder is chosen from isRegionLocked, and the completion test runs last. That way a
	/// completed event always shows its check and hides its count, even when the region is locked,
	/// in which case the lock stays visible too. Each block is skipped when its button or its
	/// CountHolder child is missing.
	/// </summary>
	private void UpdateEventButtons(bool isRegionLocked)
	{
		// AMATEUR EVENTS
        if (this.CircuitRaceButton != null && CircuitRaceButton.transform.FindChild("CountHolder") != null)
        {
            Transform lockDisplay = CircuitRaceButton.transform.FindChild("LockDisplay");
            Transform countHolderDisplay = CircuitRaceButton.transform.FindChild("CountHolder");
            UISprite eventIcon = CircuitRaceButton.transform.FindChild("EventTypeIcon").GetComponent<UISprite>();

            eventIcon.spriteName = "CircuitRaceImage";
            UILabel countLabel = countHolderDisplay.FindChild("CountLabel").GetComponent<UILabel>();

			countLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress ("Exhibition Race", RegionDataManager.Instance.CUR_VIEWING_REGION);

            GameObject checkObj = lockDisplay.FindChild("check").gameObject;
            GameObject lockObj = lockDisplay.FindChild("lock").gameObject;
            checkObj.SetActive(false);
            lockObj.SetActive(false);

            if (isRegionLocked == true)
            {
                lockDisplay.gameObject.SetActive(true);
                countHolderDisplay.gameObject.SetActive(false);
                lockObj.SetActive(true);
            }
            else
            {
                lockDisplay.gameObject.SetActive(false);
                countHolderDisplay.gameObject.SetActive(true);
            }

            // show complete if it is complete
            if (RegionDataManager.Instance.IsEventTypeComplete("Exhibition Race", RegionDataManager.Instance.CUR_VIEWING_REGION))
            {
                lockDisplay.gameObject.SetActive(true);
                checkObj.SetActive(true);
                countHolderDisplay.gameObject.SetActive(false);
            }
        }


        // MAJOR EVENTS
        if (this.MajorEventButton != null && MajorEventButton.transform.FindChild("CountHolder") != null)
        {
            Transform lockDisplay = MajorEventButton.transform.FindChild("LockDisplay");
            Transform countHolderDisplay = MajorEventButton.transform.FindChild("CountHolder");
            UISprite eventIcon = MajorEventButton.transform.FindChild("EventTypeIcon").GetComponent<UISprite>();

            eventIcon.spriteName = "MajorRaceImage";
            UILabel countLabel = countHolderDisplay.FindChild("CountLabel").GetComponent<UILabel>();

			countLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress ("Major Event", RegionDataManager.Instance.CUR_VIEWING_REGION);

            GameObject checkObj = lockDisplay.FindChild("check").gameObject;
            GameObject lockObj = lockDisplay.FindChild("lock").gameObject;
            checkObj.SetActive(false);
            lockObj.SetActive(false);

            if (isRegionLocked == true)
            {
                lockDisplay.gameObject.SetActive(true);
                countHolderDisplay.gameObject.SetActive(false);
                lockObj.SetActive(true);
            }
            else
            {
                lockDisplay.gameObject.SetActive(false);
                countHolderDisplay.gameObject.SetActive(true);
            }

            // show complete if it is complete
            if (RegionDataManager.Instance.IsEventTypeComplete("Major Event", RegionDataManager.Instance.CUR_VIEWING_REGION))
            {
                lockDisplay.gameObject.SetActive(true);
                checkObj.SetActive(true);
                countHolderDisplay.gameObject.SetActive(false);
            }
        }

        // TRAINING
        if (this.TrainingButton != null)
        {
            Transform lockDisplay = this.TrainingButton.transform.FindChild("LockDisplay");
            UISprite eventIcon = TrainingButton.transform.FindChild("EventTypeIcon").GetComponent<UISprite>();

            eventIcon.spriteName = "OnlineStakesImage";

            GameObject lockObj = lockDisplay.FindChild("lock").gameObject;
            lockObj.SetActive(false);

            if (isRegionLocked)
            {
                lockDisplay.gameObject.SetActive(true);
                lockObj.SetActive(true);
            }
            else
            {
                lockDisplay.gameObject.SetActive(false);
            }

            // The training button has no count and no completion state. Instead it refreshes the
            // online-stakes hint, which depends on the player's cash and the amateur mission's
            // requirements.
            CheckForOnlineStakesHelperPoppit();
        }

        // CHAMPIONS
        if (this.ChampionsButton != null && ChampionsButton.transform.FindChild("CountHolder") != null)
        {
            Transform lockDisplay = this.ChampionsButton.transform.FindChild("LockDisplay");
            Transform countHolderDisplay = this.ChampionsButton.transform.FindChild("CountHolder");
            UISprite eventIcon = this.ChampionsButton.transform.FindChild("EventTypeIcon").GetComponent<UISprite>();

            eventIcon.spriteName = "ChampionShipImage";
            UILabel countLabel = countHolderDisplay.FindChild("CountLabel").GetComponent<UILabel>();

			countLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress ("Championship", RegionDataManager.Instance.CUR_VIEWING_REGION);

            CountryEnum curCountryCode = TTCountry.GetCountryFromRegion(RegionDataManager.Instance.CUR_VIEWING_REGION);
            this.ChampionButtonFlag.spriteName = TTCountry.GetSpriteNameFromCountry(curCountryCode);

            GameObject checkObj = lockDisplay.FindChild("check").gameObject;
            GameObject lockObj = lockDisplay.FindChild("lock").gameObject;
            checkObj.SetActive(false);
            lockObj.SetActive(false);

			// The championship button is also locked in an unlocked region until the championship
			// is unlocked there.
			if (isRegionLocked == true || RegionDataManager.Instance.IsChampionshipUnlockedInRegion(RegionDataManager.Instance.CUR_VIEWING_REGION) == false)
            {
                lockDisplay.gameObject.SetActive(true);
                countHolderDisplay.gameObject.SetActive(false);
                lockObj.SetActive(true);
            }
            else
            {
                lockDisplay.gameObject.SetActive(false);
                countHolderDisplay.gameObject.SetActive(true);
            }

            // show complete if it is complete
            if (RegionDataManager.Instance.IsEventTypeComplete("Championship", RegionDataManager.Instance.CUR_VIEWING_REGION))
            {
                lockDisplay.gameObject.SetActive(true);
                checkObj.SetActive(true);
                countHolderDisplay.gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Hides every event button, the info pane, the requirements popup, the lock panel and the map,
	/// so that ScreenInit's slide-in coroutines start from a blank screen.
	/// </summary>
	private void DisableElements()
	{
        this.CircuitRaceButton.SetActive(false);
		this.ChampionsButton.SetActive(false);
        this.MajorEventButton.SetActive(false);
        this.TrainingButton.SetActive(false);
        this.EventInfoPane.SetActive(false);
        this.BarnButton.SetActive(false);
        this.RequirementsPopup.SetActive(false);
        this.EventLockPanel.SetActive(false);
        this.EventLockPanelIcon.SetActive(false);
        Map.gameObject.SetActive(false);
	}

	/// <summary>
	/// With skipAnimation true, it only refreshes the buttons, reselects the amateur event and runs
	/// popup checks. This path comes from the skip-gameplay branch of TryActiveMission, which sets
	/// _allowInput to true first so that OnAmateurEventClicked's guard can pass.
	/// </summary>
	private void ScreenInit(bool skipAnimation = false)
	{
        bool isRegionLocked = RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION);
		this.UpdateEventButtons(isRegionLocked);

        if (skipAnimation == true)
        {
            OnAmateurEventClicked();
            this.DoPopupChecks(true);
            return;
        }

        // The anchors are updated before DisableElements hides the pane, so it reappears at its
        // anchored layout.
        if(this.EventInfoPane != null && this.EventInfoPane.GetComponent<UIWidget>() != null)
        {
            this.EventInfoPane.GetComponent<UIWidget>().UpdateAnchors();
        }

        // The back target is reset so that leaving the map returns to the main menu.
        ScreenManager.Instance.SetBackgroundVisibility(true);
        ScreenManager.Instance.ResetLastScreen(Screens.SCREEN_MAINMENU);
		this.DisableElements ();
        // The map receives the new region and the direction, even though the map object was just
        // hidden. It only reappears through the slide-in further down.
        Map.SetNextMap(RegionDataManager.Instance.CUR_VIEWING_REGION, _isForward);

        if (this.LevelContainer != null && this.LevelContainer.GetComponent<PageDotComponent>())
		{
			this.LevelContainer.GetComponent<PageDotComponent>().SetPageIndex (RegionDataManager.Instance.CUR_VIEWING_REGION, true);
		}

		if (HUDScript.Instance != null)
		{
			HUDScript.Instance.ShowHUD();
			HUDScript.Instance.DoHUDUpdate ();
		}
			
		// The highlight first goes to the circuit race button. SelectButtonOnScreenInit may move
		// it afterwards.
		DoButtonHighlight (this.CircuitRaceButton, true);
		AudioManager.instance.PlayPopupOpen();

        // The staggered slide durations are used as follows: speed for the circuit race button,
        // speed2 for the championship button and speed3 for the training button. The later buttons
        // therefore finish after the first one.
        float speed = 0.35f;
        float speed2 = 0.45f;
        float speed3 = 0.55f;

        // there is a training button
        if (FTUEManager.Instance.IsTrainingButtonActive())
        {
			if(_isForward)
			{
                StartCoroutine(ScreenManager.Instance.CustomTransitionLeftFromRight(TrainingButton, speed3));
			} 
			else 
			{
                StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(TrainingButton, speed3));
			}
        }

		if (FTUEManager.Instance.IsTrainingButtonActive())
		{
			if(_isForward)
			{
				StartCoroutine(ScreenManager.Instance.CustomTransitionLeftFromRight(this.ChampionsButton, speed2));
			} 
			else 
			{
				StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(this.ChampionsButton, speed2));
			}
		}
			
		if (_isForward)
		{
            StartCoroutine(ScreenManager.Instance.CustomTransitionLeftFromRight(CircuitRaceButton, speed));
        } 
		else 
		{
            StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(CircuitRaceButton, speed));
        }

        // The barn slides in only when its tutorial step is active and the region is unlocked, and
        // always from the left, at 0.75 s.
        if (FTUEManager.Instance.IsBarnButtonActive() && isRegionLocked == false)
        {
            StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(BarnButton, 0.75f));
        }

        // When the major event step is active the map slides in. Otherwise the arrow appears and
        // moves back and forth on X towards -470, easing with InSine. A loop count of -1 makes it
        // yoyo with no end.
        if (FTUEManager.Instance.IsMajorEventButtonActive())
        {
			if(_isForward == false)
			{
                StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(Map.gameObject));
			} 
			else 
			{
                StartCoroutine(ScreenManager.Instance.CustomTransitionLeftFromRight(Map.gameObject));
			}
        }
        else
        {
            BouncyArrow.SetActive(true);
            BouncyArrow.transform.DOLocalMoveX(-470, 0.75f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InSine);
        }

		// After the slide-ins start, the default mission is selected and the info pane is filled,
		// and only then are popups checked. The level-container flag flips after
		// SelectButtonOnScreenInit has read it, so the first qualifying init is not animated.
		if(this != null)
		{
            SelectButtonOnScreenInit();
			this.DoPopupChecks ();

			if(FTUEManager.Instance.IsRegionSelectorActive() == true && this._hasLevelContainerAnimatedOnce == false)
			{
				this._hasLevelContainerAnimatedOnce = true;
			}
		}
	}

    /// <summary>
    /// Input is blocked until UpdateEventInfoPane re-enables it. An unfinished exhibition race
    /// becomes the active mission and its button is highlighted in place (userClicked false). Once
    /// exhibition races are complete, the training mission is chosen instead and the animated
    /// highlight moves to the training button.
    /// </summary>
    private void SelectButtonOnScreenInit()
    {
        this._allowInput = false;

        if (RegionDataManager.Instance.IsEventTypeComplete("Exhibition Race", RegionDataManager.Instance.CUR_VIEWING_REGION) == false)
        {
            DoButtonHighlight(this.CircuitRaceButton, false);
            UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurAmateurMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
            this.UpdateEventInfoPane(this._hasLevelContainerAnimatedOnce);
        }
        else
        {
            DoButtonHighlight(this.TrainingButton, true); 
            UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurTrainingMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
            this.UpdateEventInfoPane(this._hasLevelContainerAnimatedOnce);
        }
    }

	/// <summary>
	/// Taps on an event type that is already complete in the viewing region are ignored. Otherwise
	/// input is locked, the circuit button is highlighted, the region's current amateur mission
	/// becomes the active mission, and the pane animates in. Unlocking input again is left to the
	/// pane's completion callback.
	/// </summary>
	private void OnAmateurEventClicked()
	{
        if (_allowInput == true && RegionDataManager.Instance.IsEventTypeComplete("Exhibition Race", RegionDataManager.Instance.CUR_VIEWING_REGION) == false)
        {
            // play sound
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}

            this._allowInput = false;
            DoButtonHighlight(this.CircuitRaceButton, true);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurAmateurMission(RegionDataManager.Instance.CUR_VIEWING_REGION);

            this.UpdateEventInfoPane(true);
        }
    }

	/// <summary>
	/// Same flow as the amateur handler, using the region's current major mission. A completed
	/// major event type ignores the tap.
	/// </summary>
	private void OnMajorEventClicked()
	{
        if (_allowInput == true && RegionDataManager.Instance.IsEventTypeComplete("Major Event", RegionDataManager.Instance.CUR_VIEWING_REGION) == false)
        {
            // play sound
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}

            this._allowInput = false;
            DoButtonHighlight(this.MajorEventButton, true);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurMajorMission (RegionDataManager.Instance.CUR_VIEWING_REGION);

            this.UpdateEventInfoPane(true);
        }
    }

    /// <summary>
    /// There is no completion guard here, so the training mission can be selected in any region at
    /// any time once input is allowed.
    /// </summary>
    private void OnTrainingClicked()
	{
        if (_allowInput == true)
        {
            // play sound
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}

            this._allowInput = false;
            DoButtonHighlight(this.TrainingButton, true);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurTrainingMission (RegionDataManager.Instance.CUR_VIEWING_REGION);

            this.UpdateEventInfoPane(true);
        }
    }

	/// <summary>
	/// Same flow as the other event handlers, using the region's current championship mission. A
	/// completed championship type is ignored.
	/// </summary>
	private void OnChampionsButtonClicked()
	{
		if (_allowInput == true && RegionDataManager.Instance.IsEventTypeComplete("Championship", RegionDataManager.Instance.CUR_VIEWING_REGION) == false) 
		{
            // play sound
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}

			this._allowInput = false;
			DoButtonHighlight(this.ChampionsButton, true);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurChampionshipMission (RegionDataManager.Instance.CUR_VIEWING_REGION);

			this.UpdateEventInfoPane(true);
		}	
	}

    /// <summary>
    /// The OKAY button sends OnBreedPreviousTierClicked to this object. That handler decides
    /// whether breeding happens from the previous tier.
    /// </summary>
    private void PromptToShowBreedingForUnbornFoal()
    {
        var okayButton = new PopupButton("OKAY", this.gameObject, "OnBreedPreviousTierClicked");
        var message = iLoc.T("lblBreedingPromptForUnbornFoal");
        ScreenManager.Instance.CreateFTUEPopup(iLoc.T("lblBreeding"), message, okayButton);
    }

    private void PromptToShowTrainingForFoal()
    {
        var okayButton = new PopupButton("OKAY", this.gameObject, "OnTrainingNeededClicked");
        var message = iLoc.T("lblTrainingPromptForFoal");
        ScreenManager.Instance.CreateFTUEPopup(iLoc.T("TRAINING"), message, okayButton);
    }

	/// <summary>
	/// The barn opens only for an adult horse, or when the region has no horse. An unborn foal
	/// leads to the breeding prompt and a growing foal to the training prompt. Input is locked only
	/// on the path that actually changes screen, after a 0.25 s delay.
	/// </summary>
	private void OnBarnClicked()
	{
        if (_allowInput == true)
        {
            // play sound
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}

            UIUtils.PunchScale(this.BarnButton);

            // Tier numbers are taken to be region numbers throughout this class, so the viewing
            // region picks the horse.
            Horse curHorse = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION);

            if (curHorse != null && curHorse.lifeStage == Horse.LifeStage.FOALBORN)
            {
                // curHorse is currently unborn, prompt to show breeding until it's been born (should be pretty quick).
                PromptToShowBreedingForUnbornFoal();
            }
            else if (curHorse != null && curHorse.lifeStage != Horse.LifeStage.ADULT)
            {
                PromptToShowTrainingForFoal();
            }
            else
            {
                this._allowInput = false;
                Invoke("DelayedBarnScreenLoad", 0.25f);
            }
        }
    }

    /// <summary>
    /// The mission check is delayed 0.25 s so the punch-scale animation can play. Input stays
    /// locked until TryActiveMission runs and re-enables it.
    /// </summary>
    private void OnPlayButtonClicked(GameObject btn)
    {
        if (_allowInput == true)
		{
            // play sound
			if(AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}

            UIUtils.PunchScale(btn);
            this._allowInput = false;
            this.Invoke ("TryActiveMission", 0.25f);
        }
    }

    /// <summary>
    /// Tapping the lock panel runs the same delayed TryActiveMission. The lock popups and prompts
    /// there explain why the event cannot start.
    /// </summary>
    private void OnLockPanelClicked()
    {
        if (_allowInput == true)
        {
            // play sound
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}

            this._allowInput = false;
            this.Invoke ("TryActiveMission", 0.25f);
        }
    }

    /// <summary>
    /// Each stat icon records its attribute name in Helpers.instance._lastRequirement before
    /// opening the requirements popup over its own icon.
    /// </summary>
    private void OnSpeedIconClicked()
    {
        Helpers.instance._lastRequirement = "Speed";
        this.ShowRequirementsPopup(ReqIcon01);
    }

    private void OnAccelIconClicked()
    {
		Helpers.instance._lastRequirement = "Acceleration";
        this.ShowRequirementsPopup(ReqIcon02);
    }

    private void OnStaminaIconClicked()
    {
        Helpers.instance._lastRequirement = "Stamina";
        this.ShowRequirementsPopup(ReqIcon03);
    }

    private void OnFinishIconClicked()
    {
        Helpers.instance._lastRequirement = "Finish";
        this.ShowRequirementsPopup(ReqIcon04);
    }

    private void OnBackgroundClicked()
    {
        Logger.Debug("BACKGROUND CLICKED");
    }

	#region Observers

	/// <summary>
	/// Called through Invoke after the barn tap's 0.25 s delay.
	/// </summary>
	private void DelayedBarnScreenLoad(){
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MYSTABLE, ScreenTweens.TWEEN_UP);
    }

    /// <summary>
    /// The guard skips everything if the component has been destroyed (Unity's overloaded null
    /// check) or its object was deactivated during the Invoke delay. Input is re-enabled first, so
    /// the popups below can be answered and the screen used again.
    /// </summary>
    private void TryActiveMission()
    {
        if (this != null && this.gameObject != null && this.gameObject.activeSelf == true)
        {
            this._allowInput = true;

            // developer jump
            if (PlayerPrefs.GetInt (PlayerPrefKeys.SetHorseToMission, 0) == 1)
            {
                // Debug preference: this copies the mission's first four required stats onto the
                // active horse so that requirement checks pass.
                UserHorseManager.GetActiveHorse ().attr1 = UserDataManager.Instance._activeMission.req_attr1;
                UserHorseManager.GetActiveHorse ().attr2 = UserDataManager.Instance._activeMission.req_attr2;
                UserHorseManager.GetActiveHorse ().attr3 = UserDataManager.Instance._activeMission.req_attr3;
                UserHorseManager.GetActiveHorse ().attr4 = UserDataManager.Instance._activeMission.req_attr4;
            }

            // Debug preference: persistent syncing is stopped, one energy is deducted, the mission
            // is marked complete without playing, and the screen is rebuilt through ScreenInit's
            // skip path.
            if (PlayerPrefs.GetInt (PlayerPrefKeys.SkipGameplay, 0) == 1)
            {
                //Don't sync changes from skipping the gameplay
                PhotoFinish.Storage.PersistentData.DebugStopSyncing();

                ResourceManager.Instance.DeductEnergy (1, string.Empty, string.Empty); 
                UserDataManager.Instance.CompleteActiveMission ();

                ScreenInit(true);
                HUDScript.Instance.DoHUDUpdate ();
            }
            else
            {
                //Sync changes from actually completing the race
                PhotoFinish.Storage.PersistentData.DebugResumeSyncing();

                // The checks run in a fixed order and the first failing one shows its popup and
                // cancels the race. The order is: energy, championship unlock, a locked region
                // whose previous region is not defeated, an unborn or growing horse, hard stat
                // requirements (lockedreqs) and finally soft requirements. Moving a check changes
                // which popup wins. For example, a player with too little energy and too-low stats
                // sees only the energy popup.
                bool doMission = true;

                Horse curHorse = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION);

                if (UserDataManager.Instance.userData.energy < UserDataManager.Instance._activeMission.energycost)
                {
                    doMission = false;

                    PopupButton popButt = new PopupButton("RefillNow", this.gameObject, "OnRefillEnergy");
                    PopupButton cancelRace = new PopupButton("CANCEL", this.gameObject, null);

                    ScreenManager.Instance.CreatePopup(iLoc.T("popupNotEnoughEnergyTitle"), iLoc.T("popupNotEnoughEnergyBody"), true,
                        popButt, cancelRace);
                            
                }
                else if (UserDataManager.Instance._activeMission.type == "Championship" && RegionDataManager.Instance.IsChampionshipUnlockedInRegion(-1) == false)
                {
                    doMission = false;

                    PopupButton okButt = new PopupButton ("OKAY", this.gameObject, null);
                    ScreenManager.Instance.CreateMiniPopup (iLoc.T("Unlock the Championship Series by winning the first 4 Major Races!"), okButt);
                }
                else if (RegionDataManager.Instance.CUR_VIEWING_REGION > 1 && 
                    RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION) == true &&
                    RegionDataManager.Instance.IsRegionDefeated(RegionDataManager.Instance.CUR_VIEWING_REGION - 1) == false)
                {
                    doMission = false;

                    PopupButton okButt = new PopupButton ("OKAY", this.gameObject, null);
                    ScreenManager.Instance.CreateMiniPopup (iLoc.T("popupRegionLocked"), okButt);
                }
                else if (curHorse != null && curHorse.lifeStage == Horse.LifeStage.FOALBORN)
                {
                    // curHorse is currently unborn, prompt to show breeding until it's been born (should be pretty quick).
                    doMission = false;
                    PromptToShowBreedingForUnbornFoal();
                }
                else if (curHorse != null && curHorse.lifeStage != Horse.LifeStage.ADULT)
                {
                    doMission = false;
                    PromptToShowTrainingForFoal();
                }
                else if (UserDataManager.Instance._activeMission.lockedreqs == true && CanDoMission (UserDataManager.Instance._activeMission) == false) 
                {
                    doMission = false;

                    PopupButton buyUpgrade = new PopupButton ("UPGRADE NOW", this.gameObject, "OnUpgradeButtonClicked");
                    PopupButton cancelRace = new PopupButton ("CANCEL", this.gameObject, null);
                    ScreenManager.Instance.CreatePopup (iLoc.T ("popupCantRaceTitle"), iLoc.T ("popupCantRaceBody"), true, buyUpgrade, cancelRace);
                } 
                else if (CanDoMission (UserDataManager.Instance._activeMission) == false) 
                {
                    doMission = false;
                    
                    // With soft requirements the player may still race. PLAY ANYWAY sends
                    // DoActiveMission to this object, which skips all of the checks above.
                    PopupButton raceAnyway = new PopupButton ("PLAY ANYWAY", this.gameObject, "DoActiveMission");
                    PopupButton buyUpgrade = new PopupButton ("UPGRADE", this.gameObject, "OnUpgradeButtonClicked");
                    ScreenManager.Instance.CreatePopup (iLoc.T ("popupNotPreparedTitle"), iLoc.T ("popupNotPreparedBody"), true, raceAnyway, buyUpgrade);
                }
                
                // Reached only when every check passed. A race started from the PLAY ANYWAY popup
                // goes through DoActiveMission directly instead.
                if (doMission) 
                {
                    DoActiveMission ();
                }
            }
        }
    }

    /// <summary>
    /// The main camera is re-enabled and the map background hidden before changing screen, because
    /// the transition-in handler disabled the barn's 3D cameras.
    /// </summary>
    private void OnTrainingNeededClicked()
    {
        BarnHelpers.Instance.EnableMainCamera();
        ScreenManager.Instance.SetBackgroundVisibility(false);
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_FOALTRAINING, ScreenTweens.TWEEN_LEFT);
    }

    /// <summary>
    /// Example: in region 1 the clamp gives prevRegion = clamp(0, 1, MAX_REGIONS) = 1, so both
    /// horses are the same. When the current horse is unborn and the previous one is adult,
    /// CUR_REGION is switched to the previous tier before the breeding screen opens. An adult
    /// current horse goes straight to breeding. Any other combination only logs an error and stays
    /// on the map.
    /// </summary>
    private void OnBreedPreviousTierClicked()
    {
        var curRegion = RegionDataManager.Instance.CUR_VIEWING_REGION;
        var prevRegion = Mathf.Clamp(RegionDataManager.Instance.CUR_VIEWING_REGION - 1, 1, RegionDataManager.Instance.MAX_REGIONS);

        var curHorse  = UserHorseManager.GetHorseByTier(curRegion);
        var prevHorse = UserHorseManager.GetHorseByTier(prevRegion);
        
        if (curHorse.lifeStage == Horse.LifeStage.FOALBORN && prevHorse.lifeStage == Horse.LifeStage.ADULT)
        {
            // Base case, prev is adult but our current horse is unborn
            RegionDataManager.Instance.ChangeCurRegion(prevRegion);
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEBREEDING, ScreenTweens.TWEEN_LEFT);
        }
        else if (curHorse.lifeStage == Horse.LifeStage.ADULT)
        {
            // Base case, prev horse is an adult and the current horse is too so we can just head to the breeding screen
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEBREEDING, ScreenTweens.TWEEN_LEFT);
        }
        else
        {
            Logger.Error("OnBreedPreviousTierClicked() error. Cur horse (tier " + curRegion + ") is " + curHorse.lifeStage + ", prev horse (tier " + prevRegion + ") is " + prevHorse.lifeStage);    
        }
    }

	/// <summary>
	/// Buys the first store item in the "energy" category. The outcome arrives through one of the
	/// two callbacks below.
	/// </summary>
	private void OnRefillEnergy()
	{
		TTStoreItem item = TTStoreItemManager.Instance.GetFirstStoreItemOfCategory ("energy");
		TTIAPManager.Instance.AttemptPurchase (item, this.OnEnergyRefillSuccess, this.OnEnergyRefillFailure);
	}

	/// <summary>
	/// After a successful purchase, energy is refilled and the HUD refreshed, so the energy check
	/// in TryActiveMission passes on the next attempt.
	/// </summary>
	private void OnEnergyRefillSuccess(TTStoreItem storeItem)
	{
		PopupButton okButt = new PopupButton ("OK", this.gameObject, null);
		ScreenManager.Instance.CreateMiniPopup (iLoc.T("popupEnergyRefilled"), okButt);
		ResourceManager.Instance.RefillEnergy(ResourceManager.Category.IAP, "energyRefill"); 
        HUDScript.Instance.DoHUDUpdate ();
	}

	private void OnEnergyRefillFailure(string reason)
	{
		PopupButton okButt = new PopupButton ("OK", this.gameObject, null);
		// The failure reason is appended directly after the localized text, with no separator.
		ScreenManager.Instance.CreateMiniPopup (iLoc.T("popupEnergyRefillFail") + reason, okButt);
	}

	/// <summary>
	/// Uses the same foal guards as the barn tap. For an adult horse, input is locked and the
	/// upgrades screen opens after 0.3 s.
	/// </summary>
	private void OnUpgradeButtonClicked (GameObject btn)
	{
		AudioManager.instance.PlayButtonSound();
		UIUtils.PunchScale (btn);

        Horse curHorse = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION);

        if (curHorse != null && curHorse.lifeStage == Horse.LifeStage.FOALBORN)
        {
            // curHorse is currently unborn, prompt to show breeding until it's been born (should be pretty quick).
            PromptToShowBreedingForUnbornFoal();
        }
        else if (curHorse != null && curHorse.lifeStage != Horse.LifeStage.ADULT)
        {
            PromptToShowTrainingForFoal();
        }
        else
        {   
            this._allowInput = false;
            Invoke ("GoToUpgradeScreen", 0.3f);
        }
	}

	private void GoToUpgradeScreen ()
	{
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_UPGRADES, ScreenTweens.TWEEN_UP);
	}
			
	/// <summary>
	/// Checks the active horse, not the viewing region's horse, against all five required stats. A
	/// requirement fails only when it is strictly greater than the stat. For example, a requirement
	/// of 40 with a stat of 40 passes, and a requirement of 41 fails.
	/// </summary>
	private bool CanDoMission(Mission m)
	{
		bool canDoMission = true;
		
		if (m.req_attr1 > UserHorseManager.GetActiveHorse().attr1 ||
            m.req_attr2 > UserHorseManager.GetActiveHorse().attr2 ||
            m.req_attr3 > UserHorseManager.GetActiveHorse().attr3 ||
            m.req_attr4 > UserHorseManager.GetActiveHorse().attr4 ||
            m.req_attr5 > UserHorseManager.GetActiveHorse().attr5
           )
		{
			canDoMission = false;
		}
		
		return canDoMission;
	}

	/// <summary>
	/// Input stays locked for the rest of this screen's life, since the screen is about to be
	/// replaced. The analytics tag is built as "R" + region + "L" + idx, so region 3 with index 2
	/// gives "R3L2".
	/// </summary>
	private void DoActiveMission()
	{
		this._allowInput = false;
		ResourceManager.Instance.DeductEnergy (UserDataManager.Instance._activeMission.energycost, ResourceManager.Category.RaceCost, "R" + UserDataManager.Instance._activeMission.region + "L" + UserDataManager.Instance._activeMission.idx); 
		HUDScript.Instance.DoHUDUpdate ();

		// InputThief is activated here and deactivated in TransitionToGame, which runs 1.5 s
		// later.
		InputThief.Instance.ActivateHidden ();
        Invoke ("TransitionToGame", 1.5f);
	}

	/// <summary>
	/// Gameplay is reached through the loading screen: SCENE_TO_LOAD is set first, and the loading
	/// screen reads it from there.
	/// </summary>
	private void TransitionToGame()
	{
		HUDScript.Instance.HideHUD();
        Helpers.instance.SCENE_TO_LOAD = "Gameplay";
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_LOADING, "TWEEN_NONE");
		TTAnalyticsManager.Instance.TrackCustomEvent (TTAMEventType.Race, "start", UserDataManager.Instance.GetAnalyticsCodeForActiveMission ());

		//log race start
		TTAnalyticsManager.Instance.TrackRaceEvent (TTEventNames.RaceAction.Start);
		InputThief.Instance.Deactivate ();
	}

	#endregion

	#region UIButton Highlighter

    /// <summary>
    /// With userClicked true, the animated highlight is re-parented under the button and its local
    /// position and scale reset, so it sits centred on the button. Every button's static highlights
    /// are then hidden, and the chosen button's HighlightOne is turned on if it has one.
    /// </summary>
    private void DoButtonHighlight(GameObject button, bool userClicked = true)
    {
        // re-parent animated highlight
        if (userClicked == true)
        {
            this.AnimatedHighlight.transform.parent = button.transform;
            this.AnimatedHighlight.transform.localPosition = Vector3.zero;
            this.AnimatedHighlight.transform.localScale = Vector3.one;
        }

        HideHighlights(this.CircuitRaceButton);
        HideHighlights(this.MajorEventButton);
        HideHighlights(this.TrainingButton);
        HideHighlights(this.ChampionsButton);
        HideHighlights(this.BarnButton);

        Transform trans = button.transform.FindChild("HighlightOne");
        if (trans != null) { trans.gameObject.SetActive(true); }
    }

    /// <summary>
    /// Either highlight child may be missing, and a missing one is skipped.
    /// </summary>
    private void HideHighlights(GameObject btn)
    {
        Transform trans1 = btn.transform.FindChild("HighlightOne");
        Transform trans2 = btn.transform.FindChild("HighlightTwo");

        if (trans1 != null)
        {
            trans1.gameObject.SetActive(false);
        }

        if (trans2 != null)
        {
            trans2.gameObject.SetActive(false);
        }
    }
		
	#endregion

	#region UI Information

    /// <summary>
    /// The silk reward row is hidden by default. It appears only for the viewing region's last
    /// championship event, using that region's country flag.
    /// </summary>
    private void UpdateChampionsModeFlagsAndSilks()
    {
        this.SilkUnlock.SetActive(false);

		if (UserDataManager.Instance._activeMission != null && UserDataManager.Instance._activeMission.type == "Championship")
        {
			MapHeader.SetFlag(RegionDataManager.Instance.CUR_VIEWING_REGION);

			if (RegionDataManager.Instance.IsLastEvent("Championship", RegionDataManager.Instance.CUR_VIEWING_REGION))
            {
                this.SilkUnlock.SetActive(true);
				SilkUnlockFlag.spriteName = TTCountry.GetSpriteNameFromCountry (TTCountry.GetCountryFromRegion (RegionDataManager.Instance.CUR_VIEWING_REGION));
				SilkUnlockLabel.text = iLoc.T("REWARD") + ": " + iLoc.T("JOCKEY SILK");
            }
        }
    }

    /// <summary>
    /// Weather values not listed in the switch keep the sunny sprite.
    /// </summary>
    private void UpdateWeatherIcon()
    {
        RaceType.RaceWeather weather = UserDataManager.Instance._activeMission.weather;

		string spriteName = "weatherSunny";

        switch (weather)
        {
        case RaceType.RaceWeather.CLEAR:
            spriteName = "weatherSunny";
            break;
        case RaceType.RaceWeather.SUNSET:
            spriteName = "weatherSunSet";
            break;
        case RaceType.RaceWeather.RAINY:
            spriteName = "weatherRainy";
            break;
        }

        WeatherSprite.spriteName = spriteName;
    }

    /// <summary>
    /// Lengths other than these two leave the label as the previous mission set it.
    /// </summary>
    private void UpdateRaceType()
    {
        RaceType.RaceLength raceLength = UserDataManager.Instance._activeMission.length;;

        // variable length
        if (raceLength == RaceType.RaceLength.FULL)
        {
			RaceTypeLabel.text = iLoc.T("raceLengthFull").ToUpper();
        }

        // variable length
        else if (raceLength == RaceType.RaceLength.QUARTERMILE)
        {
			RaceTypeLabel.text = iLoc.T("raceLengthQuarterMile").ToUpper();
        }
    }

    /// <summary>
    /// The text is appended to EventDescriptionLabel, so it must run after UpdateEventInfoPane has
    /// assigned that label. It builds a localization key. For example, in region 2 with the region
    /// locked or a non-adult horse, the key is "t2major1_name". Otherwise the index comes from
    /// GetCurMajorMission(-1).idx, so index 3 gives "t2major3_name".
    /// </summary>
    private void UpateMajorRacesProgressCount()
    {
        if (UserDataManager.Instance._activeMission.type == "Major Event")
        {
            string friendlyIndex = string.Empty;

			if (RegionDataManager.Instance.GetIsRegionLocked (RegionDataManager.Instance.CUR_VIEWING_REGION) || UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION).lifeStage != Horse.LifeStage.ADULT)
            {
                friendlyIndex = "t" + RegionDataManager.Instance.CUR_VIEWING_REGION + "major" + 1 + "_name";
            }
            else
            {
				friendlyIndex = "t" + RegionDataManager.Instance.CUR_VIEWING_REGION + "major" + RegionDataManager.Instance.GetCurMajorMission(-1).idx + "_name";
            }

			this.EventDescriptionLabel.text += " - " + iLoc.T(friendlyIndex).ToUpper();
        }
    }

	/// <summary>
	/// Rebuilds the pane for _activeMission. The lock panel is shown for a locked region, or for a
	/// championship that is not yet unlocked. The requirements popup is hidden, and the header,
	/// description, weather, length, reward and stat icons are refilled. Then the pane either
	/// animates up or appears at once. Both paths re-enable input and paging, and run the
	/// requirements popup check when the region is unlocked. If there is no active mission, input
	/// is simply re-enabled.
	/// </summary>
	private void UpdateEventInfoPane(bool animateIn = true)
	{
        this.EventLockPanel.SetActive(false);
		this.EventLockPanelIcon.SetActive (false);

        var isRegionLocked = RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION);
        if (isRegionLocked == true)
        {
            this.EventLockPanel.SetActive(true);
			this.EventLockPanelIcon.SetActive (true);
        }

        this.UpdateChampionsModeFlagsAndSilks();
        this.HideRequirementsPopup();
        this.EventInfoPane.SetActive(false);

        if (UserDataManager.Instance._activeMission != null)
        {
			MapHeader.SetImage (UserDataManager.Instance._activeMission.type);

			// The description starts as the mission progress string, and
			// UpateMajorRacesProgressCount may append to it later.
			EventDescriptionLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress (UserDataManager.Instance._activeMission.type, RegionDataManager.Instance.CUR_VIEWING_REGION);

			if(UserDataManager.Instance._activeMission.type == "Championship" &&
			   RegionDataManager.Instance.IsChampionshipUnlockedInRegion (-1) == false)
			{
				this.EventLockPanel.SetActive(true);
				this.EventLockPanelIcon.SetActive (true);
			}

            this.UpdateWeatherIcon();
            this.UpdateRaceType();
            this.UpateMajorRacesProgressCount();

            this.EventHeaderLabel.text = UserDataManager.Instance._activeMission.FriendlyTypeName().ToUpper();

            if (isRegionLocked == true)
            {
                EventRewardAmountLabel.text = UserDataManager.Instance._activeMission.reward.ToString("???");
            }
            else
            {
				// Example: a reward of 12500 formatted with "#,###" gives "12,500", so the label
				// reads "REWARD:  12,500". A reward of zero or less blanks the label below.
				this.EventRewardAmountLabel.text = iLoc.T("REWARD") + ":  ";
				this.EventRewardAmountLabel.text += UserDataManager.Instance._activeMission.reward.ToString("#,###");

				if(UserDataManager.Instance._activeMission.type == "Championship" &&
				   RegionDataManager.Instance.IsChampionshipUnlockedInRegion (-1) == false)
				{
					EventRewardAmountLabel.text = UserDataManager.Instance._activeMission.reward.ToString("???");
				}

				if(UserDataManager.Instance._activeMission.reward <= 0)
				{
					EventRewardAmountLabel.text = "";
				}

				// Warmup races replace the reward text with a maximum. For example, a reward of
				// 500 gives 2 × 500 + 8 × 500 = 5000, which displays as "5,000".
				if(UserDataManager.Instance._activeMission.type == "Warmup Race")
				{
					this.EventRewardAmountLabel.text = iLoc.T("Win up to");
					this.EventRewardAmountLabel.text += " " + (2 * UserDataManager.Instance._activeMission.reward + (4 * 2) * UserDataManager.Instance._activeMission.reward).ToString("#,0");
				}
            }

            this.UpdateReqIcons ();

			// The pane's top anchor is cleared while it tweens up from the bottom and restored in
			// the callback. Otherwise the anchor would hold the pane in place during the tween.
			if (animateIn)
            {
                if (this._hasLevelContainerAnimatedOnce == false)
                {
                    // The level container is detached from its anchor only while the flag is still
                    // false.
                    this.LevelContainer.GetComponent<UIWidget>().SetAnchor((Transform)null);
                }

                var eventInfoWidget = this.EventInfoPane.GetComponent<UIWidget>();
                var origAnchorTarget = eventInfoWidget.topAnchor.target;

                // Runs when the slide-up finishes. Until then input and paging stay locked, so a
                // tap cannot start another pane rebuild mid-animation.
                Action cb = () =>
                {
                    this._allowInput = true;
                    this.SetPagingArrowsVisiblyEnabled(true);

                    if (isRegionLocked == false)
                    {
                        this.CheckForRequirementsPopup();
                    }

                    // Restore event info widget's anchor
                    if (origAnchorTarget != null)
                    {
                        eventInfoWidget.SetAnchor(origAnchorTarget);
                    }
                };

                // Temporarily null event info widget's anchor
                if (origAnchorTarget != null)
                {
                    eventInfoWidget.SetAnchor((Transform)null);
                }

                StartCoroutine(ScreenManager.Instance.CustomTransitionUpFromBottom(this.EventInfoPane, 0,cb));
			}
			else
			{
				// On the non-animated path, the stat icons are refreshed once more after 0.1 s.
				this.EventInfoPane.SetActive (true);

				//little hack to update images
				this.StartCoroutine(this.DelayedIconUpdate());
				this._allowInput = true;
				this.SetPagingArrowsVisiblyEnabled (true);

                if (isRegionLocked == false)
                {
                    this.CheckForRequirementsPopup();
                }
			}
        }

        else
        {
            this._allowInput = true;
        }
	}

	/// <summary>
	/// Waits 0.1 s and then reruns UpdateReqIcons, but only if the screen object still exists and
	/// is active.
	/// </summary>
	private IEnumerator DelayedIconUpdate()
	{
		yield return new WaitForSeconds (0.1f);

		// check if screen is still here
		if (this.gameObject != null && this != null && this.gameObject.activeSelf == true) 
		{
			this.UpdateReqIcons ();
		}
	}

    /// <summary>
    /// The state is reset to NORMAL first, because SetIconStatus only raises it. The
    /// UpgradeButtonIcon at the end reflects only this pass. On the locked branches the state stays
    /// NORMAL, so the icon stays hidden.
    /// </summary>
    private void UpdateReqIcons()
    {
		this._eventUpgradeMaxState = UpgradeState.NORMAL;

		int region = RegionDataManager.Instance.CUR_VIEWING_REGION;
		Horse curHorse = UserHorseManager.GetHorseByTier(region);
        Mission curEvent = UserDataManager.Instance._activeMission;

        // A tier-1 horse whose attr1 is exactly 100, seen in a region above 1, is replaced by a
        // search that starts at MAX_REGIONS and counts down to 2. The first horse whose tier
        // equals its index is taken. If none matches, the tier-1 horse stays.
        if (curHorse.tier == 1 && curHorse.attr1 == 100f && region > 1)
		{
			for( int i = RegionDataManager.Instance.MAX_REGIONS; i > 1; i-- )
			{
				Horse h = UserHorseManager.GetHorseByTier(i);

				if(h.tier == i)
				{
					curHorse = h;
					break;
				}
			}
		}
            
        // Icons show "???" while the region is locked or the horse is not adult. They also do so
        // for a championship that is not unlocked. Only otherwise are the first four stats
        // compared with the mission.
        if (RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION) || curHorse.lifeStage != Horse.LifeStage.ADULT)
		{
            this.SetReqIconLocked (ReqIcon01);
            this.SetReqIconLocked (ReqIcon02);
            this.SetReqIconLocked (ReqIcon03);
            this.SetReqIconLocked (ReqIcon04);
        }
        else if (UserDataManager.Instance._activeMission.type == "Championship" && RegionDataManager.Instance.IsChampionshipUnlockedInRegion (-1) == false)
        {
            this.SetReqIconLocked(ReqIcon01);
            this.SetReqIconLocked(ReqIcon02);
            this.SetReqIconLocked(ReqIcon03);
            this.SetReqIconLocked(ReqIcon04);
        }
        else
        {
            this.SetIconStatus(ReqIcon01, curHorse.attr1, curEvent.req_attr1);
            this.SetIconStatus(ReqIcon02, curHorse.attr2, curEvent.req_attr2);
            this.SetIconStatus(ReqIcon03, curHorse.attr3, curEvent.req_attr3);
            this.SetIconStatus(ReqIcon04, curHorse.attr4, curEvent.req_attr4);
        }

        if (RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION))
        {
            this.HorseNameLabel.text = iLoc.T("TIERLOCKED");
            this.HorseIcon.SetLockedHorse ();
        }

        else if (curHorse.lifeStage != Horse.LifeStage.ADULT)
        {
            this.HorseNameLabel.text = "???";
            this.HorseIcon.SetLockedHorse();
        }

        else
        {
            this.HorseNameLabel.text = curHorse.name.ToUpper() + "  |  TIER " + curHorse.tier + " " + curHorse.breed.ToUpper();
            HorseIcon.SetHorseIcon(curHorse);

			// A horse from a lower tier than the region is flagged in its label. For example, a
			// tier-2 horse seen in region 3 gets " ** TIER 2 **" appended.
			if(curHorse.tier < region)
			{
				HorseNameLabel.text += " ** TIER " + curHorse.tier + " **";
			}
        }

		if (this.HorseStats != null)
		{
            this.HorseStats.SetData (curHorse, RegionDataManager.Instance.CUR_VIEWING_REGION, UserDataManager.Instance._activeMission);
        }


		// Hidden unless some stat fell short. A warning sprite marks a recommended upgrade and an
		// error sprite marks a required one.
		this.UpgradeButtonIcon.enabled = false;

		if(_eventUpgradeMaxState == UpgradeState.RECCOMENDED)
		{
			this.UpgradeButtonIcon.enabled = true;
			this.UpgradeButtonIcon.spriteName = "v2_warning";
		}
		else if(_eventUpgradeMaxState == UpgradeState.REQUIRED)
		{
			this.UpgradeButtonIcon.enabled = true;
			this.UpgradeButtonIcon.spriteName = "v2_error";
		}
    }

    /// <summary>
    /// Opens the popup over at most one stat icon, the first unmet requirement in the order Finish,
    /// Stamina, Acceleration, Speed. A requirement of 0 is never treated as unmet. The upgrade deep
    /// link prefers the best affordable upgrade for that attribute and falls back to any available
    /// one. It changes only when an unmet stat was found. The active horse is compared here, not
    /// the viewing region's horse.
    /// </summary>
    private void CheckForRequirementsPopup()
    {
        this.HideRequirementsPopup();

        GameObject parentButton = null;

        Mission m = UserDataManager.Instance._activeMission;
        Horse h = UserHorseManager.GetActiveHorse();
        Upgrade affordableUpgrade = null;
        Upgrade availableUpgrade= null;

        if (m != null && h != null)
        {
            // dont count championship events as these unlock at the end of their quest chains

			if(m.type == "Championship" && RegionDataManager.Instance.IsChampionshipUnlockedInRegion(-1) == false)
            {
                return;
            }

            if (m.req_attr4 > 0 && m.req_attr4 > h.attr4)
            {
                parentButton = ReqIcon04;
				affordableUpgrade = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Finish");
				availableUpgrade = UpgradeManager.Instance.GetAnyAvailableUpgradeForAttribute("Finish");
            }

            else if (m.req_attr3 > 0 && m.req_attr3 > h.attr3)
            {
                parentButton = ReqIcon03;
				affordableUpgrade = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Stamina");
				availableUpgrade = UpgradeManager.Instance.GetAnyAvailableUpgradeForAttribute("Stamina");
            }

            else if (m.req_attr2 > 0 && m.req_attr2 > h.attr2)
            {
                parentButton = ReqIcon02;
				affordableUpgrade = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Acceleration");
				availableUpgrade = UpgradeManager.Instance.GetAnyAvailableUpgradeForAttribute("Acceleration");
            }

            else if (m.req_attr1 > 0 && m.req_attr1 > h.attr1)
            {
                parentButton = ReqIcon01;
				affordableUpgrade = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute ("Speed");
				availableUpgrade = UpgradeManager.Instance.GetAnyAvailableUpgradeForAttribute ("Speed");
            }

            if (parentButton != null)
            {
                ShowRequirementsPopup(parentButton);
            }

			if (affordableUpgrade != null)
			{
				Helpers.instance._upgradeDeepLink = affordableUpgrade.name;
			}
			else if (availableUpgrade != null)
			{
				Helpers.instance._upgradeDeepLink = availableUpgrade.name;
			}
        }
    }

    /// <summary>
    /// The popup is activated at scale zero and springs to full size over 0.25 s with OutBack
    /// easing. The requirement text is written to the log.
    /// </summary>
    private void ShowRequirementsPopup(GameObject parentButton)
    {
        AudioManager.instance.PlayPopupOpen();
        this.RequirementsPopup.SetActive(true);
        this.RequirementsPopup.transform.localScale = Vector3.zero;
        Logger.Info(this.GetRequirementText(parentButton), "cyan");

        this.RequirementsPopup.transform.DOScale(1f, 0.25f).OnComplete(this.AfterReqPopShow)
            .SetEase(Ease.OutBack);
    }

    /// <summary>
    /// The horse comes from CUR_REGION rather than the viewing region. The button object's name
    /// selects the attribute. The requirement icon compares the requirement with itself, so it
    /// always shows the normal state. The check is shown when the horse's stat is at least the
    /// requirement, and names that match no case leave both values at 0, which also shows the
    /// check.
    /// </summary>
    private void SetUpBoxes(GameObject btnName)
    {
        Horse horse = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_REGION);
        Mission mission = UserDataManager.Instance._activeMission;
        Check.gameObject.SetActive(false);

        float horseStat = 0f;
        float missionStat = 0f;

        switch (btnName.name)
        {
        case "1_Speed":
                this.SetIconStatus(MyHorseReqIcon, horse.attr1, mission.req_attr1, iLoc.T("SPEED"));
                this.SetIconStatus(RequirementReqIcon, mission.req_attr1, mission.req_attr1, iLoc.T("SPEED"));
            horseStat = horse.attr1;
            missionStat = mission.req_attr1;
                break;
        case "2_Acceleration":
                this.SetIconStatus(MyHorseReqIcon, horse.attr2, mission.req_attr2, iLoc.T("ACCEL"));
                this.SetIconStatus(RequirementReqIcon, mission.req_attr2, mission.req_attr2, iLoc.T("ACCEL"));
            horseStat = horse.attr2;
            missionStat = mission.req_attr2;
                break;
        case "3_Stamina":
                this.SetIconStatus(MyHorseReqIcon, horse.attr3, mission.req_attr3, iLoc.T("STAMINA"));
                this.SetIconStatus(RequirementReqIcon, mission.req_attr3, mission.req_attr3, iLoc.T("STAMINA"));
            horseStat = horse.attr3;
            missionStat = mission.req_attr3;
                break;
        case "4_Finish":
                this.SetIconStatus(MyHorseReqIcon, horse.attr4, mission.req_attr4, iLoc.T("FINISH"));
                this.SetIconStatus(RequirementReqIcon, mission.req_attr4, mission.req_attr4, iLoc.T("FINISH"));
            horseStat = horse.attr4;
            missionStat = mission.req_attr4;
                break;
        default:
                break;
        }

        if (horseStat >= missionStat)
        {
            Check.gameObject.SetActive(true);
        }
    }

    private void AfterReqPopShow()
    {
    }

    /// <summary>
    /// The guard avoids toggling the popup or playing its sound when the screen is being destroyed
    /// or deactivated.
    /// </summary>
    private void HideRequirementsPopup()
    {
        // make sure this function is not being called because the FTUE screen is transitioning out
        if (this != null && this.gameObject != null && this.gameObject.activeSelf == true && this.RequirementsPopup != null)
        {
            this.RequirementsPopup.SetActive(false);
            AudioManager.instance.PlayWhooshSound();
        }
    }

    /// <summary>
    /// The attribute name and required value are filled into a localized template. Missions with
    /// lockedreqs use the requirement wording, and all others use the recommendation wording. An
    /// unknown button name leaves the name empty and the value at 0.
    /// </summary>
    private string GetRequirementText(GameObject btnName)
    {
        string key = string.Empty;
        float val = 0f;
        Mission m = UserDataManager.Instance._activeMission;

        switch (btnName.name)
        {
            case "1_Speed":
                key = iLoc.T("SPEED");
                val = m.req_attr1;
                break;
            case "2_Acceleration":
                key = iLoc.T("ACCELERATION");
                val = m.req_attr2;
                break;
            case "3_Stamina":
                key = iLoc.T("STAMINA");
                val = m.req_attr3;
                break;
            case "4_Finish":
                key = iLoc.T("FINISH");
                val = m.req_attr4;
                break;
            default:
                break;
        }

        var hash = new iLocHash("attr_name", key, "attr_value", val.ToString());

        string myText = iLoc.T("missionRecommendedText", hash); 

        if (UserDataManager.Instance._activeMission.lockedreqs)
        {
            myText = iLoc.T("missionRequirementText", hash);
        }

        return myText;
    }

    /// <summary>
    /// A locked icon is always active, shows "???" with empty name and requirement, and uses the
    /// normal state, so it never affects _eventUpgradeMaxState.
    /// </summary>
    private void SetReqIconLocked(GameObject icon)
    {
        ReqIconScript myIcon = icon.GetComponent<ReqIconScript>();
        icon.SetActive(true);

        if (myIcon != null)
        {
            myIcon.SetData("???", string.Empty, string.Empty);
            myIcon.SetNormal();
        }
    }

    /// <summary>
    /// The "#" format rounds to a whole number, so 42.6 shows as "43". A value of 0 would format as
    /// an empty string, which is why the user's value falls back to "0" when it is not positive. A
    /// requirement of 0 shows as empty. When the horse falls short, a lockedreqs mission marks the
    /// icon required and sets REQUIRED. Otherwise it marks the icon recommended and upgrades the
    /// state only from NORMAL, so a REQUIRED result from an earlier icon is never lowered.
    /// </summary>
    private void SetIconStatus(GameObject icon, float userAttr, float reqAttr, string attrName = "")
    {
        string inbound = "0";
        string outbound = reqAttr.ToString("#");

        if (userAttr > 0)
        {
            inbound = userAttr.ToString("#");
        }

        ReqIconScript myIcon = icon.GetComponent<ReqIconScript>();
        icon.SetActive(true);

        if (myIcon != null)
        {
            myIcon.SetData(inbound, attrName, outbound);

            if (userAttr < reqAttr)
            {
				if(UserDataManager.Instance._activeMission.lockedreqs)
				{
					myIcon.SetRequired();

					_eventUpgradeMaxState = UpgradeState.REQUIRED;
				}
				else
				{
					myIcon.SetRecommended();

					if(_eventUpgradeMaxState == UpgradeState.NORMAL)
					{
						_eventUpgradeMaxState = UpgradeState.RECCOMENDED;
					}
				}
            }
            else
            {
                myIcon.SetNormal();
            }
        }
    }	
    #endregion

    private void OnBreedingAvailable()
    {
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEBREEDING, ScreenTweens.TWEEN_LEFT);
    }

    /// <summary>
    /// The prompt is based on the viewing region's amateur mission, not the active one, and is
    /// skipped while any timed upgrade is running. The first unmet stat is checked in the order
    /// Speed, Acceleration, Stamina, Finish. The prompt appears only if an affordable upgrade
    /// exists, prompts are allowed and the region's horse is adult. Clearing ALLOW_UPGRADE_PROMPTS
    /// stops this from prompting again.
    /// </summary>
    private void CheckForAvailableUpgrades()
    {
        Upgrade upgradeToPrompt = null;

        UserDataManager userDataManager = UserDataManager.Instance;
        UpgradeManager upgradeManager = UpgradeManager.Instance;

        Horse horse = UserHorseManager.GetActiveHorse();

        if (userDataManager != null && upgradeManager != null && this.gameObject != null && this != null)
        {
            Mission m = RegionDataManager.Instance.GetCurAmateurMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
            if (m != null)
            {
                if (TimedUpgradeManager.Instance.AreAnyUpgradesInProgress () == false)
                {
                    Upgrade resultUpgradeAttribute = null;

                    if (m.req_attr1 > horse.attr1)
                    {
                        resultUpgradeAttribute = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Speed");
                    }

                    else if (m.req_attr2 > horse.attr2)                
                    {
                        resultUpgradeAttribute = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Acceleration");
                    }

                    else if (m.req_attr3 > horse.attr3)
                    {
                        resultUpgradeAttribute = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Stamina");
                    }

                    else if (m.req_attr4 > horse.attr4)
                    {
                        resultUpgradeAttribute = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Finish");
                    }

                    if (resultUpgradeAttribute != null)
                    {
                        upgradeToPrompt = resultUpgradeAttribute;
                    }
                }
            }
                
            Horse h = UserHorseManager.GetHorseByTier (RegionDataManager.Instance.CUR_VIEWING_REGION);
            if (upgradeToPrompt != null && Helpers.instance.ALLOW_UPGRADE_PROMPTS && h.lifeStage == Horse.LifeStage.ADULT)
            {
                Helpers.instance.ALLOW_UPGRADE_PROMPTS = false;
                this.PromptToBuyUpgrade(upgradeToPrompt);
            }
        }
    }

    /// <summary>
    /// The deep link is stored before the popup, so the upgrades screen opened by OnGoToUpgrade can
    /// find it.
    /// </summary>
    private void PromptToBuyUpgrade(Upgrade upgrade)
    {
        if (this.gameObject != null && this != null && upgrade != null && upgrade.name != string.Empty && Helpers.instance != null)
        {
            Helpers.instance._upgradeDeepLink = upgrade.name;

            var goToUpgradeButton = new PopupButton("GO NOW", this.gameObject, "OnGoToUpgrade");

            if (ScreenManager.Instance != null)
            {
                var curAttr = upgrade.name;
                var message = iLoc.T("upgradeAvailablePrompt", new iLocHash("upgrade", iLoc.T(curAttr)));

                ScreenManager.Instance.CreateFTUEPopup("UPGRADE NOW", message, goToUpgradeButton);
            }
        }
    }

    private void OnGoToUpgrade()
    {
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_UPGRADES, ScreenTweens.TWEEN_UP);
    }

    /// <summary>
    /// At most one popup is shown per call, and the first matching case wins. The order is:
    /// region-defeated or game-defeated (once per region), then foal or adult state prompts (only
    /// after the tutorial is done), then energy, invite, rating and upgrade prompts. The isDebug
    /// argument does not change which popup is chosen.
    /// </summary>
    private void DoPopupChecks(bool isDebug = false)
    {
        Horse curHorse = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION);

        // region was just defeated - only show once
        if (RegionDataManager.Instance.IsRegionDefeated(RegionDataManager.Instance.CUR_VIEWING_REGION) && RegionDataManager.Instance.HasSeenRegionDefeatedPopup(RegionDataManager.Instance.CUR_VIEWING_REGION) == false)
        {
            // When any region other than the last is defeated, the button leads to
            // OnNewRegionUnlocked, which may page forward. The last region instead gets the
            // end-of-game popup, whose button has no handler.
            if (RegionDataManager.Instance.CUR_VIEWING_REGION != RegionDataManager.Instance.MAX_REGIONS) // if we arent at the last region we should show the unlocked message
            {
                var okayBtn = new PopupButton("LET'S GO!", this.gameObject, "OnNewRegionUnlocked");

                var title = iLoc.T("tutRegionDefeatedTitle");
                var message = iLoc.T("tutRegionDefeatedBody");
                ScreenManager.Instance.CreateFTUEPopup(title, message, okayBtn, false);
            }
            else // we are on the last region, and they just beat the game - show the final prompt
            {
                var okayBtn = new PopupButton("OKAY!", this.gameObject);

                var title = iLoc.T("tutGameDefeatedTitle");
                var message = iLoc.T("tutGameDefeatedBody");
                ScreenManager.Instance.CreateFTUEPopup(title, message, okayBtn, false);
            }
            // The popup is marked as seen here, right after being queued, so it appears only once
            // per region.
            RegionDataManager.Instance.SetHasSeenRegionDefeatedPopup(RegionDataManager.Instance.CUR_VIEWING_REGION);
        }

        // user reached foal - only show once
        else if (FTUEManager.Instance.CheckToShowBreeding() == false && FTUEManager.Instance.IsFtueDone() == true) // indicating that user JUST reached new horse (Base) or has already seen the popup
        {
            // we need to have a foal in the barn, this is how we determine
            if (RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION) == false)
            {
                // These cases apply only in unlocked regions. A growing foal is sent to foal
                // training, an unborn one to breeding via the previous tier, and an adult horse
                // moves on to the chain of one-time and queued prompts below.
                if (curHorse.lifeStage == Horse.LifeStage.FOAL)
                {
                    var notReadyMsg = iLoc.T("lblFoalNotReady");

                    var message = iLoc.T("lblFoalNotReadyYet");
                    var okayBtn = new PopupButton("OKAY!", this.gameObject, "OnGoToFoalTraining");
                    ScreenManager.Instance.CreateFTUEPopup(notReadyMsg, message, okayBtn);
                }

                // user doesnt have a horse in the cur region, so - forward them on
                else if (curHorse.lifeStage == Horse.LifeStage.FOALBORN)
                {
                    var title = iLoc.T("lblFoalNewHorseNeeded");

                    var message = iLoc.T("lblNoHorseInTierPartOne") + " " + RegionDataManager.Instance.CUR_VIEWING_REGION + " " + iLoc.T("lblNoHorseInTierPartTwo");
                    var okayBtn = new PopupButton("OKAY!", this.gameObject, "OnBreedPreviousTierClicked");
                    ScreenManager.Instance.CreateFTUEPopup(title, message, okayBtn);
                }

                // user has a new horse, 
                else if (curHorse.lifeStage == Horse.LifeStage.ADULT)
                {
                    // Region 1 never gets the new-tier popup, and for other regions it is flagged
                    // as seen once shown.
                    if (RegionDataManager.Instance.CUR_VIEWING_REGION > 1 && RegionDataManager.Instance.HasSeenBreedingPopupInRegion(RegionDataManager.Instance.CUR_VIEWING_REGION) == false )
                    {
                        var title = iLoc.T("lblFoalNewTier");

                        var message = iLoc.T("lblHorseReadyNewTierPartOne") + " " + curHorse.name + " " + iLoc.T("lblHorseReadyNewTierPartTwo");
                        var okayBtn = new PopupButton("OKAY!", this.gameObject);
                        ScreenManager.Instance.CreateFTUEPopup(title, message, okayBtn);

                        RegionDataManager.Instance.SetHasSeenRegionBreedingPopup(RegionDataManager.Instance.CUR_VIEWING_REGION);
                    }

                    // user has reached championship series -YAYYY
                    else if (RegionDataManager.Instance.IsChampionshipUnlockedInRegion(RegionDataManager.Instance.CUR_VIEWING_REGION) == true && RegionDataManager.Instance.HasSeenChampionshipUnlockedPopup(RegionDataManager.Instance.CUR_VIEWING_REGION) == false)
                    {
                        var title = iLoc.T("CHAMPIONSHIP SERIES");
                        var message = iLoc.T("championshipUnlocked");
                        var okayBtn = new PopupButton("OKAY!", this.gameObject);
                        ScreenManager.Instance.CreateFTUEPopup(title, message, okayBtn);

                        RegionDataManager.Instance.SetHasSeenChampionshipUnlockedPopup(RegionDataManager.Instance.CUR_VIEWING_REGION);
                    }

                    // user doesnt have energy, get some
                    else if (UserDataManager.Instance != null && UserDataManager.Instance.userData.energy == 0)
                    {
                        // At zero energy, players who have not had the first-time grant get that
                        // refill first. Next comes the targeted offer while the first-time bundle
                        // is available, and after that the regular energy popup.
                        if (UserDataManager.Instance.userData.firstTimeEnergyGrant == false)
                        {
                            HUDScript.Instance.ShowFirstTimeEnergyRefill(); // first time energy (normally called when user runs out of energy and clicks on the refill button)
                        }
                        else if (UserDataManager.Instance.userData.isFirstTimeEnergyBundleAvailable == true)
                        {
                        	ScreenManager.Instance.ShowTargetedEnergyOfferScreen();
                        }
                        else
                        {
                            HUDScript.Instance.ShowEnergyPoppit();
                        }
                    }

                    else if (Helpers.instance.QUEUE_INVITE_FRIENDS == true && FacebookManager.Instance.IsLoggedIn() == true)
                    {
                        // make sure not to prompt again once invite friends has been triggered
                        Helpers.instance.QUEUE_INVITE_FRIENDS = false;

                        // The queue flag is cleared before the popup, so a repeated check does not
                        // show it twice.
                        FTUEManager.Instance.ShowInviteFriendsPopup(); // check for ftue and check to make sure popup wont pop twice
                    }
                    else if (Helpers.instance.QUEUE_RATE_POPUP == true)
                    {
                        // make sure not to prompt again once rate us has been triggered
                        Helpers.instance.QUEUE_RATE_POPUP = false;

                        FTUEManager.Instance.ShowRateUsPopup();
                    }
                    else
                    {
                        // Upgrade prompts come last and only when no other popup was shown for an
                        // adult horse.
                        this.CheckForAvailableUpgrades();
                    }
                }
            }
        }

        // user is able to go and prepare for a race, let's let them know if they have upgrades waiting for them
        else if (RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION) == false)
        {
            // Reached when the tutorial gate does not hold. Upgrade prompts still run for any
            // unlocked region.
            this.CheckForAvailableUpgrades();
        }
    }

    /// <summary>
    /// The hint is hidden first and shown only when the player is stuck. That means no timed
    /// upgrade is running, and the first unmet stat of the amateur mission, checked Speed first,
    /// has an available upgrade that costs more cash than the player holds.
    /// </summary>
    private void CheckForOnlineStakesHelperPoppit()
    {
        Mission m = RegionDataManager.Instance.GetCurAmateurMission(RegionDataManager.Instance.CUR_VIEWING_REGION);

        UpgradeManager upgradeManager = UpgradeManager.Instance;
        Horse activeHorse = UserHorseManager.GetActiveHorse();

        Upgrade resultUpgrade = null;

        bool isStuck = false;

        this.OnlineStakesPoppit.SetActive(false);

        if (upgradeManager != null && m != null)
        {
            if (TimedUpgradeManager.Instance.AreAnyUpgradesInProgress () == false)
            {
                if (m.req_attr1 > activeHorse.attr1)
                {
                    isStuck = this.IsStuckOnUpgrade("Speed", out resultUpgrade);
                }

                else if (m.req_attr2 > activeHorse.attr2)
                {
                    isStuck = this.IsStuckOnUpgrade("Acceleration", out resultUpgrade);
                }

                else if (m.req_attr3 > activeHorse.attr3)
                {
                    isStuck = this.IsStuckOnUpgrade("Stamina", out resultUpgrade);
                }

                else if (m.req_attr4 > activeHorse.attr4)
                {
                    isStuck = this.IsStuckOnUpgrade("Finish", out resultUpgrade);
                }
            }
        }

        if (isStuck == true && resultUpgrade != null)
        {
            this.OnlineStakesPoppit.SetActive(true);
            Logger.Info("STUCK ON UPGRADE " + resultUpgrade.name + resultUpgrade.level, "yellow");
        }
    }

    /// <summary>
    /// The out value stays null unless the player is stuck. For example, with cash 900 and a cost
    /// of 1000 the result is true and the upgrade is returned; with cash 1000 it is false.
    /// </summary>
    private bool IsStuckOnUpgrade(string attr, out Upgrade upgrade)
    {
        bool isStuck = false;
        Upgrade resultUpgradeAttribute = UpgradeManager.Instance.GetAnyAvailableUpgradeForAttribute(attr);

        upgrade = null;

        if (resultUpgradeAttribute != null && UserDataManager.Instance.userData.cash < resultUpgradeAttribute.cost_cash)
        {
            isStuck = true;
            upgrade = resultUpgradeAttribute;
        }

        return isStuck;
    }

    // Event handle on popup
    private void OnNewRegionUnlocked()
    {
        // The page changes only if the region is still defeated after CheckForRegionUnlock.
        // OnNextPageClicked also ignores the call while input is locked or a drag is active.
        Helpers.CheckForRegionUnlock();
        if (RegionDataManager.Instance.IsRegionDefeated(RegionDataManager.Instance.CUR_VIEWING_REGION))
        {
            this.OnNextPageClicked();
        }
    }

    public void OnGoToFoalTraining()
    {
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_FOALTRAINING, ScreenTweens.TWEEN_LEFT);
    }

    public void OnGoToBreeding()
    {
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEBREEDING, ScreenTweens.TWEEN_LEFT);
    }

    /// <summary>
    /// Only the page-change handler needs removing here, because the transition handler removes
    /// itself on first use.
    /// </summary>
    void OnDestroy()
    {
        PageDotComponent.OnPageChanged -= HandleOnPageChanged;
    }

	#region Dragging

	/// <summary>
	/// The container is detached from its anchor so Update can move it freely. The touch origin is
	/// recorded only at the start of a drag, not during one.
	/// </summary>
	public void OnPress()
	{
        SlidingContainer.SetAnchor((Transform)null);
		if (this._isDragging == false)
		{
			this._origTouchPos = Input.mousePosition;
		}
	}

	/// <summary>
	/// Dragging only starts while input is allowed, so swipes during transitions do nothing.
	/// </summary>
	public void OnDrag()
	{
        if (_allowInput == true)
        {
            this._isDragging = true;
        }
	}

	/// <summary>
	/// A drag that ended short of the threshold snaps the container back to 0 over 0.1 s. A drag
	/// that crossed the threshold was already cleared in Update and is left to its paging tween.
	/// </summary>
	public void OnRelease()
	{
		if (this._isDragging)
		{
            this.SlidingContainer.transform.DOLocalMoveX(0, 0.1f);
		}

        _isDragging = false;
	}

	public void Update()
	{
		if (this._isDragging && _allowInput)
        {
			// The container follows the pointer's horizontal offset from the press point. For
			// example, a press at x = 500 dragged to x = 850 gives an offset of 350, which is past
			// +280. The container then tweens to +1136 over 0.33 s and decrements the page, so a
			// rightward swipe goes back. An offset below -280 does the opposite.
			float offsetX = (Input.mousePosition.x - _origTouchPos.x);
            this.SlidingContainer.transform.localPosition = new Vector3(offsetX, 0, 0);

            // The dragging flag and input are both cleared at once, so the tween is not started
            // again on the next frame. Input comes back only after the new page's info pane shows.
            if(offsetX > 280)
            {
                this.SlidingContainer.transform.DOLocalMoveX(1136, 0.33f).OnComplete(this.PageChanger.DecrementPage);
                _isDragging = false;
                _allowInput = false;
            }
            else if(offsetX < -280)
            {
                this.SlidingContainer.transform.DOLocalMoveX(-(1136), 0.33f).OnComplete(this.PageChanger.IncrementPage);
                _isDragging = false;
                _allowInput = false;
            }
		}
	}

	#endregion
}
