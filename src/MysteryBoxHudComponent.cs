/*
 * Drives a HUD widget for a crown-earned mystery box: a crown segment bar, a cooldown timer and a
 * claim button. While visible, Update polls the manager about once a second to write the countdown
 * label. When the countdown reaches zero, Update calls BoxRefresh once to switch to the ready
 * visuals. In the ready state with AllowClicking, reaching MAX_CROWNS starts a looping scale pulse
 * and sets _isClaiming. The click handler reads _isClaiming to open either the box popup or the
 * speedup popup.
 */
using UnityEngine;
using DG.Tweening;

public class MysteryBoxHudComponent : MonoBehaviour {

	[Header("Mystery Box")]
	public SegmentBar MysteryBoxBar;
	public UISprite MysteryBoxSprite;
	
	[Header("Misc States")]
	public GameObject ClaimButton;
	public GameObject CooldownObj;
	public WaitTimer WaitTimerClock;
	public UILabel CooldownLabel;	
	public bool AllowClicking;

	private bool _isVisible = true;
	/// <summary>
	/// Starts at 1 so the first visible Update already passes the one-second threshold and fills
	/// the label at once.
	/// </summary>
	private float _elapsed = 1f;
	private bool _isClaiming = false;
	/// <summary>
	/// Stops BoxRefresh from running every second once the countdown is zero; BoxRefresh clears it
	/// whenever it sees a cooldown again.
	/// </summary>
	private bool _didLiveRefresh = false;

	public void SetIsVisible(bool isVisible) {
		_isVisible = isVisible;
	}

	void Awake() {
		ClaimButton.SetActive(false);
		MysteryBoxBar.SetActiveSegments(0, false);
		CooldownObj.SetActive(true);
	}

	public void BoxRefresh() {
		if (MysteryBoxManager.Instance != null && MysteryBoxManager.Instance.GetSecondsUntilCrownBoxAvailable() > 0) {
			if (WaitTimerClock != null) {
				WaitTimerClock.gameObject.SetActive(true);

				if (AllowClicking) {
					WaitTimerClock.PlayStaticTimer();
				}
			}
			if (CooldownObj != null) {
				CooldownObj.SetActive(true);
			}
			if (ClaimButton != null) {
				ClaimButton.SetActive(false);
			}
			if (MysteryBoxSprite != null && MysteryBoxSprite.transform != null) {
				MysteryBoxSprite.color = new Color(0.4f, 0.4f, 0.4f);
				DOTween.Kill(MysteryBoxSprite.transform);
			}

			_didLiveRefresh = false;
			
		} else {					
			if (WaitTimerClock != null) {
				WaitTimerClock.gameObject.SetActive(false);
			}
			if (CooldownObj != null) {
				CooldownObj.SetActive(false);
			}

			if (MysteryBoxSprite != null && MysteryBoxSprite.transform != null) {
				MysteryBoxSprite.color = Color.white;
			}

			if (AllowClicking) {
				int curCrowns = UserDataManager.Instance.userData.raceCrowns;

				// Update bars
				if (MysteryBoxBar != null) {
					MysteryBoxBar.SetActiveSegments(curCrowns);
				}

				if (curCrowns >= MysteryBoxManager.MAX_CROWNS) {					
					ClaimButton.SetActive(true);

					// start bobbing					
					if (!_isClaiming) {
						_isClaiming = true;
						if (MysteryBoxSprite != null && MysteryBoxSprite.transform != null) {
							// With -1 loops and Yoyo, the sprite scales between its current size
							// and 1.05 every half second until the tween is killed.
							MysteryBoxSprite.transform.DOScale(Vector3.one * 1.05f, 0.5f).SetLoops(-1, LoopType.Yoyo);
						}
					}
					
				} else {
					_isClaiming = false;
					if (MysteryBoxSprite != null && MysteryBoxSprite.transform != null) {
						DOTween.Kill(MysteryBoxSprite.transform);
						MysteryBoxSprite.transform.localScale = Vector3.one;
					}
					
				}
			}
		}
	}	

	void Update () {
		if (_isVisible) {
			_elapsed += Time.deltaTime;

			if (this != null && gameObject != null && _elapsed > 1f) {
				_elapsed = 0f;
				int secsTillReady =  MysteryBoxManager.Instance.GetSecondsUntilCrownBoxAvailable();				

				if (secsTillReady > 0) {
					if (!AllowClicking) {
						CooldownLabel.text = iLoc.T("availableIn", new iLocHash("time", UIUtils.GetTimeStringFromSecs(secsTillReady)));
					} else {
						CooldownLabel.text = UIUtils.GetTimeStringFromSecs(secsTillReady);
					}
					
				} else {

					// after the timer hits 0, we need to refresh again for the switch to the claim state
					if (!_didLiveRefresh) {
						_didLiveRefresh = true;
						BoxRefresh();
					}

				}
			}			
		}
	}

	public void OnMysteryBoxHudClicked() {
		if (AllowClicking) {			
			// Requires both the pulse flag and a fresh cooldown check, so a ready state that is
			// out of date falls through to the speedup popup.
			if (_isClaiming && MysteryBoxManager.Instance.GetSecondsUntilCrownBoxAvailable() <= 0) {				
				_isClaiming = false;

				MysteryBox newBox = MysteryBoxManager.Instance.GetBoxFromClass(MysteryBoxManager.Instance.GetHudMysteryBoxLevel());
				newBox.IsCrownBox = true;								
				ScreenManager.Instance.CreateMysteryBoxPopup(newBox);				

			} else {
				ScreenManager.Instance.CreateMysteryBoxSpeedupPopup();
			}
		}
	}
}
