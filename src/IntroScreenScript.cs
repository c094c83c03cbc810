/*
 * Handles the intro screen's two ways in: Facebook login or guest play. The Facebook path
 * subscribes to the data-sync and login-failure events before starting the login. Whichever
 * handler fires unsubscribes both events and releases the input blocker. A sync moves on through
 * ExitIntroScreen, which picks age select, horse appearance or the main menu from the user's data.
 */
using UnityEngine;

public class IntroScreenScript : MonoBehaviour {

    /// <summary>
    /// Latches true the first time Bootstrap reports ready and is never reset.
    /// </summary>
    private bool _canExit;

    private void Start() {
        Bootstrap.FadeOutSplashScreen();
        ScreenManager.Instance.SetBackgroundVisibility(true);
    }

    private void Update() {
        if (Bootstrap.IsReady() && !_canExit) {
            _canExit = true;
        }
    }

    #region BUTTON EVENTS
    public void OnFacebookSelect() {
        InputThief.Instance.Activate(iLoc.T("lblConnectingToFacebook"));
        AudioManager.instance.PlayButtonSound();
        // The handlers are attached before AttemptLogin, so an event raised during the login is
        // still caught.
        PhotoFinish.Storage.PersistentData.OnSynchronize += HandleDataSync;
        FacebookManager.OnFacebookFailedLogin += OnFacebookFailedLogin;
        FacebookManager.Instance.AttemptLogin();
    }

    /// <summary>
    /// Called when we attempt and fail to log the player in to Facebook.
    /// </summary>
    private void OnFacebookFailedLogin() {
        // Both handlers detach both events, so a late event from the other path cannot rerun this
        // flow; Deactivate undoes the Activate in OnFacebookSelect.
        PhotoFinish.Storage.PersistentData.OnSynchronize -= HandleDataSync;
        FacebookManager.OnFacebookFailedLogin -= OnFacebookFailedLogin;
        InputThief.Instance.Deactivate();

        PopupButton okayButton = new PopupButton("OKAY", gameObject);

        ScreenManager.Instance.CreateMiniPopup(iLoc.T("facebookFail"), okayButton);
    }

    /// <summary>
    /// Call backs for whenever our persistent data gets synchronized.
    /// </summary>
    private void HandleDataSync() {
        FacebookManager.OnFacebookFailedLogin -= OnFacebookFailedLogin;
        PhotoFinish.Storage.PersistentData.OnSynchronize -= HandleDataSync;
        InputThief.Instance.Deactivate();
        ExitIntroScreen();
    }

    private void ExitIntroScreen() {
        User u = UserDataManager.Instance.userData;

        // New users and anyone aged 12 or under go to age select; for example, age 13 with
        // ftuePhaseIndex 0 goes to horse appearance.
        if (u.isNewUser || u.age <= 12) {
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_AGESELECT, ScreenTweens.NONE, true);
        } else if (u.ftuePhaseIndex == 0) {
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEAPPEARANCE, ScreenTweens.NONE, true);
        } else {
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAINMENU, ScreenTweens.NONE, true);
        }
        // Cleared only after the screen is chosen, so the check above still sees the old flag.
        UserDataManager.Instance.userData.isNewUser = false;
    }

    /// <summary>
    /// Selected Play as a guest from the screen.
    /// </summary>
    public void OnGuestLogin() {
        AudioManager.instance.PlayButtonSound();
        // The guest path skips login and sync and routes on the current local user data.
        ExitIntroScreen();
    }
    #endregion
}
