using System.Collections;
using UnityEngine;
using DG.Tweening;
using Winner.Common;

public class TripleCrownIntroScreenScript : MonoBehaviour {
	public UITexture BackingTexture;						// Background texture for this screen (scenery, horse image)
	public UISprite Scrim;							// Colored background behind this screen (lets us fade in and out between screen transitions)
	public GameObject TapToContinueLabel;						// "Tap to Continue" label, fades in towards end of overlay screen time
	public UILabel RaceLabel;							// Race name label, drifts in and out from left to right
	public UILabel RaceRewardLabel;							// Race reward label, drifts in and out from right to left
	public GameObject LineSeparator;							// The line that indicates where the race name and reward text lives
	public GameObject InfoLabel;								// Text displayed below the separator line during the overlay
	public AudioSource AudioSrc;							// Holds our music clip

	// Private
	private int missionIdx; 								// index into which mission in Region 1 we are celebrating
	private Mission _curMission;								// The current mission we are loading out text and rewards for to display

	void Awake() {
		LineSeparator.transform.localScale = Vector3.zero;						// Start with the line scaled to zero, scales in later
		RaceLabel.transform.localPosition = new Vector3(-1200f, RaceLabel.transform.localPosition.y, 0f);	// Position by code, move this off screen to the left
		RaceRewardLabel.transform.localPosition = new Vector3(1200f, RaceRewardLabel.transform.localPosition.y, 0f);	// Position by code, move this off screen to the right
		InfoLabel.SetActive(false);									// Turn this off at first
	}

	// Use this for initialization
	void Start() {					// Called (once) by the Unity engine when starting
		if (HUDScript.Instance != null) {
			HUDScript.Instance.HideHUD();						// Hide the HUD first (we show this on the way out later)
		}
		if (ScreenManager.Instance != null) {							// Is the screen manager running?
			ScreenManager.Instance.SetBackgroundVisibility(true);				// Turn on the background horse
			ScreenManager.OnScreenTransitionIn += HandleOnScreenTransitionIn;		// Register a handler for things after a new screen comes in
		} else {														// We're in debug mode, just kick it off without ScreenManager anim
			HandleOnScreenTransitionIn("blah");
		}

		TapToContinueLabel.SetActive(false);							// Turn our label off at first, we'll show it at the end

		AudioManager.instance.StopBackgroundMusic();					// We'll play our own music bit for this overlay
	}

	IEnumerator FadeInBackground() {								// When this screen is initially called, fade our Scrim down from full alpha to show background behind
		float newAlpha = Scrim.alpha;
		bool _isFading = true;
		while (_isFading && gameObject != null) {
			if (Scrim.alpha > 0f) {
				newAlpha = Scrim.alpha - 0.5f * Time.deltaTime;
				Scrim.alpha = Mathf.Clamp(newAlpha, 0f, 1f);
				yield return new WaitForEndOfFrame();
			} else {
				Scrim.alpha = 0f;
				_isFading = false;
			}
		}
	}

	IEnumerator FadeOutBackground() {								// When this screen is dismissed, reverse the fade effect to slowly cover in the view
		float newAlpha = 0f;
		bool _isFading = true;
		while (_isFading && gameObject != null) {
			Logger.Debug("FadeOut... Alpha " + newAlpha);
			if (newAlpha < 1f) {
				newAlpha += 1f * Time.deltaTime;
				Scrim.alpha = Mathf.Clamp(newAlpha, 0f, 1f);
				yield return new WaitForEndOfFrame();
			} else {
				Scrim.alpha = 1f;
				_isFading = false;
			}
		}
	}


	// Event handler, called by ScreenManager after a transition event has been run and after new elements are in place and ready
	private void HandleOnScreenTransitionIn(string screenName) {
		if (AudioManager.IsMusicEnabled()) {		// Any sounds to play here? Only if on
			AudioSrc.Play();
		}

		if (ScreenManager.Instance != null) {						// Is the screen manager running?
			ScreenManager.OnScreenTransitionIn -= HandleOnScreenTransitionIn;	// Unregister the event so we don't continue getting a callback to it
		}
		MoveRaceLabelTextIn();									// Slide in our race name text
		MoveRaceRewardTextIn();									// Slide in our race reward text too
		StartCoroutine(FadeInBackground());
		BackingTexture.SetAnchor(null);								// Disable anchor from screen manager
		BackingTexture.gameObject.transform.DOLocalMoveX(-750.0f, 30.0f, true).SetEase(Ease.Linear);
		if (ScreenManager.Instance != null)
			StartCoroutine(ScreenManager.Instance.CustomTransitionUpFromBottom(InfoLabel, 2f, null)); // Screen transition up the "Info Label" text and show to the user
		Invoke("EnableTapToContinue", 10.0f); // Show "Tap to Continue" after a time...
	}

	public void EnableTapToContinue() {
		TapToContinueLabel.SetActive(true);							// Turn our label on
		UIUtils.PunchScale(TapToContinueLabel.gameObject, new Vector3(), 0.3f, null);			// Punchscale it for attention
	}


	// EVENT HANDLER: Triggered when the user taps on the next button generically
	public void OnTapToContinue() {
		AudioSrc.Stop();
		AudioManager.instance.PlayButtonSound();
		AudioManager.instance.PlayBackgroundMusic();					// Start music back up (since we stopped at the beginning)
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAP, "TWEEN_NONE", true); // Blow out this screen and move on
	}

	// Move the race label in
	// After the label has moved back out, this is called again to bring in the next race, one at a time
	private void MoveRaceLabelTextIn() {
		missionIdx++;
		if (missionIdx <= 5) {
			if (RegionDataManager.Instance != null) {
				_curMission = RegionDataManager.Instance.GetRegionOneMajorRaceFromIndex(missionIdx);
			}
			string k = "t" + RegionDataManager.Instance.CUR_VIEWING_REGION + "major" + missionIdx + "_name";
			RaceLabel.text = iLoc.T(k);  // Update race name from current mission
			RaceLabel.transform.localPosition = new Vector3(-1200f, RaceLabel.transform.localPosition.y, 0f);	// Position by code, move this off screen to the left
			RaceLabel.transform.DOLocalMoveX(-20f, 0.5f, false).OnComplete(DoRaceLabelDrift).SetEase(Ease.InSine);	// First, move the label in, then drift
			AudioManager.instance.PlayWhooshSound();
		} else {	// We're past index of 5, so this is the "win the triplecrown" message, just need to slide it in
			RaceLabel.text = iLoc.T("tutPhaseFourTitle");
			RaceLabel.transform.localPosition = new Vector3(-1200f, RaceLabel.transform.localPosition.y, 0f);	// Position by code, move this off screen to the left
			RaceLabel.transform.DOLocalMoveX( 0f, 0.5f, false).SetEase(Ease.InSine);
			AudioManager.instance.PlayWhooshSound();
		}
	}

	// Move the race label reward in
	private void MoveRaceRewardTextIn() {
		if (missionIdx <= 5) {
			RaceRewardLabel.text = _curMission.reward.ToString("#,##0");  // Update race reward from current mission
			RaceRewardLabel.transform.localPosition = new Vector3(1200f, RaceRewardLabel.transform.localPosition.y, 0f);		// Position by code, move this off screen to the right
			RaceRewardLabel.transform.DOLocalMoveX(20f, 0.5f, false).OnComplete(DoRaceRewardLabelDrift).SetEase(Ease.InSine);
		}
	}

	// When RaceLabel reaches its first destination, we'll drift to our final resting place next
	private void DoRaceLabelDrift() {
		RaceLabel.transform.DOLocalMoveX(10f, 3f, false).OnComplete(MoveRaceLabelTextOut).SetEase(Ease.Linear);
		LineSeparator.transform.DOScale(1f, 0.15f);
	}
	private void DoRaceRewardLabelDrift() {
		RaceRewardLabel.transform.DOLocalMoveX(-10f, 3f, false).OnComplete(MoveRaceRewardLabelOut).SetEase(Ease.Linear);
	}

	// Race label has drifted to its final resting place and we let it hang around so the user can read, now
	// we can move it back out to make room for the next race title text
	private void MoveRaceLabelTextOut() {
		RaceLabel.transform.DOLocalMoveX(1200f, 0.5f, false).OnComplete(MoveRaceLabelTextIn).SetEase(Ease.InSine);
		LineSeparator.transform.DOScale(0f, 0.5f);
		AudioManager.instance.PlayWhooshSound();
	}
	private void MoveRaceRewardLabelOut() {
		RaceRewardLabel.transform.DOLocalMoveX(-1200f, 0.5f, false).OnComplete(MoveRaceRewardTextIn).SetEase(Ease.InSine);
	}

	void OnDestroy() {
		HUDScript.Instance.ShowHUD();
	}
}
