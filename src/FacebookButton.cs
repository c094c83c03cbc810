/*
 * Shows a Facebook sign-in button only while the player is signed out. After a sign-in attempt it
 * reports the result, grants a one-time reward and removes itself. A press either asks for
 * confirmation in a popup or, for the initial sign-in button, goes straight to
 * OnConnectConfirmPressed. That method subscribes HandleDataSync to the persistent-data
 * synchronize event and starts the login. HandleDataSync then runs once, chooses a popup from the
 * user's reward flag and the graph data, refreshes the HUD and stable, and destroys the button.
 */
using UnityEngine;
using PhotoFinish;

public class FacebookButton : MonoBehaviour {

    public GameObject ButtonContainer;

    public bool isInitialSigninButton = false;

	// Use this for initialization
	void Awake () {
        // Hidden here so it only appears once Start has found the player signed out.
        ButtonContainer.SetActive(false);
	}

    void Start() {
        if (FacebookManager.Instance != null && FacebookManager.Instance.IsLoggedIn()) {
            Destroy(gameObject);
        } else {
            ButtonContainer.SetActive(true);
        }
    }

    void HandleDataSync() {
        // Unsubscribing first means each login attempt handles at most one synchronize.
        PhotoFinish.Storage.PersistentData.OnSynchronize -= HandleDataSync;

        User user = UserDataManager.Instance.userData;
        FacebookManager.GraphData data = FacebookManager.Instance.graphData;

        if (user.gotFreeFacebookStuff) {
            PopupButton button1 = new PopupButton("THANKS!", gameObject, null);
            ScreenManager.Instance.CreateMiniPopup(iLoc.T("You have succesfully logged into Facebook (again)!"), button1);

            // track re-connect
            TTAnalyticsManager.Instance.TrackFacebookConnect(false);
        } else {
            // Null graph data counts as a failed login: no reward is paid, and
            // gotFreeFacebookStuff stays false so a later attempt can still earn it.
            if (data != null) {
                // The flag is set before the 25 premium is added, so a later sync takes the
                // reconnect branch instead of paying again.
                user.gotFreeFacebookStuff = true;

                ResourceManager.Instance.AddPremium(25, ResourceManager.Category.FBConnect, string.Empty);
                PopupButton button1 = new PopupButton("THANKS!", gameObject, null);
                ScreenManager.Instance.CreateMiniPopup(iLoc.T("onFbConnectReward"), button1);

                // track reward
                TTAnalyticsManager.Instance.TrackFacebookConnect(true);
                TTAnalyticsManager.Instance.TrackRewardClaimed("facebook_connect", 0, 25);
            } else {
                PopupButton button1 = new PopupButton("OKAY", gameObject, null);
                ScreenManager.Instance.CreateMiniPopup(iLoc.T("facebookFail"), button1);
            }
        }

        if (HUDScript.Instance != null) {
            HUDScript.Instance.DoHUDUpdate();
        }

        if (ButtonContainer != null) {
            ButtonContainer.SetActive(false);
        }

        if (BarnHelpers.Instance != null) {
            BarnHelpers.Instance.RefreshStable(true);
        }

        // Every branch, including failure, ends by hiding and destroying the button.
        if (gameObject != null) {
            Destroy(gameObject);
        }
    }

    void Update() {
    }

    public void OnConnectPressed() {
        if (!isInitialSigninButton) {
            PopupButton confirmButton = new PopupButton("YES", gameObject, "OnConnectConfirmPressed");
            PopupButton cancelButton = new PopupButton("CANCEL", null, string.Empty);

            LocalizedString header = iLoc.T("CONFIRMATION");
            LocalizedString body = iLoc.T("lblConfirmFBConnect");

            // Open popups are closed so the confirmation is not stacked on top of one.
            if (ScreenManager.Instance.IsPopupActive) {
                ScreenManager.Instance.CloseAnyPopups();
            }

            ScreenManager.Instance.CreatePopup(header, body, true, confirmButton, cancelButton, null);
        } else {
            OnConnectConfirmPressed();
        }
    }

    public void OnConnectConfirmPressed() {
        // attempt to log in
        PhotoFinish.Storage.PersistentData.OnSynchronize += HandleDataSync;
        FacebookManager.Instance.AttemptLogin();
    }

}
