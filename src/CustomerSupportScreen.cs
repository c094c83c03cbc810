/*
 * Animates a customer support panel in and out over a scrim. It routes FAQ and conversation
 * requests through a native permission check, and if permissions are missing it shows a retry
 * popup that requests them. Popup buttons call methods on this object by string name, so
 * RequestPermissions and OnTwitter must keep their names.
 */
using UnityEngine;
using DG.Tweening;

public class CustomerSupportScreen : MonoBehaviour {

  public GameObject Scrim;
  public GameObject Container;
  public GameObject CloseButton;

  private string _userCode;

  void Awake () {
    HideBacking ();
    // Starting at zero scale makes the first Show grow the panel from nothing.
    Container.transform.localScale = Vector3.zero;
  }

  public void Show () {
    ShowBacking ();
    Container.transform.DOScale (1f, 0.3f);
  }

  public void Hide () {
    Container.transform.DOScale (0f, 0.3f);
    // Delaying the scrim removal by the tween's 0.3 seconds keeps the backing visible until the
    // panel has shrunk.
    Invoke ("HideBacking", 0.3f);
  }

  private void ShowBacking () {
    Scrim.SetActive (true);
  }

  private void HideBacking () {
    Scrim.SetActive (false);
  }

  public void OnCloseButtonPressed (GameObject btn)
  {
    Hide ();
  }

  public void OnTweetButtonPressed ()
  {
    PopupButton button1 = new PopupButton (((LocalizationKey)"YES"), gameObject, "OnTwitter");
    ScreenManager.Instance.CreateMiniPopup(iLoc.T((LocalizationKey)"popupExitTwitter"), button1);
  }

  public void OnTwitter ()
  {
    AudioManager.instance.PlayButtonSound();
    Application.OpenURL ("http://twitter.com/examplegame");
  }

  public void OnFaqButtonPressed ()
  {
    AudioManager.instance.PlayButtonSound();
    if (TTNativeUtils.Instance.HasAndroidPermissions ()) {
      ShowFaqs();
    } else {
      PromptForPermissions();
    }
	}

  public void OnConversationButtonPressed ()
  {
    AudioManager.instance.PlayButtonSound();
    if (TTNativeUtils.Instance.HasAndroidPermissions ()) {
      ShowConversation();
    } else {
      PromptForPermissions();
    }
  }

  void PromptForPermissions ()
  {
    // The popup's TRY AGAIN button only requests permissions; the user must then press the FAQ or
    // conversation button again.
    PopupButton button1 = new PopupButton ((LocalizationKey)"TRY AGAIN", gameObject, "RequestPermissions");
    ScreenManager.Instance.CreateFTUEPopup ((LocalizationKey)"PERMISSIONS NEEDED",
                                            (LocalizationKey)"In order to utilize customer support, you need to grant permissions to help us diagnose the problem.", 
                                            button1, true, false);
  }

  void RequestPermissions ()
  {
    TTNativeUtils.Instance.RequestPermissions ();
  }

  public void ShowConversation ()  {
    // Starts a conversation with an empty initial message.
    TTCustomerSupportManager.Instance.StartConversation(string.Empty);
  }

  public void ShowFaqs ()  {
    TTCustomerSupportManager.Instance.ShowFaqs();
  } 
}
