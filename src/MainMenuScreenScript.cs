/*
 * Runs the main menu. Start hides the menu pieces, locks input and slides them in with staggered
 * coroutines, unlocking input after 0.7 s. It then shows at most one startup prompt: an update
 * prompt, the daily bonus or a timed special offer. Menu button handlers play a sound and start
 * DoCustomScreenTransitionOut, which works only while input is unlocked. It locks input, pops the
 * clicked button, moves the others off screen, and then runs an action that opens the next screen.
 * Escape asks to confirm quitting.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Main menu screen script.
/// Controls the main menu screen / all main operations for the main menu's, gameplay.
/// </summary>
public class MainMenuScreenScript : MonoBehaviour {

    public GameObject BottomBacking;
    public GameObject BtnSpecials;
    public GameObject BtnOptions;
    public GameObject BtnPlay;
    public GameObject Logo;
    public GameObject BtnFacebook;
    public GameObject BtnAskFriends;
    
    public GameObject MainContainer;

    public GameObject BtnShare;
    public GameObject BtnSeasonCompetition;

    public FoalPoppitComponent TrainingButton;

    /// <summary>
    /// Set in Start, by DoCustomScreenTransitionOut and by OnFoalPoppitTap; only UnlockInput clears
    /// it, so a transition out leaves it locked.
    /// </summary>
    private bool    _isInputLocked;

#region UNITY MONOBEHAVIOUR
    void Awake() {
        MainContainer.SetActive (true);

        // Awake runs before Start, so the special-race timer is refreshed before
        // CheckForDailyBonus reads specialRaceOfferSecondsRemaining.
        UserDataManager.Instance.userData.RefreshSpecialRaceTime ();
    }

    void Start () {
        BarnHelpers.Instance.EnableMainCamera ();

        BtnFacebook.SetActive(false);
        BtnAskFriends.SetActive(false);

        LockInput();

        if (HUDScript.Instance != null) {
            HUDScript.Instance.ShowHUD();
            HUDScript.Instance.DisableBackButton();
        }

        ScreenManager.Instance.SetBackgroundVisibility(false);

        // Hidden here so the staggered transitions started below bring them in.
        BottomBacking.SetActive (false);
        BtnSpecials.SetActive (false);
        BtnOptions.SetActive (false);
        BtnPlay.SetActive (false);
        BtnShare.SetActive(false);
        BtnSeasonCompetition.SetActive(false);
        Logo.SetActive (false);

        DoCustomScreenTransitionIn ();
        CheckForDailyBonus();

        CheckForDerbyKingRename();

        LocalNotifications.ScheduleRetentionNotifications();

        TrainingButton.ShowIfFoalExists();
    }

    public void KillTheApp()
    {
        Logger.Debug("Killing the app!");
        Application.Quit();
    }

    void Update () {
        // Skipped while a popup is active, so repeated presses do not stack dialogs; the YES
        // button names KillTheApp on this object.
        if(Input.GetKeyUp(KeyCode.Escape) && !ScreenManager.Instance.IsPopupActive){
            PopupButton primaryButton = new PopupButton("YES", gameObject, "KillTheApp");
            PopupButton secondaryButton = new PopupButton("NO THANKS", null, string.Empty);

            ScreenManager.Instance.CreatePopup(iLoc.T("CONFIRMATION"), iLoc.T("lblExitConfirmation"), true, primaryButton, secondaryButton);
        }
    }
    #endregion

    private void CheckForDerbyKingRename() {
    }

    private void CheckForDailyBonus() {
        // Runs only after FTUE and while BOOT_PROMPT is set. The branches are exclusive, in
        // priority order: update, daily bonus, special offer. Only the special-offer branch clears
        // BOOT_PROMPT.
        if (FTUEManager.Instance.IsFtueDone() && Helpers.instance.BOOT_PROMPT) {
            bool isUpdateAvailable = false;
            bool forceUpgrade = false;

            int latestBuildNumberAndroid = TTRuntime.Instance.Variables.latestAndroidVersion;

            // Compares the configured latest Android build with this bundle's build number; for
            // example, 120 against 118 means an update is available.
            if (latestBuildNumberAndroid > CurrentBundleVersion.buildNumber) {
                isUpdateAvailable = true;

                forceUpgrade = TTRuntime.Instance.Variables.forceUpgradeAndroidVersion;
            }

            TimeSpan timeSinceBonus = TTDateTime.Now - UserDataManager.Instance.userData.lastBonusDate;

            if (isUpdateAvailable) {
                LocalizedString titleString = iLoc.T("newUpdateTitle");
                LocalizedString bodyString = iLoc.T("newUpdateDetails");
                string buttonString = "GoToAppStore";

                // A forced upgrade routes the button to GoToAppStoreForced, which quits after
                // opening the store, and passes false as the popup's last argument.
                if (forceUpgrade) {
                    buttonString = "GoToAppStoreForced";
                }

                var button = new PopupButton("GET IT NOW", gameObject, buttonString);
                ScreenManager.Instance.CreateFTUEPopup(titleString, bodyString, button, !forceUpgrade);
            } else if (timeSinceBonus > TimeSpan.FromHours(24) || PlayerPrefs.HasKey(PlayerPrefKeys.ForceDailyBonus)) {
                Logger.Debug("Daily bonus available!");

                ScreenManager.Instance.ShowDailyBonusPopup();
            } else if (UserDataManager.Instance.userData.specialRaceOfferSecondsRemaining > 0) {
                Helpers.instance.BOOT_PROMPT = false;
                ScreenManager.Instance.ShowTimedSpecialOfferScreen();
            }

        }
    }
    public void GoToAppStore() {
        Application.OpenURL("market://details?id=com.solroro.crew");
    }

    /// <summary>
    /// Opens the store listing and then quits, so a forced upgrade cannot be skipped from here.
    /// </summary>
    public void GoToAppStoreForced() {
        Application.OpenURL("market://details?id=com.solroro.crew");
        Application.Quit();
    }

    private void OnMotdChosen() {
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEAPPEARANCE, ScreenTweens.TWEEN_UP, true);
    }

    /// <summary>
    /// Entry times are staggered from 0.1 s for the backing to 1.2 s for the season button; input
    /// unlocks at 0.7 s, while the share, social and season buttons are still arriving.
    /// </summary>
    private void DoCustomScreenTransitionIn() {
        
        //Move buttons and logo onto the screen nicely
        StartCoroutine( ScreenManager.Instance.CustomTransitionUpFromBottom ( BottomBacking, 0.1f ) );

        StartCoroutine( ScreenManager.Instance.CustomTransitionUpFromBottom ( BtnSpecials, 0.3f ) );
        StartCoroutine( ScreenManager.Instance.CustomTransitionUpFromBottom ( BtnOptions, 0.4f ) );
        StartCoroutine( ScreenManager.Instance.CustomTransitionUpFromBottom ( BtnPlay, 0.5f ) );
        StartCoroutine( ScreenManager.Instance.CustomTransitionLeftFromRight ( Logo, 0.7f ) );
        StartCoroutine( ScreenManager.Instance.CustomTransitionLeftFromRight ( BtnShare, 0.75f ) );
        StartCoroutine( ScreenManager.Instance.CustomTransitionRightFromLeft ( BtnFacebook, 1.1f ) );
        StartCoroutine( ScreenManager.Instance.CustomTransitionRightFromLeft ( BtnAskFriends, 1.1f ) );

        StartCoroutine( ScreenManager.Instance.CustomTransitionLeftFromRight ( BtnSeasonCompetition, 1.2f ) );

        Invoke("UnlockInput", 0.7f );
    }

    /// <summary>
    /// If input is already locked, the coroutine ends without calling onComplete, so clicks during
    /// the intro and second clicks are ignored. Otherwise it runs: punch, wait 0.1 s, other items
    /// out, wait 0.3 s, clicked button out, then onComplete, roughly 0.4 s in all.
    /// </summary>
    private IEnumerator DoCustomScreenTransitionOut ( GameObject clicked, GameObject other1, GameObject other2, Action onComplete) {
        if (!_isInputLocked) {
            LockInput ();

            //Move the clicked button in, while moving the other buttons off the screen
            UIUtils.PunchScale( clicked, Vector3.zero, 0.3f, null );
            yield return new WaitForSeconds( 0.1f );

            ScreenManager.Instance.CustomTransitionItemDown( other1 );
            ScreenManager.Instance.CustomTransitionItemDown( other2 );
            ScreenManager.Instance.CustomTransitionItemRight( Logo );
            ScreenManager.Instance.CustomTransitionItemRight ( BtnShare );
            ScreenManager.Instance.CustomTransitionItemLeft( BtnFacebook );
            ScreenManager.Instance.CustomTransitionItemLeft( BtnAskFriends );
            ScreenManager.Instance.CustomTransitionItemRight ( BtnSeasonCompetition );

            //Wait for the other buttons to finish leaving the screen
            //	Move clicked button off the screen
            //	Init screen to the correct one with the correct tween
            yield return new WaitForSeconds( 0.3f );
            ScreenManager.Instance.CustomTransitionItemDown( clicked );

            onComplete();
        }
    }

    private void OnPlayButtonClicked () {

        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound ();
        }

        Action action = () => {
            ScreenManager.Instance.SetBackgroundVisibility(true);
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAP, ScreenTweens.NONE, true);
        };

        // Play exits with options and specials as the two other bottom buttons.
        StartCoroutine ( DoCustomScreenTransitionOut ( BtnPlay, BtnOptions, BtnSpecials, action ) );
    }

    private void OnNewPlayButtonClicked (GameObject btn) {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }

        Action action = () => {
            ScreenManager.Instance.SetBackgroundVisibility(true);
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_ONLINE_STAKES_LEADERBOARD, ScreenTweens.TWEEN_UP, true);
        };

        SeasonCompetitionButton seasonCompetitionButton = btn.GetComponent<SeasonCompetitionButton>();

        // If the button carries a SeasonCompetitionButton, the transition waits for that
        // component's callback; otherwise it starts at once.
        if (seasonCompetitionButton != null) {
            seasonCompetitionButton.OnButtonPressed( () => {
                StartCoroutine ( DoCustomScreenTransitionOut ( BtnSeasonCompetition, BtnPlay, BtnSpecials, action ) );				
			});
        } else {
            StartCoroutine ( DoCustomScreenTransitionOut ( BtnSeasonCompetition, BtnPlay, BtnSpecials, action ) );	
        }
    }

    private void OnOptionsButtonClicked(){
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound ();
        }

        Action action = () => {
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_OPTIONS, ScreenTweens.TWEEN_UP, true);
        };

        StartCoroutine ( DoCustomScreenTransitionOut ( BtnOptions, BtnPlay, BtnSpecials, action ) );		
    }

    private void OnNewsButtonClicked () {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound ();
        }

        // Opens the premium purchase screen directly, with no lock check or exit transition.
        ScreenManager.Instance.ShowBuyPremiumScreen();
    }

    private void OnStableButtonClicked () {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }

        Action action = () => {
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MYSTABLE, ScreenTweens.TWEEN_UP, true);
        };

        StartCoroutine(DoCustomScreenTransitionOut(BtnSpecials, BtnOptions, BtnPlay, action));
    }

    private void LockInput () {
        _isInputLocked = true;
    }

    private void UnlockInput () {
        _isInputLocked = false;
    }

    public void OnLogoClicked () {
        // Also ignores the input lock.
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_CREDITS, ScreenTweens.TWEEN_UP, true);
    }

    public void OnInvitePressed () {
        if (FacebookManager.Instance != null) {
            // Sends the invite when logged in and starts a login otherwise; without a
            // FacebookManager nothing happens.
            if (FacebookManager.Instance.IsLoggedIn()) {
                FacebookManager.Instance.SendInviteAppRequest();
            } else {
                FacebookManager.Instance.AttemptLogin();
            }
        }
    }

    public void OnBarnTap() {
        Logger.Debug("OnBarnTap()");
    }

    public void OnFoalPoppitTap(GameObject btn) {
        // Takes the lock directly rather than through DoCustomScreenTransitionOut, and never
        // releases it; GoToFoalTraining runs after the 0.3 s punch.
        if (!_isInputLocked) {
            _isInputLocked = true;

            if (AudioManager.instance != null) {
                AudioManager.instance.PlayButtonSound();
            }

            UIUtils.PunchScale(btn, Vector3.zero, 0.3f);

            Invoke("GoToFoalTraining", 0.3f);
        }
    }

    private void GoToFoalTraining() {
        ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_FOALTRAINING, ScreenTweens.TWEEN_LEFT);
    }

    public void OnShareButtonClicked() {
        TTScreenshotMaker.Instance.GetScreenshot(OnScreenshotReady);

        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }
    }

    private void OnScreenshotReady(Texture2D screenGrab) {
        TTNativeUtils.Instance.ShareMedia("Check out this rowing game I found! http://hyperurl.co/championshiprowing", screenGrab);
        // Destroys the screenshot texture right after ShareMedia returns.
        Destroy(screenGrab);
    }
}
