/*
 * Fills the options screen with the locale region and bundle version, the Cognito ID, the nickname
 * and the cloud build version. Closing requires a nickname that UIUtils.IsValidString accepts. If
 * it fails, a popup and a sound block the close. Otherwise the label text is saved to user data
 * and the screen goes back. The terms and privacy buttons first show a confirmation popup whose
 * YES button names the method that opens the page.
 */
using UnityEngine;

public class OptionsScreenScript : MonoBehaviour
{
    public UILabel AppVersionLabel, UserIdLabel, NickNameLabel, CloudVersionLabel;
    public CustomerSupportScreen SupportScreen;

    // Use this for initialization
    void Start()
    {
        // The support screen stays hidden until OnSupportClicked activates it and calls Show.
        SupportScreen.gameObject.SetActive(false);
        AppVersionLabel.text = "App version [" + TTNativeUtils.Instance.GetLocaleInfo().Region + "]: " + CurrentBundleVersion.version;
        UserIdLabel.text = "ID: " + AWSManager.Instance.GetCognitoId();
        NickNameLabel.text = UserDataManager.Instance.userData.nickName;
        CloudVersionLabel.text = TTUtils.GetUnityCloudVersion();
        if (HUDScript.Instance != null) {
            HUDScript.Instance.ShowHUD ();
        }
    }

    public void OnCloseClicked()
    {
        if (UIUtils.IsValidString(NickNameLabel.text) == false)
        {
            // The nickname is left unsaved and the screen stays open.
            PopupButton pb = new PopupButton("OKAY", this.gameObject, string.Empty);
            ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupNoNickName"), pb);
            AudioManager.instance.PlayClip(AudioManager.instance.WHIP_VERYBAD, false);
            return;
        }

        AudioManager.instance.PlayButtonSound();
        // The label text is written into user data only after it passes validation.
        UserDataManager.Instance.userData.nickName = NickNameLabel.text;
        ScreenManager.Instance.GoBack();
    }

    public void OnTosClicked()
    {
        // The popup refers to OpenTOS by name as a string, so renaming that method requires
        // changing this string as well.
        PopupButton yesPupBut = new PopupButton("YES", this.gameObject, "OpenTOS");
        ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupExitToTos"), yesPupBut);
    }

    public void OpenTOS()
    {
        Application.OpenURL("http://www.studio.example/terms-of-service.html");
    }

    public void OnPrivacyClicked()
    {
        PopupButton yesPupBut = new PopupButton("YES", this.gameObject, "OpenPrivacy");
        ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupExitToPrivacy"), yesPupBut);
    }

    public void OpenPrivacy()
    {
        Application.OpenURL("http://www.studio.example/privacy-policy.html");
    }

    public void OnSupportClicked()
    {
		if (AudioManager.instance != null) 
		{
			AudioManager.instance.PlayButtonSound();
		}
        SupportScreen.gameObject.SetActive(true);
        SupportScreen.Show();
    }
}
