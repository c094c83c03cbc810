/*
 * Offers social links from the credits. Each button opens a confirmation popup whose YES button
 * calls OnFacebook or OnTwitter by name on this object, which then opens the external page.
 */
using UnityEngine;

public class CreditsScreenScript : MonoBehaviour
{
  public CreditsScreenScript ()
  {
  }

  void Start ()
  {
  }

  void Update ()
  {
  }

  public void OnLikeClicked ()
  {
    // The popup looks up the handler by its string name, so renaming OnFacebook or OnTwitter
    // breaks this button.
    PopupButton button1 = new PopupButton ("YES", gameObject, "OnFacebook");
    ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupExitFacebook"), button1);
  }

  public void OnFollowClicked ()
  {
    PopupButton button1 = new PopupButton ("YES", gameObject, "OnTwitter");
    ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupExitTwitter"), button1);
  }

  public void OnTwitter ()
  {
    Application.OpenURL ("http://twitter.com/examplegame");
  }

  public void OnFacebook ()
  {
    Application.OpenURL ("https://www.facebook.com/examplegame");
  }
}
