/*
 * Runs the game's full-screen UI flow: one screen at a time is loaded from a Resources prefab
 * under a tagged parent, slid in with DOTween, and slid out and destroyed when the next one is
 * requested. Awake builds the render texture for the game view and starts InitUI, which waits for
 * the tagged parents, clears them, adds the HUD and picks the first screen from user state.
 * InitializeNewScreen runs UnloadThenLoad, which empties _curScreen and tweens the old screen
 * away, after which LoadScreen instantiates the new one. _isTransitionActive stays set until
 * OnScreenLoadComplete fires after TRANSITION_IN_TIME. Popups and overlay screens are built
 * separately under ScreenParentPopup and ScreenParentImmediate, and static events tell listeners
 * about transitions and resolution changes.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using TTLocalization;

//NOTES: ALL SCREENS WILL BE WITHIN THIS HIERARCHY ANY OFFSHOOTS(POPUPS, ETC)
//WILL BE DESCENDANTS OF THE SCREEN THAT NEEDS THEM. THIS WILL CENTER THE RECTTRANS FOR THE GUI.

/* Purpose: ScreenMananger holds/controls in-game screens */ 
public class ScreenManager : MonoBehaviour{

	/// <summary>
	/// Set to the first ScreenManager to wake; later instances leave it unchanged.
	/// </summary>
	public static ScreenManager Instance;
	public GameObject BACKGROUND;
	/// <summary>
	/// NGUI texture widget that displays _engineRenderTexture; CreateEngineRenderTexture assigns
	/// it, and Hide/ShowEngineTexture toggle its object.
	/// </summary>
	public UITexture GameRenderTexture;

	public delegate void ScreenTransitionInHandler(string screenName);
	/// <summary>
	/// Raised with the screen name once a new screen has finished sliding in, from
	/// OnScreenLoadComplete.
	/// </summary>
	public static event ScreenTransitionInHandler OnScreenTransitionIn;
	
	public delegate void ScreenTransitionOutHandler(string screenName);
	/// <summary>
	/// Raised with the outgoing screen's name at the start of UnloadCurrentScreen, before its tween
	/// begins.
	/// </summary>
	public static event ScreenTransitionOutHandler OnScreenTransitionOut;

	public delegate void ScreenResolutionHandler(RenderTexture rt);
	/// <summary>
	/// Raised only when CreateEngineRenderTexture runs with isDebug set, and carries the new
	/// texture.
	/// </summary>
	public static event ScreenResolutionHandler OnScreenResChanged;

	public delegate void ScreenChangeHandler();
	/// <summary>
	/// Raised after the HUD is added, after InitUI picks a start screen, when a screen is
	/// instantiated and when it finishes its transition in.
	/// </summary>
	public static event ScreenChangeHandler OnScreensChanged;
	
	private RenderTexture _engineRenderTexture;
	
	/// <summary>
	/// Name of the screen shown now, which is also its GameObject name, so GameObject.Find can
	/// locate it. It is empty while a screen is being swapped out.
	/// </summary>
	private string _curScreen = string.Empty;
	/// <summary>
	/// Target of GoBack; it is set from _curScreen on each unload, or overridden by
	/// ResetLastScreen.
	/// </summary>
	private string _lastScreen = string.Empty;

	/// <summary>
	/// When true and no forced screen is pending, InitUI opens the main menu directly instead of
	/// routing by user state.
	/// </summary>
	public bool MAINMENU_AUTOLOAD = true;
	/// <summary>
	/// Seconds for a screen's slide in; LoadScreen also waits this long before clearing
	/// _isTransitionActive.
	/// </summary>
	public float TRANSITION_IN_TIME = 0.75f;
	public float TRANSITION_OUT_TIME = 0.5f;

	/// <summary>
	/// Used by the IAP and targeted offer overlays and by the CustomTransition methods, which move
	/// faster than full screens.
	/// </summary>
	public float FAST_TRANSITION_IN_TIME = 0.45f;
	public float FAST_TRANSITION_OUT_TIME = 0.25f;

	/// <summary>
	/// These three parents come from tagged objects found by InitUI; methods that parent to them
	/// need InitUI to have found them.
	/// </summary>
	private Transform ScreenParent;
	private Transform ScreenParentImmediate;
	public Transform ScreenParentPopup;
	private bool _isRatingContainerShown = false;
	/// <summary>
	/// True from the start of UnloadThenLoad until OnScreenLoadComplete; GoBack and
	/// InitializeNewScreen read it to refuse overlapping swaps.
	/// </summary>
	private bool _isTransitionActive;

	/// <summary>
	/// Each Raise method checks for null because invoking an event with no subscribers would throw
	/// a NullReferenceException.
	/// </summary>
	public static void RaiseScreenTransitionIn(string screenName)
	{
		if (OnScreenTransitionIn != null)
		{
			OnScreenTransitionIn(screenName);
		}
	}
	
	public static void RaiseScreenTransitionOut(string screenName)
	{
		if (OnScreenTransitionOut != null)
		{
			OnScreenTransitionOut(screenName);
		}
	}
	
	public static void RaiseScreenResolutionChanged(RenderTexture rt)
	{
		if (OnScreenResChanged != null)
		{
			OnScreenResChanged(rt);
		}
	}

	public static void RaiseScreenChange()
	{
		if (OnScreensChanged != null)
		{
			OnScreensChanged();
		}
	}

	public bool IsPopupActive { get; set; }
	
	void Awake(){
		if(Instance!=null){
			Logger.Debug("Can't have two screen managers brochacho");
		}else{
			Instance = this;
		}

		// OnDestroy removes this handler so the static event does not keep calling a destroyed
		// manager.
		LoadingScreenScript.OnLoadComplete += HandleOnLoadComplete;

		CreateEngineRenderTexture();
		StartCoroutine(InitUI());
	}

	void Start()
	{

	}

	/// <summary>
	/// Builds the render texture at 75% of the NGUI screen size, or at debugMod times that size
	/// when debugMod is positive. Example: an NGUI size of 1024x768 gives a 768x576 texture with a
	/// 24-bit depth buffer.
	/// </summary>
	public void CreateEngineRenderTexture(float debugMod = -1f, bool isDebug = false)
	{
		_engineRenderTexture = null;

		float w = GetNGUIScreenSize().x;
		float h = GetNGUIScreenSize().y;
		
		float mod = 1f;
		
		mod = 0.75f;
		
		if(debugMod > 0){
			mod = debugMod;
		}
		
		w *= mod;
		h *= mod;
		
		// Flooring keeps the texture no larger than the scaled size: 1024 * 0.75 is exactly 768,
		// while a fractional result such as 767.5 becomes 767.
		int width = Mathf.FloorToInt(w);
		int height = Mathf.FloorToInt(h);
		
		_engineRenderTexture = new RenderTexture(width, height, 24);

		GameRenderTexture.mainTexture = _engineRenderTexture;

		// Listeners are told about the texture only on debug rebuilds; the first build in Awake
		// raises no event.
		if (isDebug) 
		{
			RaiseScreenResolutionChanged(_engineRenderTexture);
		}
	}

	public RenderTexture GetEngineTexture()
	{
		return _engineRenderTexture;
	}

	public void HideEngineTexture()
	{
		GameRenderTexture.gameObject.SetActive(false);
	}

	public void ShowEngineTexture()
	{
		GameRenderTexture.gameObject.SetActive(true);
	}

	public void SetBackgroundVisibility(bool visible = true)
	{
		BACKGROUND.SetActive(visible);
	}

	/// <summary>
	/// With no argument or an empty name, the current screen becomes the GoBack target; otherwise
	/// the given name does.
	/// </summary>
	public void ResetLastScreen(string screenName = "")
	{
		if (screenName != string.Empty) {
			_lastScreen = screenName;
		}
		else{
			_lastScreen = _curScreen;
		}
	}

	public string GetLastScreenName()
	{
		return _lastScreen;
	}

	void OnDestroy()
	{
		LoadingScreenScript.OnLoadComplete -= HandleOnLoadComplete;
	}

	/// <summary>
	/// Runs when LoadingScreenScript reports that its load has finished, and hands the forced
	/// screen load to DelayedUnload.
	/// </summary>
	private void HandleOnLoadComplete()
	{
		StartCoroutine(DelayedUnload());
	}

	/// <summary>
	/// Waits 0.5 seconds, polls once per frame until environment effects finish loading, then waits
	/// 0.1 seconds more. Only then does it open any screen queued in FORCE_SCREEN_LOAD, clearing
	/// the field so that screen opens once.
	/// </summary>
	private IEnumerator DelayedUnload()
	{
		yield return new WaitForSeconds(0.5f);

		//need to initialize environments first
		//This is the last thing which is initialized
		if(EnvironmentEffectsManager.Instance != null)
		{
			while(!EnvironmentEffectsManager.Instance.IsLoadingComplete)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		
		yield return new WaitForSeconds(0.1f);
		
		if(Helpers.instance.FORCE_SCREEN_LOAD != string.Empty){
			InitializeNewScreen(Helpers.instance.FORCE_SCREEN_LOAD, ScreenTweens.NONE);
			Helpers.instance.FORCE_SCREEN_LOAD = string.Empty;
		}
	}

	//This is so we know that the UI isn't initialized for the screens.
	private IEnumerator InitUI()
	{
		bool isReady = false;
		int attempts = 0;
		// Retries up to 25 times at 0.1 second intervals, about 2.5 seconds in all, for the tagged
		// ScreenParent to exist; if it never appears, the loop ends with no screen loaded.
		while(isReady == false && attempts < 25)
		{
			GameObject parent = GameObject.FindGameObjectWithTag("ScreenParent");
			if(parent != null)
			{
				ScreenParent = parent.transform;
				// The immediate and popup parents are looked up only after ScreenParent is found,
				// so all three tagged objects are expected to exist together.
				ScreenParentImmediate = GameObject.FindGameObjectWithTag("ScreenParentImmediate").transform;
				ScreenParentPopup = GameObject.FindGameObjectWithTag("ScreenParentPopup").transform;
				isReady = true;

				// Clears whatever screens the scene already placed under ScreenParent. Destroy
				// takes effect at the end of the frame, so the child count does not shift during
				// the loop, and the HUD is added after the loop.
				for(int i = 0; i < ScreenParent.childCount; i++)
				{
					GameObject toDestroy = ScreenParent.GetChild(i).gameObject;

					Destroy(toDestroy);
				}

				InitializeHUD();


				//Helpers will load screens which need FORCE_SCREEN_LOAD enabled
				if(Helpers.instance != null && Helpers.instance.FORCE_SCREEN_LOAD != string.Empty) {
					// Seeding the GoBack target with the main menu gives a forced screen somewhere
					// to return to.
					ResetLastScreen(Screens.SCREEN_MAINMENU);
					InitializeNewScreen(Helpers.instance.FORCE_SCREEN_LOAD, "TWEEN_NONE");
					Helpers.instance.FORCE_SCREEN_LOAD = string.Empty;
				} else if(MAINMENU_AUTOLOAD) {
					InitializeNewScreen(Screens.SCREEN_MAINMENU, ScreenTweens.NONE);
				} else {
					
					// The branches below are checked in order and the first match wins. A new
					// user, or a Facebook-linked user who is not logged in, goes to the intro.
					// Next, users aged 12 or below go to age select, and a FTUE phase of 0 goes to
					// horse appearance. Everyone else gets the main menu.
					TTSceneManager.instance.LoadMainScene(false);
					User user = UserDataManager.Instance.userData;

					if (user.isNewUser) {
						// Notifications are cancelled only on the new-user path.
						LocalNotifications.CancelAll();
						InitializeNewScreen(Screens.SCREEN_INTRO, ScreenTweens.NONE);
					} else if (!string.IsNullOrEmpty(user.facebookId) && !FacebookManager.Instance.IsLoggedIn()) {
						InitializeNewScreen(Screens.SCREEN_INTRO, ScreenTweens.NONE);
					} else if (user.age <= 12) {
						InitializeNewScreen(Screens.SCREEN_AGESELECT, ScreenTweens.NONE);
					} else if(user.ftuePhaseIndex == 0) {
						InitializeNewScreen(Screens.SCREEN_HORSEAPPEARANCE, ScreenTweens.NONE);
					} else {
						InitializeNewScreen(Screens.SCREEN_MAINMENU, ScreenTweens.NONE);
					}
				}
				RaiseScreenChange();
			}
			else
			{
				attempts++;
				yield return new WaitForSeconds(0.1f);
			}
		}	
	}
	
	///METHODS TO USE------------------------------------------METHODS TO USE
	public void InitializeNewScreen(string screenName, string tweenType = "TWEEN_NONE", bool useDefaultTransitionOut = true){//Clears old screen and then creates screen with given passed TYPE
		//NOTES: WILL TWEEN OUT OLD SCREEN|DESTROY OLD SCREEN|INSTANTIATE NEW SCREEN|TWEEN IN NEW SCREEN
		// while the old screen goes out, another request is dropped: it would load at once and be covered, never destroyed
		if (screenName != _curScreen && !(_isTransitionActive && _curScreen == string.Empty)) {

            // Reaching here means the requested name differs from the current screen; the back
            // button is re-enabled before the swap starts.
            if(HUDScript.Instance != null)
            {
			    HUDScript.Instance.EnableBackButton();
            }

            StartCoroutine(UnloadThenLoad(screenName, tweenType, useDefaultTransitionOut));
		}
	}

	// Use this for go back function
	public void GoBack() {
		// Ignored during a swap. Because each unload stores the screen just left, repeated GoBack
		// calls alternate between two screens: A to B, back to A, then back to B.
		if(!_isTransitionActive)
			InitializeNewScreen(_lastScreen);
	}

	IEnumerator UnloadThenLoad(string screenToLoad, string tweenType = "", bool useDefaultTransitionOut = true) 
	{
		// Set before the unload so the guard in InitializeNewScreen drops new requests while
		// _curScreen is empty.
		_isTransitionActive = true;
		// UnloadCurrentScreen returns after at most 0.1 seconds, so the new screen starts sliding
		// in while the old one is still moving out.
		yield return StartCoroutine(UnloadCurrentScreen(useDefaultTransitionOut));
		LoadScreen(screenToLoad, tweenType);
	}

	/// <summary>
	/// With no current screen this does nothing, which is the case for the first screen after
	/// InitUI.
	/// </summary>
	IEnumerator UnloadCurrentScreen(bool useDefaultTransitionOut = true)
	{
		if(_curScreen != string.Empty)
		{
            if(AudioManager.instance != null)
            {
                AudioManager.instance.PlayWhooshSound();
            }

			_lastScreen = _curScreen;
			RaiseScreenTransitionOut(_lastScreen);		
			// Emptying _curScreen marks the swap as in progress for InitializeNewScreen's guard.
			_curScreen = string.Empty;

			// Found by name, which works because LoadScreen renames each instance to its screen
			// name.
			GameObject oldScreenObj = GameObject.Find(_lastScreen);
			// The screen's UIWidget, if it has one, is switched off before it is moved away.
			DisableAnchorOnGameObject(oldScreenObj);

			//If we should use the default transition out
			if(useDefaultTransitionOut && oldScreenObj != null){
				// Slides the old screen to world x = -5 over TRANSITION_OUT_TIME and destroys it
				// when the tween completes; without the default transition it is destroyed at
				// once.
				oldScreenObj.transform.DOMoveX(-5f, TRANSITION_OUT_TIME).OnComplete(() => { OnUnloadComplete(oldScreenObj); });
				yield return new WaitForSeconds(0.1f);
			}else{
				OnUnloadComplete(oldScreenObj);
			}
		}
	}

    private void OnUnloadComplete(GameObject obj)
    {
        Destroy(obj);
    }

	/// <summary>
	/// FindObjectsOfType skips inactive objects, so only popups on active objects are found; each
	/// one is asked to close itself.
	/// </summary>
	public void CloseAnyPopups() {
        TTPopupBase[] popups = GameObject.FindObjectsOfType<TTPopupBase>();
        if (popups != null && popups.Length > 0) {
            foreach (TTPopupBase popup in popups) {
                popup.ClosePopup();
            }
        }
	}

    private void LoadScreen(string screenToLoad, string tweenType = "")
	{
        Logger.Info("Loading screen: " + screenToLoad, "cyan");
        
        // _curScreen is set before the instantiation so that a later Find by this name matches the
        // new instance.
        if(_curScreen != screenToLoad)
        {
			_curScreen = screenToLoad;

			// The prefab path is "Prefabs/" plus the screen name, so each screen name must match a
			// prefab in a Resources folder.
			GameObject screen = Instantiate(Resources.Load("Prefabs/" + screenToLoad, typeof(GameObject))) as GameObject;

			if(screen != null)
			{
				screen.name = screenToLoad; // Has to clone because instantiate adds "(CLONE)"
				screen.transform.parent = ScreenParent;
				screen.transform.localScale = Vector3.one;

				//each screen will get reset here
				screen.transform.position = Vector3.zero;

				// The tween type picks the start offset, and the screen then moves to the origin.
				// Example: TWEEN_DOWN starts at y = 3 and drops into place, and TWEEN_RIGHT starts
				// at x = -5 and moves right. Any other value leaves it at the origin with nothing
				// to move.
				if(tweenType == ScreenTweens.TWEEN_DOWN){
					screen.transform.position = new Vector3(0f, 3f, 0f);//Screen of HUD down
				}else if(tweenType == ScreenTweens.TWEEN_UP){
					screen.transform.position = new Vector3(0f, -3f, 0f);//Screen of HUD up
				}else if(tweenType == ScreenTweens.TWEEN_RIGHT){
					screen.transform.position = new Vector3(-5f, 0f, 0f);//Screen of HUD to the right
				}else if(tweenType == ScreenTweens.TWEEN_LEFT){
					screen.transform.position = new Vector3(5f, 0f, 0f);//Screen of HUD to the left
				}

                if(AudioManager.instance != null)
                {
					AudioManager.instance.PlayWhooshSound();
                }

			    screen.transform.DOMove(Vector3.zero, TRANSITION_IN_TIME);

				// Invoke finds OnScreenLoadComplete by its name as a string, so that method must
				// keep this name.
				_isTransitionActive = true;

				RaiseScreenChange();
				
				// The timer matches the slide length, so the transition-in event fires when the
				// screen has reached its place.
				Invoke("OnScreenLoadComplete", TRANSITION_IN_TIME);
            }
        }
    }
	
	//only called by initialize it wont be needed to change this
	private void OnScreenLoadComplete()
	{
		_isTransitionActive = false;
		RaiseScreenTransitionIn(_curScreen);
		RaiseScreenChange();
	}
	
	/// <summary>
	/// Creates the HUD under ScreenParent after InitUI has cleared it. The HUD has no tween and is
	/// not tracked in _curScreen, so screen swaps leave it in place.
	/// </summary>
	private void InitializeHUD()
	{
		GameObject screen = Instantiate(Resources.Load("Prefabs/" + Screens.HUD, typeof(GameObject))) as GameObject;
		screen.name = Screens.HUD; // Has to clone because instantiate adds "(CLONE)"
		screen.transform.parent = ScreenParent;
		screen.transform.localScale = Vector3.one;
		
		//each screen will get reset here
		screen.transform.position = Vector3.zero;		
		RaiseScreenChange();
	}
	
	private void DisableAnchorOnGameObject(GameObject go){
		if(go != null){
			UIWidget widget = go.GetComponent<UIWidget>();
			if(widget != null){
				widget.enabled = false;
			}
		}
	}

	/// <summary>
	/// Each popup builder follows the same steps: instantiate a Resources prefab, parent it to
	/// ScreenParentPopup at scale one and the origin, activate it, pass the arguments to its script
	/// and play the popup sound.
	/// </summary>
	public void CreatePopup(LocalizedString title, LocalizedString body, bool allowClose, PopupButton button1, PopupButton button2 = null, System.Action onPopupOpen = null)
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/Popup", typeof(GameObject)));
		popup.transform.parent = ScreenParentPopup;
		popup.transform.localScale = Vector3.one;
		popup.transform.position = Vector3.zero;

		popup.SetActive(true);
		PopupScript popupScript = popup.GetComponent<PopupScript>();
		popupScript.InitializeNewPopup(title, body, allowClose, button1, button2, onPopupOpen);

		AudioManager.instance.PlayPopupOpen();
	}

	/// <summary>
	/// Wraps plain strings in LocalizedString and shows a single-button popup.
	/// </summary>
	public void CreatePopup(string title, string body, bool allowClose, PopupButton button1)
	{
		CreatePopup(new LocalizedString(title), new LocalizedString(body), allowClose, button1);
	}

	public void CreateMiniPopup(LocalizedString body, PopupButton button1)
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/PopupMini", typeof(GameObject)));
		popup.transform.parent = ScreenParentPopup;
		popup.transform.localScale = Vector3.one;
		popup.transform.position = Vector3.zero;
		
		popup.SetActive(true);
		PopupMiniScript popupScript = popup.GetComponent<PopupMiniScript>();
		popupScript.InitializeNewPopup(body, button1);

		AudioManager.instance.PlayPopupOpen();
	}

	public void CreateRewardPopup(int cashAmount, int premiumAmount, LocalizationKey reason, System.Action onCloseCallback = null)
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/RewardPopup", typeof(GameObject)));
		popup.transform.parent = ScreenParentPopup;
		popup.transform.localScale = Vector3.one;
		popup.transform.position = Vector3.zero;
		
		popup.SetActive(true);
		RewardPopupScript popupScript = popup.GetComponent<RewardPopupScript>();
		popupScript.InitializeNewPopup(cashAmount, premiumAmount, reason, onCloseCallback);

		AudioManager.instance.PlayPopupOpen();
	}

	/// <summary>
	/// Reuses the RewardPopup prefab and then fills its LeaderboardResultRows component with the
	/// award list; both components are read from the prefab's root object.
	/// </summary>
	public void CreateLeaderboardResultsRewardPopup(int cashAmount, int premiumAmount, List<LorleZa.Awards.Award> awardList, System.Action onCloseCallback = null){
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/RewardPopup", typeof(GameObject)));
		popup.transform.parent = ScreenParentPopup;
		popup.transform.localScale = Vector3.one;
		popup.transform.position = Vector3.zero;
		
		popup.SetActive(true);
		RewardPopupScript popupScript = popup.GetComponent<RewardPopupScript>();
		popupScript.InitializeNewPopup(cashAmount, premiumAmount, string.Empty, onCloseCallback);

        LeaderboardResultRows resultRows = popup.GetComponent<LeaderboardResultRows>();
        resultRows.SetData(awardList);

		AudioManager.instance.PlayPopupOpen();
	}

	public void CreateUserPopup(LeaderboardRow.UserMetadata userMetaData, bool allowClose, PopupButton button1, System.Action onPopupOpen = null, bool isBlocked = false)
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/UserPopup", typeof(GameObject)));
		popup.transform.parent = ScreenParentPopup;
		popup.transform.localScale = Vector3.one;
		popup.transform.position = Vector3.zero;
		
		popup.SetActive(true);
		UserPopup popupScript = popup.GetComponent<UserPopup>();
		popupScript.InitializeNewPopup(userMetaData, allowClose, button1, onPopupOpen, isBlocked);

		AudioManager.instance.PlayPopupOpen();
	}

	public void CreateMOTDPopup(LocalizationKey title, LocalizationKey body, PopupButton button1)
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/PopupMOTD", typeof(GameObject)));
		popup.transform.parent = ScreenParentPopup;
		popup.transform.localScale = Vector3.one;
		popup.transform.position = Vector3.zero;
		
		popup.SetActive(true);
		PopupMOTDScript popupScript = popup.GetComponent<PopupMOTDScript>();
		popupScript.InitializeNewPopup(title, body, button1);

		AudioManager.instance.PlayPopupOpen();
	}

	/// <summary>
	/// FTUE Method uses the normal method with a few additions.
	/// </summary>
	/// <param name="button1">Button1.</param>
	/// <param name="title">Title.</param>
	/// <param name="body">Body.</param>
	/// <param name="allowClose">Allow close.</param>
	/// <param name="showFbConnect">Show fb connect.</param>
	public void CreateFTUEPopup(LocalizedString title, LocalizedString body, PopupButton button1, bool allowClose = false, bool showFbConnect = false)
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/PopupFTUE", typeof(GameObject)));
		popup.transform.parent = ScreenParentPopup;
		popup.transform.localScale = Vector3.one;
		popup.transform.position = Vector3.zero;

		popup.SetActive(true);
		PopupFTUEScript popupScript = popup.GetComponent<PopupFTUEScript>();
		popupScript.InitializeNewPopup(title, body, button1, allowClose, showFbConnect);

		AudioManager.instance.PlayPopupOpen();
	}

	/// <summary>
	/// Translates both keys with T() and forwards to the LocalizedString overload.
	/// </summary>
	public void CreateFTUEPopup(LocalizationKey title, LocalizationKey body, PopupButton button1, bool allowClose = false, bool showFbConnect = false, bool hideOthers = false)
	{
		CreateFTUEPopup(title.T(), body.T(), button1, allowClose, showFbConnect);
	}

	/// <summary>
	/// Translates only the title; the body is already localized.
	/// </summary>
	public void CreateFTUEPopup(LocalizationKey title, LocalizedString body, PopupButton button1, bool allowClose = false, bool showFbConnect = false)
	{
		CreateFTUEPopup(title.T(), body, button1, allowClose, showFbConnect);
	}

    public void CreateMysteryBoxPopup(MysteryBox box)
    {
        GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/PopupMysteryBox", typeof(GameObject)));
        popup.transform.parent = ScreenParentPopup;
        popup.transform.localScale = Vector3.one;
        popup.transform.position = Vector3.zero;
        
        popup.SetActive(true);
        PopupMysteryBoxScript popupScript = popup.GetComponent<PopupMysteryBoxScript>();
        popupScript.Initialize(box);

        AudioManager.instance.PlayPopupOpen();   
    }

    /// <summary>
    /// Does no script setup after activation; the prefab's own components provide its contents.
    /// </summary>
    public void CreateMysteryBoxSpeedupPopup()
    {
        GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/MysteryBoxSpeedupPopup", typeof(GameObject)));
        popup.transform.parent = ScreenParentPopup;
        popup.transform.localScale = Vector3.one;
        popup.transform.position = Vector3.zero;
        
        popup.SetActive(true);
        AudioManager.instance.PlayPopupOpen();
    }
		
    public void CreateOnlineStakesInsurancePopup(int betAmount, System.Action onAdWatchSuccess, System.Action onClose)
    {
        GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/PopupOnlineStakesInsurance", typeof(GameObject)));
        popup.transform.parent = ScreenParentPopup;
        popup.transform.localScale = Vector3.one;
        popup.transform.position = Vector3.zero;
        
        popup.SetActive(true);
        PopupOnlineStakesInsurance popupScript = popup.GetComponent<PopupOnlineStakesInsurance>();
        popupScript.InitializeNewPopup(betAmount, onAdWatchSuccess, onClose);
        
        AudioManager.instance.PlayPopupOpen();
    }

	/// <summary>
	/// Builds the daily bonus screen as a popup under ScreenParentPopup rather than through the
	/// screen swap, so the current screen stays loaded.
	/// </summary>
	public void ShowDailyBonusPopup()
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/DailyBonusScreen", typeof(GameObject)));
		popup.transform.parent = ScreenParentPopup;
		popup.transform.localScale = Vector3.one;
		popup.transform.position = Vector3.zero;
		
		popup.SetActive(true);
		popup.transform.DOScale(1, .5f);
		
		AudioManager.instance.PlayPopupOpen();		
	}

	/// <summary>
	/// These four wrappers open the same IAP screen, each with a different filter string for
	/// IAPScreenScript.
	/// </summary>
	public void ShowBuyCashScreen()
	{
		ShowIapScreen("cash");
	}

	public void ShowFirstTimeOfferScreen()
	{
		ShowIapScreen("starter_bundle");
	}

	public void ShowBuyPremiumScreen()
	{
		ShowIapScreen("premium");
	}

	public void ShowTimedSpecialOfferScreen()
	{
		ShowIapScreen("limited_bundle");
	}

	/// <summary>
	/// Overlays the IAP screen under ScreenParentImmediate without touching _curScreen, so the
	/// screen beneath stays loaded; the overlay slides up from y = -3.
	/// </summary>
	public void ShowIapScreen(string filter)
	{
		//NOTE: this can be spammed so we need to have a delay on the button it self
		string screenName = Screens.SCREEN_IAP;

		// A child with the IAP name means the overlay is already open, so repeat calls return. The
		// rename below is what makes this check match.
		if(ScreenParentImmediate.FindChild(screenName) != null){
			//already exists
			return;
		}

		GameObject screen = Instantiate(Resources.Load("Prefabs/" + screenName, typeof(GameObject))) as GameObject;
		screen.name = screenName;
		screen.transform.parent = ScreenParentImmediate;
		screen.transform.localScale = Vector3.one;
		screen.SetActive(true);

		screen.transform.position = new Vector3(0f, -3f, 0f);
		screen.transform.DOMove(Vector3.zero, FAST_TRANSITION_IN_TIME);

		IAPScreenScript script = screen.GetComponent<IAPScreenScript>();
		script.Initialize(filter);

		AudioManager.instance.PlayPopupOpen();
	}

    public void ShowTargetedOfferScreen()
    {
        TTStoreItem targetedItem = TTStoreItemManager.Instance.GetTargetedTTStoreItem();
        InitTargetedOfferScreen(targetedItem);
    }

	public void ShowTargetedEnergyOfferScreen() {
		TTStoreItem targetedItem = TTStoreItemManager.Instance.GetFirstStoreItemOfCategory("energy_bundle");
        InitTargetedOfferScreen(targetedItem);
	}

    /// <summary>
    /// Shows nothing when the item is null or the overlay is already open. Otherwise the current
    /// region is stored in user data before the screen slides up from y = -3.
    /// </summary>
    private void InitTargetedOfferScreen(TTStoreItem targetedItem)
    {
        //if screen already exists, return
        if (ScreenParentImmediate.FindChild(Screens.SCREEN_TARGETEDOFFER) != null)
        {
            return;
        }
        if (targetedItem != null)
        {

            GameObject screen = Instantiate(Resources.Load("Prefabs/" + Screens.SCREEN_TARGETEDOFFER, typeof(GameObject))) as GameObject;

            TargetedOfferScreenScript script = screen.GetComponent<TargetedOfferScreenScript>();
            if (script != null)
            {
                //mark that the user has been shown this screen
                UserDataManager.Instance.userData.latestTargetedOfferTier = RegionDataManager.Instance.CUR_REGION;

                //store the targeted item into the screen object
                script.SetStoreItem(targetedItem);

                screen.name = Screens.SCREEN_TARGETEDOFFER;
                screen.transform.parent = ScreenParentImmediate;
                screen.transform.localScale = Vector3.one;
                screen.SetActive(true);

                screen.transform.position = new Vector3(0f, -3f, 0f);
                screen.transform.DOMove(Vector3.zero, FAST_TRANSITION_IN_TIME);

                AudioManager.instance.PlayPopupOpen();
            }
            else
            {
				// An instance without TargetedOfferScreenScript is destroyed at once, so no
				// half-built overlay stays in the scene.
				Destroy(screen);
				Logger.Error("Tried and failed to create targeted offer, cleaning up...");
            }
        }
    }

	/// <summary>
	/// The four CustomTransitionItem methods slide an object off by 200 or 1000 local units over
	/// FAST_TRANSITION_OUT_TIME, snapping to whole units, then hide it and put it back where it
	/// began.
	/// </summary>
	public void CustomTransitionItemDown(GameObject obj)
	{
		if(obj != null){
			Hashtable table = GetOnCompleteHash(obj);
			obj.transform.DOLocalMoveY(-200f, FAST_TRANSITION_OUT_TIME, true).OnComplete(() => { ReturnToOriginalPos(table); });
		}
	}
	public void CustomTransitionItemRight(GameObject obj)
	{
		if(obj != null){
			Hashtable table = GetOnCompleteHash(obj);
			obj.transform.DOLocalMoveX(1000f, FAST_TRANSITION_OUT_TIME, true).OnComplete(() => { ReturnToOriginalPos(table); });
		}
	}
	public void CustomTransitionItemLeft(GameObject obj)
	{
		if(obj != null){
			Hashtable table = GetOnCompleteHash(obj);
			obj.transform.DOLocalMoveX(-1000f, FAST_TRANSITION_OUT_TIME, true).OnComplete(() => { ReturnToOriginalPos(table); });
		}
	}
	public void CustomTransitionItemUp(GameObject obj)
	{
		if(obj != null){
			Hashtable table = GetOnCompleteHash(obj);
			obj.transform.DOLocalMoveY(200f, FAST_TRANSITION_OUT_TIME, true).OnComplete(() => { ReturnToOriginalPos(table); });
		}
	}

	/// <summary>
	/// Captures the position before the tween so that ReturnToOriginalPos can restore it.
	/// </summary>
	private Hashtable GetOnCompleteHash(GameObject obj)
	{
		Hashtable table = new Hashtable();
		Vector3 pos = obj.transform.localPosition;
		table.Add("pos", pos);
		table.Add("obj", obj);

		return table;
	}

	/// <summary>
	/// Deactivates the object first and then restores its position, so it is hidden in its old
	/// spot. A later CustomTransition...From call reads that localPosition as its target.
	/// </summary>
	private void ReturnToOriginalPos(object obj)
	{
		Hashtable table = obj as Hashtable;
		GameObject go = table["obj"] as GameObject;
		Vector3 pos = (Vector3)table["pos"];

		go.SetActive(false);
		go.transform.localPosition = pos;
	}

	/// <summary>
	/// This is a coroutine, so callers must run it with StartCoroutine. After initialDelay it
	/// activates the object, moves it 200 units below its current local position and tweens it
	/// back. Example: localPosition (0, 50, 0) starts at (0, -150, 0).
	/// </summary>
	public IEnumerator CustomTransitionUpFromBottom(GameObject obj, float initialDelay = 0f, System.Action onComplete = null)
	{
		yield return new WaitForSeconds(initialDelay);
		obj.SetActive(true);

		Vector3 origPos = obj.transform.localPosition;
		obj.transform.localPosition = new Vector3(origPos.x, origPos.y - 200f, origPos.z);
		obj.transform.DOLocalMove(origPos, FAST_TRANSITION_IN_TIME, true);

		if(onComplete != null){
			// onComplete runs on a separate timer of the same length, not on the tween's
			// completion.
			StartCoroutine(DelayedCallback(FAST_TRANSITION_IN_TIME, onComplete));
		}
	}

	/// <summary>
	/// Works like CustomTransitionUpFromBottom, but the object starts 1136 units to the left of its
	/// position.
	/// </summary>
	public IEnumerator CustomTransitionRightFromLeft(GameObject obj, float initialDelay = 0f, System.Action onComplete = null)
	{
		yield return new WaitForSeconds(initialDelay);
		obj.SetActive(true);

		Vector3 origPos = obj.transform.localPosition;
		obj.transform.localPosition = new Vector3(origPos.x - 1136f, origPos.y, origPos.z);
		obj.transform.DOLocalMove(origPos, FAST_TRANSITION_IN_TIME, true);

		if(onComplete != null){
			StartCoroutine(DelayedCallback(FAST_TRANSITION_IN_TIME, onComplete));
		}
	}

	/// <summary>
	/// Works like CustomTransitionRightFromLeft, but the object starts 1136 units to the right.
	/// </summary>
	public IEnumerator CustomTransitionLeftFromRight(GameObject obj, float initialDelay = 0f, System.Action onComplete = null)
	{
		yield return new WaitForSeconds(initialDelay);
		obj.SetActive(true);

		Vector3 origPos = obj.transform.localPosition;
		obj.transform.localPosition = new Vector3(origPos.x + 1136f, origPos.y, origPos.z);
		obj.transform.DOLocalMove(origPos, FAST_TRANSITION_IN_TIME, true);

		if(onComplete != null){
			StartCoroutine(DelayedCallback(FAST_TRANSITION_IN_TIME, onComplete));
		}
	}

	private IEnumerator DelayedCallback(float transitionTime, System.Action callback)
	{
		yield return new WaitForSeconds(transitionTime);
		callback();
	}

	/// <summary>
	/// The unsigned overload writes toVal straight away with thousands separators; for example,
	/// 1234567 shows as 1,234,567.
	/// </summary>
	public void AnimateText(UILabel textField, uint fromVal, uint toVal, float countTime=1, float delay = 0 )
	{
		textField.text = toVal.ToString("#,0");
	}

	//Coroutine					
	public void AnimateText(UILabel textField, int fromVal, int toVal, float countTime=1, float delay = 0 ){
		StartCoroutine(AnimateTextField(textField, fromVal, toVal, countTime, delay));
	}

	/// <summary>
	/// After delay, punches the label's scale and lerps from fromVal to toVal by elapsed time, once
	/// per frame. Mathf.Lerp clamps its fraction to 0..1, so once countTime has passed curVal
	/// equals toVal and the loop ends. Example: counting from 100 to 250 over 1 second shows 175 at
	/// 0.5 seconds.
	/// </summary>
	private IEnumerator AnimateTextField(UILabel textField, int fromVal, int toVal, float countTime, float delay )
	{
		yield return new WaitForSeconds(delay);

		// The repeated null checks use Unity's overloaded equality, which reports destroyed
		// objects as null; the manager or the label can be destroyed during any yield.
		if (this != null && textField != null && textField.gameObject != null) {
			textField.transform.localScale = Vector3.one;
			UIUtils.PunchScale(textField.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.3f);

			float curVal = fromVal;
			float startTime = Time.time;
			if (curVal == toVal) {
				if (this != null && textField != null && textField.gameObject != null) {
					textField.text = curVal.ToString("#,#");
				}
			} else if (curVal < toVal) {
				while (curVal < toVal) {
					curVal = Mathf.Lerp(fromVal, toVal, (Time.time - startTime) / countTime);
					if (this != null && textField != null && textField.gameObject != null) {
						textField.text = curVal.ToString("#,#");
					}
					yield return new WaitForEndOfFrame();
				}
			} else if (curVal > toVal) {
				while (curVal > toVal) {
					curVal = Mathf.Lerp(fromVal, toVal, (Time.time - startTime) / countTime);
					if (this != null && textField != null && textField.gameObject != null) {
						textField.text = curVal.ToString("#,#");
					}
					yield return new WaitForEndOfFrame();
				}
			}
			
			// Writes "0" explicitly because the "#,#" format renders zero as an empty string.
			// Example: counting 50 down to 0 ends on an empty label until this line sets it.
			if (curVal <= 0) {
				if (this != null && textField != null && textField.gameObject != null) {
					textField.text = "0";
				}
			}
		}
	}

	// Util method to convert NGUI UI's screen size to the actual device size
	public Vector2 GetNGUIScreenSize()
	{
		Vector2 guiScreenSize;

		UIRoot uiRoot = this.gameObject.GetComponent<UIRoot>();
		// Scales the device size by activeHeight over Screen.height, so the height matches the
		// UIRoot's design height and the width follows the aspect ratio. Example: activeHeight 768
		// on a 2048x1536 screen gives a ratio of 0.5 and a size of 1024x768.
		float actualGUIWidthRatio = (float)uiRoot.activeHeight / Screen.height;
		guiScreenSize.x = Mathf.Ceil (Screen.width * actualGUIWidthRatio);
		guiScreenSize.y = Mathf.Ceil (Screen.height * actualGUIWidthRatio);

		return guiScreenSize;
	}
}
