/*
 * Drives the region map screen. ScreenInit fills the four event buttons for
 * RegionDataManager.CUR_VIEWING_REGION with progress text, lock icons and completion state, and
 * starts their slide-ins. One second later DelayedClickSimulation picks a default event and runs
 * the popup checks. Choosing an event stores a mission in UserDataManager._activeMission, and
 * UpdateEventInfoPane then shows its icon, reward, weather and requirement icons. Playing goes
 * through TryActiveMission, whose chain of gates ends in DoActiveMission and the gameplay load,
 * while paging by arrows or horizontal drag changes the viewed region through
 * PageDotComponent.OnPageChanged. The _allowInput flag is shared by all handlers: an action clears
 * it and the flow it starts sets it again.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class MapScreenScript : MonoBehaviour
{
	public UISprite EventIcon;

	public UILabel EventHeaderLabel;

	public UILabel EventDescriptionLabel;

	public UILabel EventRewardAmountLabel;

	public GameObject TrackBG;

	public GameObject AmateurEventButton;

	public GameObject MajorEventButton;

	public GameObject TrainingButton;

	public GameObject ChampionsButton;

	public GameObject BarnButton;

	/// <summary>
	/// Hidden in Awake. ScreenInit shows it and starts an endless back-and-forth X tween only while
	/// the FTUE has not yet activated the major event button.
	/// </summary>
	public GameObject BouncyArrow;

	/// <summary>
	/// The four requirement icons pair with stats in a fixed order: 01 speed (attr1), 02
	/// acceleration (attr2), 03 stamina (attr3), 04 finish (attr4). The icon click handlers,
	/// UpdateReqIcons and CheckForRequirementsPopup all rely on this pairing.
	/// </summary>
	public GameObject ReqIcon01;

	public GameObject ReqIcon02;

	public GameObject ReqIcon03;

	public GameObject ReqIcon04;

	public UILabel HorseNameLabel;

	/// <summary>
	/// This box and RequirementReqIcon sit inside RequirementsPopup. SetUpBoxes fills them with the
	/// horse's value and the mission's required value for one stat.
	/// </summary>
	public GameObject MyHorseReqIcon;

	public GameObject RequirementReqIcon;

	public UISprite Compare;

	/// <summary>
	/// SetUpBoxes shows this check only when the horse's stat is at least the mission's
	/// requirement.
	/// </summary>
	public UISprite Check;

	public GameObject RequirementsPopup;

	public GameObject EventInfoPane;

	public GameObject EventLockPanel;

	public GameObject LevelContainer;

	public GameObject BottomBacking;

	public Texture2D DefaultHeader;

	public Texture2D Major1Header;

	public Texture2D Major2Header;

	public Texture2D Major3Header;

	/// <summary>
	/// When the highlight comes from a click, DoButtonHighlight reparents the ring under that
	/// button at its local origin.
	/// </summary>
	public SelectionRing Ring;

	/// <summary>
	/// Holds the paged map content. Update moves it horizontally during a drag. HandleOnPageChanged
	/// snaps it and its first child back to zero and re-anchors it to this screen, undoing the
	/// anchor removal done in OnPress.
	/// </summary>
	public UIWidget SlidingContainer;

	public PageDotComponent PageChanger;

	/// <summary>
	/// Shared input latch for every button, paging and drag handler. It is cleared when an action
	/// starts and set again when that action's flow completes: the screen transition in,
	/// DelayedClickSimulation, UpdateEventInfoPane, or the start of TryActiveMission.
	/// </summary>
	private bool _allowInput = false;

	/// <summary>
	/// True from the first OnDrag that happens while input is allowed until OnRelease, or until
	/// Update turns a page.
	/// </summary>
	private bool _isDragging = false;

	/// <summary>
	/// Mouse position captured in OnPress. Update measures the horizontal drag distance against its
	/// x.
	/// </summary>
	private Vector3 _origTouchPos;

	/// <summary>
	/// Stays false until LevelContainer has slid in once. It stops ScreenInit from hiding the
	/// container on later inits. It also decides whether the automatic selection in
	/// SelectButtonOnScreenInit animates the info pane.
	/// </summary>
	private bool _hasLevelContainerAnimatedOnce = false;

	public UISprite LeftPagingArrow;

	public UISprite RightPagingArrow;

	/// <summary>
	/// Start sets its x to half of the screen width left over after the event info pane's width.
	/// </summary>
	public Transform MapButtonCenteringTransform;

	public HorseAppearanceIcon HorseIcon;

	public UILabel TierHorseDescriptor;

	public MapHeaderImage MapHeader;

	public UISprite ChampionButtonFlag;

	public UISprite EventPanelFlag;

	public UISprite WeatherSprite;

	/// <summary>
	/// Crowns on the championship button. SetChampionshipModeLockedStatus sets their alpha from the
	/// region's current major mission index.
	/// </summary>
	public UISprite ChampionsCrown1;

	public UISprite ChampionsCrown2;

	public UISprite ChampionsCrown3;

	public UISprite ChampionsCrown4;

	/// <summary>
	/// UpdateEventInfoPane shows this, with the region's country flag, only when the active mission
	/// is the last championship event of the viewed region.
	/// </summary>
	public GameObject SilkUnlock;

	public UISprite SilkUnlockFlag;

	/// <summary>
	/// Subscribing in Awake, before Start, catches the first transition-in event. The handler
	/// removes itself, so it runs once per screen instance.
	/// </summary>
	private void Awake()
	{
		ScreenManager.OnScreenTransitionIn += HandleOnScreenTransitionIn;
		BouncyArrow.SetActive(false);
	}

	/// <summary>
	/// One-shot handler: it unsubscribes first, then opens input and turns off the 3D barn cameras
	/// once this screen has transitioned in.
	/// </summary>
	private void HandleOnScreenTransitionIn(string screenName)
	{
		ScreenManager.OnScreenTransitionIn -= HandleOnScreenTransitionIn;
		_allowInput = true;
		BarnHelpers.Instance.Disable3dCameras();
	}

	/// <summary>
	/// The viewing region is reset to the player's current region before ScreenInit, so the first
	/// build shows that region. The page-change subscription made here is removed in OnDestroy.
	/// </summary>
	private void Start()
	{
		RegionDataManager.Instance.ChangeCurViewingRegion(RegionDataManager.Instance.CUR_REGION);
		ScreenInit();
		PageDotComponent.OnPageChanged += HandleOnPageChanged;
		BottomBacking.SetActive(false);
		StartCoroutine(ScreenManager.Instance.CustomTransitionUpFromBottom(BottomBacking, 0.35f));
		// Example: an NGUI screen 1136 wide and a pane 400 wide give x = (1136 - 400) / 2 = 368.
		// The y and z values are kept.
		float num = (ScreenManager.Instance.GetNGUIScreenSize().x - EventInfoPane.GetComponent<UIWidget>().width) / 2f;
		MapButtonCenteringTransform.localPosition = new Vector3(num, MapButtonCenteringTransform.localPosition.y, MapButtonCenteringTransform.localPosition.z);
	}

	/// <summary>
	/// Arrow paging is ignored while input is locked. Input stays locked here, and it reopens
	/// through the ScreenInit flow that HandleOnPageChanged starts.
	/// </summary>
	private void OnNextPageClicked()
	{
		if (_allowInput)
		{
			PageChanger.IncrementPage();
			_allowInput = false;
		}
	}

	private void OnPrevPageClicked()
	{
		if (_allowInput)
		{
			PageChanger.DecrementPage();
			_allowInput = false;
		}
	}

	/// <summary>
	/// Handles a region page change. The page index becomes the viewing region, and the sliding
	/// container and its first child return to zero and are re-anchored to this transform. The
	/// arrows are dimmed, and the whole screen is rebuilt for the new region.
	/// </summary>
	private void HandleOnPageChanged(int idx)
	{
		RegionDataManager.Instance.ChangeCurViewingRegion(idx);
		SlidingContainer.transform.localPosition = Vector3.zero;
		SlidingContainer.transform.GetChild(0).localPosition = Vector3.zero;
		SlidingContainer.SetAnchor(base.transform);
		SetPagingArrowsVisiblyEnabled(false);
		ScreenInit();
	}

	/// <summary>
	/// Alpha 1 shows the arrows as usable and 0.33 dims them. This changes looks only; whether
	/// paging works is decided by _allowInput.
	/// </summary>
	private void SetPagingArrowsVisiblyEnabled(bool VisiblyEnabled)
	{
		if (VisiblyEnabled)
		{
			LeftPagingArrow.alpha = 1f;
			RightPagingArrow.alpha = 1f;
		}
		else
		{
			LeftPagingArrow.alpha = 0.33f;
			RightPagingArrow.alpha = 0.33f;
		}
	}

	/// <summary>
	/// First resets the button to its active look: icon alpha 1, check hidden, scale effect on. If
	/// the event type is complete in the viewed region, it then disables the scale effect, shows
	/// the Check child and dims the icon to 0.33. The reset is needed because the same buttons are
	/// reused for every region while paging.
	/// </summary>
	private void SetIsButtonComplete(GameObject myButton, string myRaceType, UISprite icon)
	{
		// The button must have a child named Check carrying a UISprite.
		UISprite checkMark = myButton.transform.FindChild("Check").GetComponent<UISprite>();
		icon.alpha = 1f;
		checkMark.enabled = false;
		UIButtonScale buttonScale = myButton.GetComponent<UIButtonScale>();
		buttonScale.enabled = true;
		if (RegionDataManager.Instance.IsEventTypeComplete(myRaceType, RegionDataManager.Instance.CUR_VIEWING_REGION))
		{
			buttonScale.enabled = false;
			checkMark.enabled = true;
			icon.alpha = 0.33f;
		}
	}

	/// <summary>
	/// Rebuilds the map for CUR_VIEWING_REGION. Each event button gets its progress count, either a
	/// lock or an event icon, and its completion state. With skipAnimation it then only selects the
	/// exhibition event and runs popup checks. Otherwise it hides the buttons and panels, shows the
	/// HUD, starts the slide-in coroutines and schedules DelayedClickSimulation.
	/// </summary>
	private void ScreenInit(bool skipAnimation = false)
	{
		bool isRegionLocked = RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION);
		// Each button block is skipped when the button or its CountLabel child is missing. Inside
		// a block, the EventTypeIcon child (and, for the championship button, the ButtonLabel
		// child) must exist.
		if (AmateurEventButton != null && AmateurEventButton.transform.FindChild("CountLabel") != null)
		{
			UILabel countLabel = AmateurEventButton.transform.FindChild("CountLabel").GetComponent<UILabel>();
			countLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress("Exhibition Race", RegionDataManager.Instance.CUR_VIEWING_REGION);
			UISprite icon = AmateurEventButton.transform.FindChild("EventTypeIcon").GetComponent<UISprite>();
			icon.spriteName = (isRegionLocked ? "lockSmall" : "runningHorse");
			SetIsButtonComplete(AmateurEventButton, "Exhibition Race", icon);
		}
		if (MajorEventButton != null && MajorEventButton.transform.FindChild("CountLabel") != null)
		{
			UILabel countLabel = MajorEventButton.transform.FindChild("CountLabel").GetComponent<UILabel>();
			countLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress("Major Event", RegionDataManager.Instance.CUR_VIEWING_REGION);
			UISprite icon = MajorEventButton.transform.FindChild("EventTypeIcon").GetComponent<UISprite>();
			icon.spriteName = (isRegionLocked ? "lockSmall" : "crown");
			SetIsButtonComplete(MajorEventButton, "Major Event", icon);
		}
		if (TrainingButton != null && TrainingButton.transform.FindChild("CountLabel") != null)
		{
			UILabel countLabel = TrainingButton.transform.FindChild("CountLabel").GetComponent<UILabel>();
			countLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress("Warmup Race", RegionDataManager.Instance.CUR_VIEWING_REGION);
			UISprite icon = TrainingButton.transform.FindChild("EventTypeIcon").GetComponent<UISprite>();
			icon.spriteName = (isRegionLocked ? "lockSmall" : "stopWatch");
			SetIsButtonComplete(TrainingButton, "Warmup Race", icon);
		}
		if (ChampionsButton != null && ChampionsButton.transform.FindChild("CountLabel") != null)
		{
			UILabel countLabel = ChampionsButton.transform.FindChild("CountLabel").GetComponent<UILabel>();
			UILabel buttonLabel = ChampionsButton.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
			// The title is the localized country name of the viewed region over the localized word
			// Championship, both upper-cased and split onto two lines.
			buttonLabel.text = iLoc.T(TTCountry.GetCountryFromRegion(RegionDataManager.Instance.CUR_VIEWING_REGION).ToString()).ToUpper() + "\n" + iLoc.T("Championship").ToUpper();
			countLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress("Championship", RegionDataManager.Instance.CUR_VIEWING_REGION);
			UISprite icon = ChampionsButton.transform.FindChild("EventTypeIcon").GetComponent<UISprite>();
			// The icon is active only while the championship is still locked in the viewed region,
			// and only then are the crowns updated.
			icon.gameObject.SetActive(!RegionDataManager.Instance.IsChampionshipUnlockedInRegion(RegionDataManager.Instance.CUR_VIEWING_REGION));
			if (icon.gameObject.activeSelf)
			{
				SetChampionshipModeLockedStatus(RegionDataManager.Instance.GetCurrentMajorMissionIndex(RegionDataManager.Instance.CUR_VIEWING_REGION), countLabel, isRegionLocked);
			}
			ChampionButtonFlag.spriteName = TTCountry.GetSpriteNameFromCountry(TTCountry.GetCountryFromRegion(RegionDataManager.Instance.CUR_VIEWING_REGION));
			SetIsButtonComplete(ChampionsButton, "Championship", icon);
		}
		// TryActiveMission passes true after a skipped race and has already reopened input. The
		// exhibition click therefore goes through unless those events are complete in the region.
		if (skipAnimation)
		{
			OnAmateurEventClicked();
			DoPopupChecks(true);
			return;
		}
		if (EventInfoPane != null && EventInfoPane.GetComponent<UIWidget>() != null)
		{
			EventInfoPane.GetComponent<UIWidget>().UpdateAnchors();
		}
		ScreenManager.Instance.SetBackgroundVisibility(true);
		ScreenManager.Instance.ResetLastScreen(Screens.SCREEN_MAINMENU);
		// From here on all buttons and panels are used. Only AmateurEventButton is null-checked,
		// so the others must be assigned.
		if (AmateurEventButton == null)
		{
			return;
		}
		// Everything is hidden first so the transitions below can bring each piece back. Any piece
		// that no transition starts stays hidden, for example the barn button in a locked region.
		AmateurEventButton.SetActive(false);
		ChampionsButton.SetActive(false);
		MajorEventButton.SetActive(false);
		TrainingButton.SetActive(false);
		EventInfoPane.SetActive(false);
		BarnButton.SetActive(false);
		RequirementsPopup.SetActive(false);
		TrackBG.SetActive(false);
		EventLockPanel.SetActive(false);
		// Moves the page dots to the viewed region. The container is hidden only before its first
		// slide-in, which DelayedClickSimulation performs.
		if (LevelContainer != null && LevelContainer.GetComponent<PageDotComponent>() != null)
		{
			LevelContainer.GetComponent<PageDotComponent>().SetPageIndex(RegionDataManager.Instance.CUR_VIEWING_REGION, true);
			if (!_hasLevelContainerAnimatedOnce)
			{
				LevelContainer.SetActive(false);
			}
		}
		if (HUDScript.Instance != null)
		{
			HUDScript.Instance.ShowHUD();
			HUDScript.Instance.DoHUDUpdate();
		}
		// The exhibition button is highlighted right away. DelayedClickSimulation later chooses
		// the real default selection.
		DoButtonHighlight(AmateurEventButton);
		StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(TrackBG, 0.15f));
		// Until the FTUE activates the major event button, that button stays hidden and the
		// bouncing arrow shows instead. The arrow tweens local X to -470 over 0.75s, looping
		// forever (-1) in yoyo mode with InSine easing.
		if (FTUEManager.Instance.IsMajorEventButtonActive())
		{
			StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(MajorEventButton, 0.25f));
		}
		else
		{
			BouncyArrow.SetActive(true);
			BouncyArrow.transform.DOLocalMoveX(-470f, 0.75f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InSine);
		}
		if (FTUEManager.Instance.IsTrainingButtonActive())
		{
			StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(TrainingButton, 0.35f));
		}
		if (FTUEManager.Instance.IsTrainingButtonActive())
		{
			StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(ChampionsButton, 0.55f));
		}
		// The barn button returns only when the FTUE allows it and the viewed region is unlocked.
		if (FTUEManager.Instance.IsBarnButtonActive() && !isRegionLocked)
		{
			StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(BarnButton, 0.75f));
		}
		StartCoroutine(ScreenManager.Instance.CustomTransitionRightFromLeft(AmateurEventButton, 0.45f));
		StartCoroutine(DelayedClickSimulation());
	}

	/// <summary>
	/// Runs one second after ScreenInit. The this != null test uses Unity's overloaded equality, so
	/// nothing happens if the screen was destroyed during the wait. It picks the default event,
	/// runs popup checks, slides in the region selector the first time the FTUE allows it, then
	/// reopens input and brightens the arrows.
	/// </summary>
	private IEnumerator DelayedClickSimulation()
	{
		yield return new WaitForSeconds(1f);
		if (this != null)
		{
			SelectButtonOnScreenInit();
			DoPopupChecks();
			// On the first pass the flag is still false when SelectButtonOnScreenInit runs, so the
			// pane appears without sliding. Setting it here makes later inits slide the pane and
			// keeps ScreenInit from hiding the container.
			if (FTUEManager.Instance.IsRegionSelectorActive() && !_hasLevelContainerAnimatedOnce)
			{
				_hasLevelContainerAnimatedOnce = true;
				StartCoroutine(ScreenManager.Instance.CustomTransitionUpFromBottom(LevelContainer, 0.35f));
			}
			_allowInput = true;
			SetPagingArrowsVisiblyEnabled(true);
		}
	}

	/// <summary>
	/// A locked region hides all four crowns (alpha 0). Otherwise the index is lowered by one, all
	/// crowns are dimmed to 0.2, and the first N become fully opaque for N = 1 to 3. For example,
	/// index 3 becomes 2 and lights crowns 1 and 2, while index 1 becomes 0 and leaves all four
	/// dim. No branch lights the fourth crown.
	/// </summary>
	private void SetChampionshipModeLockedStatus(int premierRacesComplete, UILabel CountLabel, bool RegionLocked)
	{
		if (RegionLocked)
		{
			ChampionsCrown1.alpha = 0f;
			ChampionsCrown2.alpha = 0f;
			ChampionsCrown3.alpha = 0f;
			ChampionsCrown4.alpha = 0f;
		}
		else
		{
			premierRacesComplete--;
			ChampionsCrown1.alpha = 0.2f;
			ChampionsCrown2.alpha = 0.2f;
			ChampionsCrown3.alpha = 0.2f;
			ChampionsCrown4.alpha = 0.2f;
			if (premierRacesComplete == 3)
			{
				ChampionsCrown1.alpha = 1f;
				ChampionsCrown2.alpha = 1f;
				ChampionsCrown3.alpha = 1f;
			}
			else if (premierRacesComplete == 2)
			{
				ChampionsCrown1.alpha = 1f;
				ChampionsCrown2.alpha = 1f;
			}
			else if (premierRacesComplete == 1)
			{
				ChampionsCrown1.alpha = 1f;
			}
		}
	}

	/// <summary>
	/// Automatic selection: the exhibition event if any remain in the viewed region, otherwise the
	/// warmup event. Input is closed here and reopened by UpdateEventInfoPane. On the exhibition
	/// path userClicked is false, so the ring is not moved.
	/// </summary>
	private void SelectButtonOnScreenInit()
	{
		_allowInput = false;
		if (!RegionDataManager.Instance.IsEventTypeComplete("Exhibition Race", RegionDataManager.Instance.CUR_VIEWING_REGION))
		{
			DoButtonHighlight(AmateurEventButton, false);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurAmateurMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
			UpdateEventInfoPane(_hasLevelContainerAnimatedOnce);
		}
		else
		{
			DoButtonHighlight(TrainingButton);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurTrainingMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
			UpdateEventInfoPane(_hasLevelContainerAnimatedOnce);
		}
	}

	/// <summary>
	/// The event button handlers share one pattern. They ignore the click if input is locked or the
	/// event type is complete, and play the button sound if an AudioManager exists. They then lock
	/// input, highlight the button, store the region's current mission of that type as active, and
	/// refresh the info pane, which reopens input.
	/// </summary>
	private void OnAmateurEventClicked()
	{
		if (_allowInput && !RegionDataManager.Instance.IsEventTypeComplete("Exhibition Race", RegionDataManager.Instance.CUR_VIEWING_REGION))
		{
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}
			_allowInput = false;
			DoButtonHighlight(AmateurEventButton);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurAmateurMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
			UpdateEventInfoPane();
		}
	}

	private void OnMajorEventClicked()
	{
		if (_allowInput && !RegionDataManager.Instance.IsEventTypeComplete("Major Event", RegionDataManager.Instance.CUR_VIEWING_REGION))
		{
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}
			_allowInput = false;
			DoButtonHighlight(MajorEventButton);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurMajorMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
			UpdateEventInfoPane();
		}
	}

	/// <summary>
	/// Unlike the other event handlers, this one does not check completion, so a warmup event can
	/// be selected even when that type is complete.
	/// </summary>
	private void OnTrainingClicked()
	{
		if (_allowInput)
		{
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}
			_allowInput = false;
			DoButtonHighlight(TrainingButton);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurTrainingMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
			UpdateEventInfoPane();
		}
	}

	private void OnChampionsButtonClicked()
	{
		if (_allowInput && !RegionDataManager.Instance.IsEventTypeComplete("Championship", RegionDataManager.Instance.CUR_VIEWING_REGION))
		{
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}
			_allowInput = false;
			DoButtonHighlight(ChampionsButton);
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurChampionshipMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
			UpdateEventInfoPane();
		}
	}

	/// <summary>
	/// The OKAY button calls OnBreedPreviousTierClicked on this object by name.
	/// </summary>
	private void PromptToShowBreedingForUnbornFoal()
	{
		PopupButton okBtn = new PopupButton("OKAY", base.gameObject, "OnBreedPreviousTierClicked");
		LocalizedString lblBody = iLoc.T("lblBreedingPromptForUnbornFoal");
		ScreenManager.Instance.CreateFTUEPopup(iLoc.T("lblBreeding"), lblBody, okBtn, true, false);
	}

	/// <summary>
	/// The OKAY button calls OnTrainingNeededClicked on this object by name.
	/// </summary>
	private void PromptToShowTrainingForFoal()
	{
		PopupButton okBtn = new PopupButton("OKAY", base.gameObject, "OnTrainingNeededClicked");
		LocalizedString lblBody = iLoc.T("lblTrainingPromptForFoal");
		ScreenManager.Instance.CreateFTUEPopup(iLoc.T("TRAINING"), lblBody, okBtn, true, false);
	}

	/// <summary>
	/// A fetus in the viewed tier shows the breeding prompt, and any other non-adult stage shows
	/// the training prompt. An adult, or no horse at all, opens the stable after 0.25s with input
	/// closed meanwhile.
	/// </summary>
	private void OnBarnClicked()
	{
		if (!_allowInput)
		{
			return;
		}
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		BarnButton.PunchScale();
		Horse horseByTier = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION);
		if (horseByTier != null && horseByTier.lifeStage == Horse.LifeStage.FETUS)
		{
			PromptToShowBreedingForUnbornFoal();
		}
		else if (horseByTier != null && horseByTier.lifeStage != Horse.LifeStage.ADULT)
		{
			PromptToShowTrainingForFoal();
		}
		else
		{
			_allowInput = false;
			Invoke("DelayedBarnScreenLoad", 0.25f);
		}
	}

	/// <summary>
	/// Play and lock-panel clicks both defer TryActiveMission by 0.25s through Invoke. Closing
	/// input first stops a second tap from queuing another attempt.
	/// </summary>
	private void OnPlayButtonClicked(GameObject btn)
	{
		if (_allowInput)
		{
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}
			btn.PunchScale();
			_allowInput = false;
			Invoke("TryActiveMission", 0.25f);
		}
	}

	private void OnLockPanelClicked()
	{
		if (_allowInput)
		{
			if (AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}
			_allowInput = false;
			Invoke("TryActiveMission", 0.25f);
		}
	}

	/// <summary>
	/// Requirement icon clicks record the stat name in Helpers.instance._lastRequirement and open
	/// the popup for the matching icon. They are not gated by _allowInput.
	/// </summary>
	private void OnSpeedIconClicked()
	{
		Helpers.instance._lastRequirement = "Speed";
		ShowRequirementsPopup(ReqIcon01);
	}

	private void OnAccelIconClicked()
	{
		Helpers.instance._lastRequirement = "Acceleration";
		ShowRequirementsPopup(ReqIcon02);
	}

	private void OnStaminaIconClicked()
	{
		Helpers.instance._lastRequirement = "Stamina";
		ShowRequirementsPopup(ReqIcon03);
	}

	private void OnFinishIconClicked()
	{
		Helpers.instance._lastRequirement = "Finish";
		ShowRequirementsPopup(ReqIcon04);
	}

	/// <summary>
	/// Any background click hides the requirements popup.
	/// </summary>
	private void OnBackgroundClicked()
	{
		Logger.Debug("BACKGROUND CLICKED");
		HideRequirementsPopup();
	}

	private void DelayedBarnScreenLoad()
	{
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MYSTABLE, ScreenTweens.TWEEN_UP);
	}

	/// <summary>
	/// Last gate before a race. It returns quietly if the screen is gone or inactive, then reopens
	/// input. PlayerPrefs SetHorseToMission copies the mission's four required stats onto the
	/// active horse. SkipGameplay deducts one energy, completes the mission and rebuilds the screen
	/// without a race. Otherwise the checks below run in order, and the first failing one shows its
	/// popup instead of starting the race.
	/// </summary>
	private void TryActiveMission()
	{
		if (this == null || base.gameObject == null || !base.gameObject.activeSelf)
		{
			return;
		}
		_allowInput = true;
		if (PlayerPrefs.GetInt(PlayerPrefKeys.SetHorseToMission, 0) == 1)
		{
			UserHorseManager.GetActiveHorse().attr1 = UserDataManager.Instance._activeMission.req_attr1;
			UserHorseManager.GetActiveHorse().attr2 = UserDataManager.Instance._activeMission.req_attr2;
			UserHorseManager.GetActiveHorse().attr3 = UserDataManager.Instance._activeMission.req_attr3;
			UserHorseManager.GetActiveHorse().attr4 = UserDataManager.Instance._activeMission.req_attr4;
		}
		if (PlayerPrefs.GetInt(PlayerPrefKeys.SkipGameplay, 0) == 1)
		{
			ResourceManager.Instance.DeductEnergy(1, string.Empty, string.Empty);
			UserDataManager.Instance.CompleteActiveMission();
			ScreenInit(true);
			HUDScript.Instance.DoHUDUpdate();
			return;
		}
		bool doMission = true;
		Horse horseByTier = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION);
		// Check order: energy below the mission cost; championship locked; region locked while the
		// previous region is not defeated; a fetus or other non-adult horse in the tier; then
		// stats. For lockedreqs missions, low stats block the race and offer upgrades. Otherwise
		// PLAY ANYWAY calls DoActiveMission.
		if (UserDataManager.Instance.userData.energy < UserDataManager.Instance._activeMission.energycost)
		{
			doMission = false;
			PopupButton okBtn = new PopupButton("RefillNow", base.gameObject, "OnRefillEnergy");
			PopupButton noBtn = new PopupButton("CANCEL", base.gameObject);
			ScreenManager.Instance.CreatePopup(iLoc.T("popupNotEnoughEnergyTitle"), iLoc.T("popupNotEnoughEnergyBody"), true, okBtn, noBtn);
		}
		else if (UserDataManager.Instance._activeMission.type == "Championship" && !RegionDataManager.Instance.IsChampionshipUnlockedInRegion(-1))
		{
			doMission = false;
			PopupButton okBtn2 = new PopupButton("OKAY", base.gameObject);
			ScreenManager.Instance.CreateMiniPopup(iLoc.T("Unlock the Championship Series by winning the first 4 Major Races!"), okBtn2);
		}
		else if (RegionDataManager.Instance.CUR_VIEWING_REGION > 1 && RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION) && !RegionDataManager.Instance.IsRegionDefeated(RegionDataManager.Instance.CUR_VIEWING_REGION - 1))
		{
			// The test CUR_VIEWING_REGION > 1 keeps the previous-region lookup at region 1 or
			// above.
			doMission = false;
			PopupButton okBtn3 = new PopupButton("OKAY", base.gameObject);
			ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupRegionLocked"), okBtn3);
		}
		else if (horseByTier != null && horseByTier.lifeStage == Horse.LifeStage.FETUS)
		{
			doMission = false;
			PromptToShowBreedingForUnbornFoal();
		}
		else if (horseByTier != null && horseByTier.lifeStage != Horse.LifeStage.ADULT)
		{
			doMission = false;
			PromptToShowTrainingForFoal();
		}
		else if (UserDataManager.Instance._activeMission.lockedreqs && !CanDoMission(UserDataManager.Instance._activeMission))
		{
			doMission = false;
			PopupButton okBtn4 = new PopupButton("UPGRADE NOW", base.gameObject, "OnUpgradeButtonClicked");
			PopupButton noBtn2 = new PopupButton("CANCEL", base.gameObject);
			ScreenManager.Instance.CreatePopup(iLoc.T("popupCantRaceTitle"), iLoc.T("popupCantRaceBody"), true, okBtn4, noBtn2);
		}
		else if (!CanDoMission(UserDataManager.Instance._activeMission))
		{
			doMission = false;
			PopupButton okBtn5 = new PopupButton("PLAY ANYWAY", base.gameObject, "DoActiveMission");
			PopupButton noBtn3 = new PopupButton("UPGRADE", base.gameObject, "OnUpgradeButtonClicked");
			ScreenManager.Instance.CreatePopup(iLoc.T("popupNotPreparedTitle"), iLoc.T("popupNotPreparedBody"), true, okBtn5, noBtn3);
		}
		if (doMission)
		{
			DoActiveMission();
		}
	}

	/// <summary>
	/// Re-enables the main camera and hides the shared background before opening foal training.
	/// </summary>
	private void OnTrainingNeededClicked()
	{
		BarnHelpers.Instance.EnableMainCamera();
		ScreenManager.Instance.SetBackgroundVisibility(false);
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_FOALTRAINING, ScreenTweens.TWEEN_LEFT);
	}

	/// <summary>
	/// If the viewed tier holds a fetus and the tier below holds an adult, the current region
	/// switches to that lower tier before breeding opens. An adult in the viewed tier opens
	/// breeding directly, and any other combination is logged. The lower tier is clamped to
	/// 1..MAX_REGIONS, so in region 1 both lookups use tier 1. Both tiers must hold a horse, since
	/// lifeStage is read directly.
	/// </summary>
	private void OnBreedPreviousTierClicked()
	{
		int curRegion = RegionDataManager.Instance.CUR_VIEWING_REGION;
		int prevRegion = Mathf.Clamp(RegionDataManager.Instance.CUR_VIEWING_REGION - 1, 1, RegionDataManager.Instance.MAX_REGIONS);
		Horse curHorse = UserHorseManager.GetHorseByTier(curRegion);
		Horse prevHorse = UserHorseManager.GetHorseByTier(prevRegion);
		if (curHorse.lifeStage == Horse.LifeStage.FETUS && prevHorse.lifeStage == Horse.LifeStage.ADULT)
		{
			RegionDataManager.Instance.ChangeCurRegion(prevRegion);
			ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEBREEDING, ScreenTweens.TWEEN_LEFT);
		}
		else if (curHorse.lifeStage == Horse.LifeStage.ADULT)
		{
			ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEBREEDING, ScreenTweens.TWEEN_LEFT);
		}
		else
		{
			Logger.Error("OnBreedPreviousTierClicked() error. Cur horse (tier " + curRegion + ") is " + curHorse.lifeStage.ToString() + ", prev horse (tier " + prevRegion + ") is " + prevHorse.lifeStage);
		}
	}

	/// <summary>
	/// Buys the first store item in the energy category. The outcome arrives through one of the two
	/// callbacks below.
	/// </summary>
	private void OnRefillEnergy()
	{
		TTStoreItem firstStoreItemOfCategory = TTStoreItemManager.Instance.GetFirstStoreItemOfCategory("energy");
		TTIAPManager.Instance.AttemptPurchase(firstStoreItemOfCategory, OnEnergyRefillSuccess, OnEnergyRefillFailure);
	}

	/// <summary>
	/// On success it shows a confirmation, refills energy under the IAP category and redraws the
	/// HUD.
	/// </summary>
	private void OnEnergyRefillSuccess(TTStoreItem storeItem)
	{
		PopupButton okBtn = new PopupButton("OK", base.gameObject);
		ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupEnergyRefilled"), okBtn);
		ResourceManager.Instance.RefillEnergy(ResourceManager.Category.IAP, "energyRefill");
		HUDScript.Instance.DoHUDUpdate();
	}

	/// <summary>
	/// The failure reason is appended directly to the localized message.
	/// </summary>
	private void OnEnergyRefillFailure(string reason)
	{
		PopupButton okBtn = new PopupButton("OK", base.gameObject);
		ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupEnergyRefillFail") + reason, okBtn);
	}

	/// <summary>
	/// Same stage check as OnBarnClicked. An adult or missing horse leads to the upgrades screen
	/// after 0.3s, with input closed meanwhile.
	/// </summary>
	private void OnUpgradeButtonClicked(GameObject btn)
	{
		AudioManager.instance.PlayButtonSound();
		btn.PunchScale();
		Horse horseByTier = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION);
		if (horseByTier != null && horseByTier.lifeStage == Horse.LifeStage.FETUS)
		{
			PromptToShowBreedingForUnbornFoal();
		}
		else if (horseByTier != null && horseByTier.lifeStage != Horse.LifeStage.ADULT)
		{
			PromptToShowTrainingForFoal();
		}
		else
		{
			_allowInput = false;
			Invoke("GoToUpgradeScreen", 0.3f);
		}
	}

	private void GoToUpgradeScreen()
	{
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_UPGRADES, ScreenTweens.TWEEN_UP);
	}

	/// <summary>
	/// True only when the active horse meets or exceeds all five required stats. A single shortfall
	/// fails it; for example, req_attr3 40 against attr3 35 returns false. It reads the active
	/// horse, not the viewed tier's horse, and it is the only check here that includes attr5.
	/// </summary>
	private bool CanDoMission(Mission m)
	{
		bool result = true;
		if (m.req_attr1 > UserHorseManager.GetActiveHorse().attr1 || m.req_attr2 > UserHorseManager.GetActiveHorse().attr2 || m.req_attr3 > UserHorseManager.GetActiveHorse().attr3 || m.req_attr4 > UserHorseManager.GetActiveHorse().attr4 || m.req_attr5 > UserHorseManager.GetActiveHorse().attr5)
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Deducts the mission's energy cost under a tag built from its region and index; region 2,
	/// index 5 gives R2L5. It then updates the HUD and calls InputThief.ActivateHidden, which
	/// TransitionToGame undoes 1.5s later.
	/// </summary>
	private void DoActiveMission()
	{
		_allowInput = false;
		ResourceManager.Instance.DeductEnergy(UserDataManager.Instance._activeMission.energycost, ResourceManager.Category.RaceCost, "R" + UserDataManager.Instance._activeMission.region + "L" + UserDataManager.Instance._activeMission.idx);
		HUDScript.Instance.DoHUDUpdate();
		InputThief.Instance.ActivateHidden();
		Invoke("TransitionToGame", 1.5f);
	}

	/// <summary>
	/// Hides the HUD and sets SCENE_TO_LOAD to Gameplay before opening the loading screen. It then
	/// records race-start analytics and deactivates the InputThief.
	/// </summary>
	private void TransitionToGame()
	{
		HUDScript.Instance.HideHUD();
		Helpers.instance.SCENE_TO_LOAD = "Gameplay";
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_LOADING, "TWEEN_NONE");
		TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Race, "start", UserDataManager.Instance.GetAnalyticsCodeForActiveMission());
		TTAnalyticsManager.Instance.TrackRaceEvent(TTEventNames.RaceAction.Start);
		InputThief.Instance.Deactivate();
	}

	/// <summary>
	/// Clears the highlight children of all five buttons, then scales this button's HighlightOne
	/// and HighlightTwo from zero to one over 0.2s. When userClicked is true, the selection ring is
	/// shown and moved onto the button.
	/// </summary>
	private void DoButtonHighlight(GameObject button, bool userClicked = true)
	{
		if (userClicked)
		{
			Ring.ShowRing();
			Ring.gameObject.transform.parent = button.transform;
			Ring.transform.localPosition = Vector3.zero;
		}
		HideHighlights(AmateurEventButton);
		HideHighlights(MajorEventButton);
		HideHighlights(TrainingButton);
		HideHighlights(ChampionsButton);
		HideHighlights(BarnButton);
		Transform highlightOne = button.transform.FindChild("HighlightOne");
		Transform highlightTwo = button.transform.FindChild("HighlightTwo");
		if (highlightOne)
		{
			highlightOne.localScale = Vector3.zero;
			highlightOne.gameObject.SetActive(true);
			highlightOne.transform.DOScale(1f, 0.2f);
		}
		if (highlightTwo)
		{
			highlightTwo.transform.localScale = Vector3.zero;
			highlightTwo.gameObject.SetActive(true);
			highlightTwo.transform.DOScale(1f, 0.2f);
		}
	}

	/// <summary>
	/// A missing highlight child is skipped, because a null Transform tests false.
	/// </summary>
	private void HideHighlights(GameObject btn)
	{
		Transform highlightOne = btn.transform.FindChild("HighlightOne");
		Transform highlightTwo = btn.transform.FindChild("HighlightTwo");
		if (highlightOne)
		{
			highlightOne.gameObject.SetActive(false);
		}
		if (highlightTwo)
		{
			highlightTwo.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the info pane for UserDataManager._activeMission in the viewed region and shows it,
	/// either sliding in from the right (animateIn) or at once. This method also reopens input
	/// after an event selection. Every path ends with _allowInput true, including a null mission;
	/// in the animated case this happens only when the transition's callback runs.
	/// </summary>
	private void UpdateEventInfoPane(bool animateIn = true)
	{
		EventLockPanel.SetActive(false);
		bool isRegionLocked = RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION);
		if (isRegionLocked)
		{
			EventLockPanel.SetActive(true);
		}
		SilkUnlock.SetActive(false);
		// The silk badge appears only for the final championship event of the region.
		if (UserDataManager.Instance._activeMission != null && UserDataManager.Instance._activeMission.type == "Championship")
		{
			MapHeader.SetFlag(RegionDataManager.Instance.CUR_VIEWING_REGION);
			if (RegionDataManager.Instance.IsLastEvent("Championship", RegionDataManager.Instance.CUR_VIEWING_REGION))
			{
				SilkUnlock.SetActive(true);
				SilkUnlockFlag.spriteName = TTCountry.GetSpriteNameFromCountry(TTCountry.GetCountryFromRegion(RegionDataManager.Instance.CUR_VIEWING_REGION));
			}
		}
		HideRequirementsPopup();
		EventInfoPane.SetActive(false);
		EventIcon.gameObject.SetActive(true);
		EventPanelFlag.gameObject.SetActive(false);
		if (UserDataManager.Instance._activeMission != null)
		{
			MapHeader.SetImage(UserDataManager.Instance._activeMission.type);
			// A locked region shows the lock icon and LOCKED text and skips the type icon and
			// weather, so the weather sprite keeps its previous value.
			if (isRegionLocked)
			{
				EventIcon.spriteName = "lockSmall";
				EventDescriptionLabel.text = iLoc.T(LocalizationKey.LOCKED);
			}
			else
			{
				switch (UserDataManager.Instance._activeMission.type)
				{
				case "Exhibition Race":
					EventIcon.spriteName = "runningHorse";
					EventDescriptionLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress("Exhibition Race", RegionDataManager.Instance.CUR_VIEWING_REGION);
					break;
				case "Major Event":
					EventIcon.spriteName = "crown";
					EventDescriptionLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress("Major Event", RegionDataManager.Instance.CUR_VIEWING_REGION);
					break;
				case "Championship":
					// A locked championship shows the lock icon and the lock panel. An unlocked
					// one replaces the icon with the region's country flag.
					if (!RegionDataManager.Instance.IsChampionshipUnlockedInRegion(-1))
					{
						EventIcon.spriteName = "lockSmall";
						EventLockPanel.SetActive(true);
					}
					else
					{
						EventIcon.gameObject.SetActive(false);
						EventPanelFlag.gameObject.SetActive(true);
						EventPanelFlag.spriteName = TTCountry.GetSpriteNameFromCountry(TTCountry.GetCountryFromRegion(RegionDataManager.Instance.CUR_VIEWING_REGION));
					}
					EventDescriptionLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress("Championship", RegionDataManager.Instance.CUR_VIEWING_REGION);
					break;
				case "Warmup Race":
					EventIcon.spriteName = "stopWatch";
					EventDescriptionLabel.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress("Warmup Race", RegionDataManager.Instance.CUR_VIEWING_REGION);
					break;
				default:
					EventIcon.spriteName = "runningHorse";
					break;
				}
				// The sunny sprite is the default, so any weather other than SUNSET or RAINY shows
				// it.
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
			EventIcon.MakePixelPerfect();
			// Major events append a localized name whose key joins region and mission index;
			// region 2, index 3 gives t2major3_name. The name is upper-cased and placed after a
			// dash.
			if (UserDataManager.Instance._activeMission.type == "Major Event")
			{
				string key = "t" + RegionDataManager.Instance.CUR_VIEWING_REGION + "major" + UserDataManager.Instance._activeMission.idx + "_name";
				EventDescriptionLabel.text = EventDescriptionLabel.text + " - " + iLoc.T(key).ToUpper();
			}
			EventHeaderLabel.text = UserDataManager.Instance._activeMission.FriendlyTypeName().ToUpper();
			if (isRegionLocked)
			{
				EventRewardAmountLabel.text = UserDataManager.Instance._activeMission.reward.ToString("???");
			}
			else
			{
				// The format #,### groups thousands; for example, 12500 becomes 12,500.
				EventRewardAmountLabel.text = UserDataManager.Instance._activeMission.reward.ToString("#,###");
				if (UserDataManager.Instance._activeMission.type == "Championship" && !RegionDataManager.Instance.IsChampionshipUnlockedInRegion(-1))
				{
					EventRewardAmountLabel.text = UserDataManager.Instance._activeMission.reward.ToString("???");
				}
			}
			UpdateReqIcons();
			// While the pane slides in, it is detached from its top anchor. The completion
			// callback restores that anchor, offers the requirements popup in unlocked regions and
			// reopens input. Before the first level-container slide-in, LevelContainer is also
			// un-anchored.
			if (animateIn)
			{
				if (!_hasLevelContainerAnimatedOnce)
				{
					LevelContainer.GetComponent<UIWidget>().SetAnchor((Transform)null);
				}
				UIWidget eventInfoWidget = EventInfoPane.GetComponent<UIWidget>();
				Transform origAnchorTarget = eventInfoWidget.topAnchor.target;
				System.Action onTransitionComplete = delegate
				{
					if (!isRegionLocked)
					{
						CheckForRequirementsPopup();
					}
					_allowInput = true;
					if (origAnchorTarget != null)
					{
						eventInfoWidget.SetAnchor(origAnchorTarget);
					}
				};
				if (origAnchorTarget != null)
				{
					eventInfoWidget.SetAnchor((Transform)null);
				}
				StartCoroutine(ScreenManager.Instance.CustomTransitionLeftFromRight(EventInfoPane, 0f, onTransitionComplete));
			}
			else
			{
				// Without animation the pane appears at once, and the requirement icons are
				// refreshed again 0.1s later.
				EventInfoPane.SetActive(true);
				StartCoroutine(DelayedIconUpdate());
				_allowInput = true;
			}
		}
		else
		{
			_allowInput = true;
		}
	}

	/// <summary>
	/// The second refresh is skipped if the screen was destroyed or deactivated during the 0.1s
	/// wait.
	/// </summary>
	private IEnumerator DelayedIconUpdate()
	{
		yield return new WaitForSeconds(0.1f);
		if (base.gameObject != null && this != null && base.gameObject.activeSelf)
		{
			UpdateReqIcons();
		}
	}

	/// <summary>
	/// Fills the four requirement icons and the horse name area for the viewed region. If the tier
	/// returns a tier-1 horse with attr1 exactly 100 while the region is above 1, it searches down
	/// from MAX_REGIONS for the first tier whose horse reports that same tier, and shows that
	/// horse. The icons show ??? in the required style for a locked region, a non-adult horse or a
	/// locked championship; otherwise each compares the horse's stat with the requirement.
	/// </summary>
	private void UpdateReqIcons()
	{
		int region = RegionDataManager.Instance.CUR_VIEWING_REGION;
		Horse horseByTier = UserHorseManager.GetHorseByTier(region);
		Mission activeMission = UserDataManager.Instance._activeMission;
		if (horseByTier.tier == 1 && horseByTier.attr1 == 100f && region > 1)
		{
			for (int num = RegionDataManager.Instance.MAX_REGIONS; num > 1; num--)
			{
				Horse horseByTier2 = UserHorseManager.GetHorseByTier(num);
				if (horseByTier2.tier == num)
				{
					horseByTier = horseByTier2;
					break;
				}
			}
		}
		if (RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION) || horseByTier.lifeStage != Horse.LifeStage.ADULT)
		{
			SetReqIconLocked(ReqIcon01);
			SetReqIconLocked(ReqIcon02);
			SetReqIconLocked(ReqIcon03);
			SetReqIconLocked(ReqIcon04);
		}
		else if (UserDataManager.Instance._activeMission.type == "Championship" && !RegionDataManager.Instance.IsChampionshipUnlockedInRegion(-1))
		{
			SetReqIconLocked(ReqIcon01);
			SetReqIconLocked(ReqIcon02);
			SetReqIconLocked(ReqIcon03);
			SetReqIconLocked(ReqIcon04);
		}
		else
		{
			SetIconStatus(ReqIcon01, horseByTier.attr1, activeMission.req_attr1);
			SetIconStatus(ReqIcon02, horseByTier.attr2, activeMission.req_attr2);
			SetIconStatus(ReqIcon03, horseByTier.attr3, activeMission.req_attr3);
			SetIconStatus(ReqIcon04, horseByTier.attr4, activeMission.req_attr4);
		}
		if (RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION))
		{
			HorseNameLabel.text = iLoc.T("TIERLOCKED");
			TierHorseDescriptor.text = string.Empty;
			HorseIcon.SetLockedHorse();
		}
		else if (horseByTier.lifeStage != Horse.LifeStage.ADULT)
		{
			HorseNameLabel.text = "???";
			TierHorseDescriptor.text = string.Empty;
			HorseIcon.SetLockedHorse();
		}
		else
		{
			HorseNameLabel.text = horseByTier.name.ToUpper();
			TierHorseDescriptor.text = "TIER " + horseByTier.tier + " " + horseByTier.breed.ToUpper();
			HorseIcon.SetHorseIcon(horseByTier);
			// A horse from a lower tier than the region gets its tier added to the name, such as "
			// ** TIER 2 **", and the breed line is cleared.
			if (horseByTier.tier < region)
			{
				HorseNameLabel.text = HorseNameLabel.text + " ** TIER " + horseByTier.tier + " **";
				TierHorseDescriptor.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Shows the popup for one unmet requirement, checking finish, stamina, acceleration and speed
	/// in that order, so finish has the highest priority. A requirement of zero is never flagged,
	/// and the comparison uses the active horse. It also stores an upgrade deep link: the best
	/// affordable upgrade for that stat, or else any available one. A locked championship returns
	/// before any of this.
	/// </summary>
	private void CheckForRequirementsPopup()
	{
		HideRequirementsPopup();
		GameObject parentButton = null;
		Mission activeMission = UserDataManager.Instance._activeMission;
		Horse activeHorse = UserHorseManager.GetActiveHorse();
		Upgrade affordableUpgrade = null;
		Upgrade availableUpgrade = null;
		if (activeMission != null && activeHorse != null)
		{
			if (activeMission.type == "Championship" && !RegionDataManager.Instance.IsChampionshipUnlockedInRegion(-1))
			{
				return;
			}
			if (activeMission.req_attr4 > 0f && activeMission.req_attr4 > activeHorse.attr4)
			{
				parentButton = ReqIcon04;
				affordableUpgrade = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Finish");
				availableUpgrade = UpgradeManager.Instance.GetAnyAvailableUpgradeForAttribute("Finish");
			}
			else if (activeMission.req_attr3 > 0f && activeMission.req_attr3 > activeHorse.attr3)
			{
				parentButton = ReqIcon03;
				affordableUpgrade = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Stamina");
				availableUpgrade = UpgradeManager.Instance.GetAnyAvailableUpgradeForAttribute("Stamina");
			}
			else if (activeMission.req_attr2 > 0f && activeMission.req_attr2 > activeHorse.attr2)
			{
				parentButton = ReqIcon02;
				affordableUpgrade = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Acceleration");
				availableUpgrade = UpgradeManager.Instance.GetAnyAvailableUpgradeForAttribute("Acceleration");
			}
			else if (activeMission.req_attr1 > 0f && activeMission.req_attr1 > activeHorse.attr1)
			{
				parentButton = ReqIcon01;
				affordableUpgrade = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Speed");
				availableUpgrade = UpgradeManager.Instance.GetAnyAvailableUpgradeForAttribute("Speed");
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
	/// The icon is identified by its GameObject name. The Body text and comparison boxes are set
	/// before the popup scales from zero to one over 0.25s with OutBack easing.
	/// </summary>
	private void ShowRequirementsPopup(GameObject parentButton)
	{
		AudioManager.instance.PlayPopupOpen();
		RequirementsPopup.SetActive(true);
		RequirementsPopup.transform.localScale = Vector3.zero;
		UILabel bodyLabel = RequirementsPopup.transform.FindChild("Body").GetComponent<UILabel>();
		bodyLabel.text = GetRequirementText(parentButton);
		SetUpBoxes(parentButton);
		RequirementsPopup.transform.DOScale(1f, 0.25f).OnComplete(AfterReqPopShow).SetEase(Ease.OutBack);
	}

	/// <summary>
	/// The stat is picked by the icon's object name: 1_Speed, 2_Acceleration, 3_Stamina or
	/// 4_Finish. Any other name leaves both values at zero, and 0 &gt;= 0 shows the check. The
	/// requirement box compares the requirement with itself, so it takes the normal style. The
	/// horse shown is the one for CUR_REGION.
	/// </summary>
	private void SetUpBoxes(GameObject btnName)
	{
		Horse horseByTier = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_REGION);
		Mission activeMission = UserDataManager.Instance._activeMission;
		Check.gameObject.SetActive(false);
		float horseStat = 0f;
		float missionStat = 0f;
		switch (btnName.name)
		{
		case "1_Speed":
			SetIconStatus(MyHorseReqIcon, horseByTier.attr1, activeMission.req_attr1, iLoc.T("SPEED"));
			SetIconStatus(RequirementReqIcon, activeMission.req_attr1, activeMission.req_attr1, iLoc.T("SPEED"));
			horseStat = horseByTier.attr1;
			missionStat = activeMission.req_attr1;
			break;
		case "2_Acceleration":
			SetIconStatus(MyHorseReqIcon, horseByTier.attr2, activeMission.req_attr2, iLoc.T("ACCEL"));
			SetIconStatus(RequirementReqIcon, activeMission.req_attr2, activeMission.req_attr2, iLoc.T("ACCEL"));
			horseStat = horseByTier.attr2;
			missionStat = activeMission.req_attr2;
			break;
		case "3_Stamina":
			SetIconStatus(MyHorseReqIcon, horseByTier.attr3, activeMission.req_attr3, iLoc.T("STAMINA"));
			SetIconStatus(RequirementReqIcon, activeMission.req_attr3, activeMission.req_attr3, iLoc.T("STAMINA"));
			horseStat = horseByTier.attr3;
			missionStat = activeMission.req_attr3;
			break;
		case "4_Finish":
			SetIconStatus(MyHorseReqIcon, horseByTier.attr4, activeMission.req_attr4, iLoc.T("FINISH"));
			SetIconStatus(RequirementReqIcon, activeMission.req_attr4, activeMission.req_attr4, iLoc.T("FINISH"));
			horseStat = horseByTier.attr4;
			missionStat = activeMission.req_attr4;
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
	/// The guards let this run during teardown. The whoosh sound plays on each call that passes
	/// them, even if the popup was already hidden.
	/// </summary>
	private void HideRequirementsPopup()
	{
		if (this != null && base.gameObject != null && base.gameObject.activeSelf && RequirementsPopup != null)
		{
			RequirementsPopup.SetActive(false);
			AudioManager.instance.PlayWhooshSound();
		}
	}

	/// <summary>
	/// Joins the localized prompt for the stat, the required value, and a localized "is
	/// recommended." or, for lockedreqs missions, "is required.". A speed requirement of 50 gives
	/// T(promptSpeed) + " 50 " + T("is recommended."). An unknown name returns an empty string.
	/// </summary>
	private string GetRequirementText(GameObject btnName)
	{
		string result = string.Empty;
		string text = "recommended.";
		if (UserDataManager.Instance._activeMission.lockedreqs)
		{
			text = "required.";
		}
		string name;
		if ((name = btnName.name) != null)
		{
			if (!(name == "1_Speed"))
			{
				if (!(name == "2_Acceleration"))
				{
					if (!(name == "3_Stamina"))
					{
						if (name == "4_Finish")
						{
							result = iLoc.T("promptFinish") + " " + UserDataManager.Instance._activeMission.req_attr4 + " " + iLoc.T("is " + text);
						}
					}
					else
					{
						result = iLoc.T("promptStamina") + " " + UserDataManager.Instance._activeMission.req_attr3 + " " + iLoc.T("is " + text);
					}
				}
				else
				{
					result = iLoc.T("promptAccel") + " " + UserDataManager.Instance._activeMission.req_attr2 + " " + iLoc.T("is " + text);
				}
			}
			else
			{
				result = iLoc.T("promptSpeed") + " " + UserDataManager.Instance._activeMission.req_attr1 + " " + iLoc.T("is " + text);
			}
		}
		return result;
	}

	/// <summary>
	/// Shows the icon with ??? and empty label fields, in the required style.
	/// </summary>
	private void SetReqIconLocked(GameObject icon)
	{
		ReqIconScript reqIcon = icon.GetComponent<ReqIconScript>();
		icon.SetActive(true);
		if (reqIcon != null)
		{
			reqIcon.SetData("???", string.Empty, string.Empty);
			reqIcon.SetRequired();
		}
	}

	/// <summary>
	/// The user's value is rounded to a whole number with format "#", so 42.6 shows 43; zero or
	/// below shows "0". Below the requirement the icon takes the required style for lockedreqs
	/// missions and the recommended style otherwise; at or above it, the normal style. Icons
	/// without a ReqIconScript are only activated.
	/// </summary>
	private void SetIconStatus(GameObject icon, float userAttr, float reqAttr, string attrName = "")
	{
		string valueText = "0";
		if (userAttr > 0f)
		{
			valueText = userAttr.ToString("#");
		}
		ReqIconScript reqIcon = icon.GetComponent<ReqIconScript>();
		icon.SetActive(true);
		if (reqIcon != null)
		{
			reqIcon.SetData(valueText, attrName, string.Empty);
			if (userAttr < reqAttr)
			{
				if (UserDataManager.Instance._activeMission.lockedreqs)
				{
					reqIcon.SetRequired();
				}
				else
				{
					reqIcon.SetRecommended();
				}
			}
			else
			{
				reqIcon.SetNormal();
			}
		}
	}

	private void OnBreedingAvailable()
	{
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEBREEDING, ScreenTweens.TWEEN_LEFT);
	}

	/// <summary>
	/// Uses the viewed region's current exhibition mission and the first short stat in speed,
	/// acceleration, stamina, finish order. For that stat it looks up the best affordable upgrade.
	/// Nothing is offered while a timed upgrade is in progress, when ALLOW_UPGRADE_PROMPTS is off,
	/// or when the tier's horse is not adult. The flag is cleared before prompting, so the prompt
	/// shows once until something sets the flag again.
	/// </summary>
	private void CheckForAvailableUpgrades()
	{
		Upgrade upgrade = null;
		UserDataManager userDataManager = UserDataManager.Instance;
		UpgradeManager upgradeManager = UpgradeManager.Instance;
		Horse activeHorse = UserHorseManager.GetActiveHorse();
		if (userDataManager != null && upgradeManager != null && base.gameObject != null && this != null)
		{
			Mission curAmateurMission = RegionDataManager.Instance.GetCurAmateurMission(RegionDataManager.Instance.CUR_VIEWING_REGION);
			if (curAmateurMission != null && !TimedUpgradeManager.Instance.AreAnyUpgradesInProgress())
			{
				Upgrade upgrade2 = null;
				if (curAmateurMission.req_attr1 > activeHorse.attr1)
				{
					upgrade2 = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Speed");
				}
				else if (curAmateurMission.req_attr2 > activeHorse.attr2)
				{
					upgrade2 = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Acceleration");
				}
				else if (curAmateurMission.req_attr3 > activeHorse.attr3)
				{
					upgrade2 = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Stamina");
				}
				else if (curAmateurMission.req_attr4 > activeHorse.attr4)
				{
					upgrade2 = UpgradeManager.Instance.GetBestAffordableUpgradeForAttribute("Finish");
				}
				if (upgrade2 != null)
				{
					upgrade = upgrade2;
				}
			}
			Horse horseByTier = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION);
			if (upgrade != null && Helpers.instance.ALLOW_UPGRADE_PROMPTS && horseByTier.lifeStage == Horse.LifeStage.ADULT)
			{
				Helpers.instance.ALLOW_UPGRADE_PROMPTS = false;
				PromptToBuyUpgrade(upgrade);
			}
		}
	}

	/// <summary>
	/// Stores the upgrade name as the upgrades deep link and shows a popup naming it. An upgrade
	/// named whip, in any letter case, is shown as crop.
	/// </summary>
	private void PromptToBuyUpgrade(Upgrade upgrade)
	{
		if (base.gameObject != null && this != null && upgrade != null && upgrade.name != string.Empty && Helpers.instance != null)
		{
			Helpers.instance._upgradeDeepLink = upgrade.name;
			PopupButton okBtn = new PopupButton("GO NOW", base.gameObject, "OnGoToUpgrade");
			if (ScreenManager.Instance != null)
			{
				string text = upgrade.name;
				if (text.ToLower() == "whip")
				{
					text = "crop";
				}
				LocalizedString lblBody = iLoc.T("upgradeAvailable_part1") + " " + text + iLoc.T("upgradeAvailable_part2");
				ScreenManager.Instance.CreateFTUEPopup("UPGRADE NOW", lblBody, okBtn, true, false);
			}
		}
	}

	private void OnGoToUpgrade()
	{
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_UPGRADES, ScreenTweens.TWEEN_UP);
	}

	/// <summary>
	/// Shows at most one popup once the map is set up. First priority is the region defeated popup,
	/// shown once per region, with different text for the last region. Next, when
	/// CheckToShowBreeding is false and the FTUE is done, an unlocked region gets one of: foal
	/// training, breeding for a fetus, or for an adult the new-tier notice, championship notice,
	/// zero-energy offers, queued invite or rating popups, and finally the upgrade prompt.
	/// </summary>
	private void DoPopupChecks(bool isDebug = false)
	{
		Horse horseByTier = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_VIEWING_REGION);
		if (RegionDataManager.Instance.IsRegionDefeated(RegionDataManager.Instance.CUR_VIEWING_REGION) && !RegionDataManager.Instance.HasSeenRegionDefeatedPopup(RegionDataManager.Instance.CUR_VIEWING_REGION))
		{
			if (RegionDataManager.Instance.CUR_VIEWING_REGION != RegionDataManager.Instance.MAX_REGIONS)
			{
				PopupButton okBtn = new PopupButton("LET'S GO!", base.gameObject, "OnNewRegionUnlocked");
				LocalizedString lblTitle = iLoc.T("tutRegionDefeatedTitle");
				LocalizedString lblBody = iLoc.T("tutRegionDefeatedBody");
				ScreenManager.Instance.CreateFTUEPopup(lblTitle, lblBody, okBtn, false, false);
			}
			else
			{
				PopupButton okBtn2 = new PopupButton("OKAY!", base.gameObject);
				LocalizedString lblTitle2 = iLoc.T("tutGameDefeatedTitle");
				LocalizedString lblBody2 = iLoc.T("tutGameDefeatedBody");
				ScreenManager.Instance.CreateFTUEPopup(lblTitle2, lblBody2, okBtn2, false, false);
			}
			RegionDataManager.Instance.SetHasSeenRegionDefeatedPopup(RegionDataManager.Instance.CUR_VIEWING_REGION);
		}
		else if (!FTUEManager.Instance.CheckToShowBreeding() && FTUEManager.Instance.IsFtueDone())
		{
			if (!RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION))
			{
				if (horseByTier.lifeStage == Horse.LifeStage.FOAL)
				{
					LocalizedString lblTitle3 = iLoc.T("lblFoalNotReady");
					LocalizedString lblBody3 = iLoc.T("lblFoalNotReadyYet");
					PopupButton okBtn3 = new PopupButton("OKAY!", base.gameObject, "OnGoToFoalTraining");
					ScreenManager.Instance.CreateFTUEPopup(lblTitle3, lblBody3, okBtn3, true, false);
				}
				else if (horseByTier.lifeStage == Horse.LifeStage.FETUS)
				{
					LocalizedString lblTitle4 = iLoc.T("lblFoalNewHorseNeeded");
					LocalizedString lblBody2 = iLoc.T("lblNoHorseInTier", new iLocHash(new string[2]
					{
						"tier",
						RegionDataManager.Instance.CUR_VIEWING_REGION.ToString()
					}));
					PopupButton okBtn2 = new PopupButton("OKAY!", base.gameObject, "OnBreedPreviousTierClicked");
					ScreenManager.Instance.CreateFTUEPopup(lblTitle4, lblBody2, okBtn2, true, false);
				}
				else if (horseByTier.lifeStage == Horse.LifeStage.ADULT)
				{
					if (RegionDataManager.Instance.CUR_VIEWING_REGION > 1 && !RegionDataManager.Instance.HasSeenBreedingPopupInRegion(RegionDataManager.Instance.CUR_VIEWING_REGION))
					{
						LocalizedString lblTitle5 = iLoc.T("lblFoalNewTier");
						LocalizedString lblBody = iLoc.T("lblHorseReadyNewTier", new iLocHash(new string[2]
						{
							"horse",
							horseByTier.name
						}));
						PopupButton okBtn = new PopupButton("OKAY!", base.gameObject);
						ScreenManager.Instance.CreateFTUEPopup(lblTitle5, lblBody, okBtn, true, false);
						RegionDataManager.Instance.SetHasSeenRegionBreedingPopup(RegionDataManager.Instance.CUR_VIEWING_REGION);
					}
					else if (RegionDataManager.Instance.IsChampionshipUnlockedInRegion(RegionDataManager.Instance.CUR_VIEWING_REGION) && !RegionDataManager.Instance.HasSeenChampionshipUnlockedPopup(RegionDataManager.Instance.CUR_VIEWING_REGION))
					{
						LocalizedString lblTitle6 = iLoc.T("CHAMPIONSHIP SERIES");
						LocalizedString lblBody = iLoc.T("championshipUnlocked");
						PopupButton okBtn = new PopupButton("OKAY!", base.gameObject);
						ScreenManager.Instance.CreateFTUEPopup(lblTitle6, lblBody, okBtn, true, false);
						RegionDataManager.Instance.SetHasSeenChampionshipUnlockedPopup(RegionDataManager.Instance.CUR_VIEWING_REGION);
					}
					else if (UserDataManager.Instance != null && UserDataManager.Instance.userData.energy == 0)
					{
						// At zero energy: the first-time refill comes first, then the targeted
						// bundle offer while it is available, and otherwise the energy pop-up.
						if (!UserDataManager.Instance.userData.firstTimeEnergyGrant)
						{
							HUDScript.Instance.ShowFirstTimeEnergyRefill();
						}
						else if (UserDataManager.Instance.userData.isFirstTimeEnergyBundleAvailable)
						{
							ScreenManager.Instance.ShowTargetedEnergyOfferScreen();
						}
						else
						{
							HUDScript.Instance.ShowEnergyPoppit();
						}
					}
					else if (Helpers.instance.QUEUE_INVITE_FRIENDS && FacebookManager.Instance.IsLoggedIn())
					{
						// The invite and rate flags are cleared as they are consumed, so each
						// queued popup shows once.
						Helpers.instance.QUEUE_INVITE_FRIENDS = false;
						FTUEManager.Instance.ShowInviteFriendsPopup();
					}
					else if (Helpers.instance.QUEUE_RATE_POPUP)
					{
						Helpers.instance.QUEUE_RATE_POPUP = false;
						FTUEManager.Instance.ShowRateUsPopup();
					}
					else
					{
						CheckForAvailableUpgrades();
					}
				}
			}
		}
		else if (!RegionDataManager.Instance.GetIsRegionLocked(RegionDataManager.Instance.CUR_VIEWING_REGION) && !FTUEManager.Instance.CheckToShowBreeding())
		{
			// Before the FTUE is done, an unlocked region only gets the upgrade check.
			CheckForAvailableUpgrades();
		}
	}

	/// <summary>
	/// Callback for the region defeated popup. It runs the region unlock check, and if the viewed
	/// region is defeated, advances the current region and views it. It then rebuilds the screen
	/// and refreshes the page lock icons.
	/// </summary>
	private void OnNewRegionUnlocked()
	{
		Helpers.CheckForRegionUnlock();
		if (RegionDataManager.Instance.IsRegionDefeated(RegionDataManager.Instance.CUR_VIEWING_REGION))
		{
			RegionDataManager.Instance.NextRegion();
			RegionDataManager.Instance.ChangeCurViewingRegion(RegionDataManager.Instance.CUR_REGION);
		}
		ScreenInit();
		PageChanger.UpdateLockIcons();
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
	/// Without this, the static page-change event would keep calling this destroyed screen.
	/// </summary>
	private void OnDestroy()
	{
		PageDotComponent.OnPageChanged -= HandleOnPageChanged;
	}

	/// <summary>
	/// Detaches the sliding container from its anchor so Update can move it. The press position is
	/// recorded unless a drag is already under way.
	/// </summary>
	public void OnPress()
	{
		SlidingContainer.SetAnchor((Transform)null);
		if (!_isDragging)
		{
			_origTouchPos = Input.mousePosition;
		}
	}

	/// <summary>
	/// A drag starts only while input is allowed.
	/// </summary>
	public void OnDrag()
	{
		if (_allowInput)
		{
			_isDragging = true;
		}
	}

	/// <summary>
	/// A drag released before crossing the page threshold tweens the container back to x 0 over
	/// 0.1s.
	/// </summary>
	public void OnRelease()
	{
		if (_isDragging)
		{
			SlidingContainer.transform.DOLocalMoveX(0f, 0.1f);
		}
		_isDragging = false;
	}

	/// <summary>
	/// While dragging, the container follows the horizontal mouse offset from the press point. Past
	/// 280 in either direction a page turns: a positive (rightward) offset goes to the previous
	/// region, a negative one to the next. For example, a press at x 500 moved to 800 gives +300,
	/// so DecrementPage runs, dragging stops, and input stays locked until the page change rebuilds
	/// the screen.
	/// </summary>
	public void Update()
	{
		if (_isDragging)
		{
			float offsetX = Input.mousePosition.x - _origTouchPos.x;
			SlidingContainer.transform.localPosition = new Vector3(offsetX, 0f, 0f);
			if (offsetX > 280f)
			{
				PageChanger.DecrementPage();
				_isDragging = false;
				_allowInput = false;
			}
			else if (offsetX < -280f)
			{
				PageChanger.IncrementPage();
				_isDragging = false;
				_allowInput = false;
			}
		}
	}
}
