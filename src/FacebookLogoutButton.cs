/*
 * Hides its container on Awake and destroys itself in Start, so the button is gone after its first
 * frame; OnPressed signs out of Facebook and hides the container.
 */
using UnityEngine;
using PhotoFinish;

public class FacebookLogoutButton : MonoBehaviour {

    public GameObject ButtonContainer;

    void Awake() {
        if (ButtonContainer != null) {
            ButtonContainer.SetActive(false);
        }
    }

    void Start() {
        Destroy(gameObject);
    }

    public void OnPressed() {
        if (FacebookManager.Instance != null) {
            FacebookManager.Instance.Logout();
            ButtonContainer.SetActive(false);
        }
    }

}
