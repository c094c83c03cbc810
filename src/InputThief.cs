/*
 * Blocks input with a full-screen scrim and, by default, pauses the game through time scale 0;
 * Awake registers the static Instance and starts hidden. Activate shows a dimmed scrim and
 * optional message, while Deactivate hides it and restores time scale 1.
 */
using UnityEngine;

public class InputThief : MonoBehaviour {

	public static InputThief Instance;
	
	public GameObject BlockingSprite;
	public UISprite BlockingSpriteImage;
	public UILabel InputLabel;
	
	Color StandardScrimColor = new Color(0, 0, 0, 0.66f);
	Color HiddenScrimColor = new Color(0, 0, 0, 0.01f);
	
	void Awake() {
		Instance = this;
		Deactivate();
	}

	public void Activate(LocalizedString message = null, int timeScale = 0) {
		BlockingSprite.SetActive(true);
		BlockingSpriteImage.color = StandardScrimColor;
		
		TTUtils.SetTimeScale(timeScale);
		
		if (message != null) {
			InputLabel.gameObject.SetActive(true);
			InputLabel.text = message;
		}
	}

	public void Activate(string message, int timeScale = 0) {
		Activate(new LocalizedString(message), timeScale);
	}

	// assumes that it will be deactivated later on
	public void ActivateHidden() {
		BlockingSprite.SetActive(true);
		// A nearly transparent scrim still blocks input.
		BlockingSpriteImage.color = HiddenScrimColor;
		
		// Time scale is left unchanged here.
		InputLabel.text = string.Empty;
	}
	
	public void Deactivate() {
		BlockingSprite.SetActive(false);
		TTUtils.SetTimeScale(1);
		InputLabel.text = string.Empty;
		InputLabel.gameObject.SetActive(false);
	}
}
