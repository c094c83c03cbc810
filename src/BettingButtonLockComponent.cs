/*
 * Shows a countdown on the betting lock until the all-in cooldown saved in PlayerPrefs runs out,
 * then hides itself. Init must be called to load the expiry; Update refreshes the label only once
 * per second.
 */
using UnityEngine;
using System;

public class BettingButtonLockComponent : MonoBehaviour {

	public UILabel TimerLabel;

	bool _isActive = false;
	TTDateTime _cooldownExpiration;
	TimeSpan _expireSpan;

	/// <summary>
	/// Starts at 1 so the first active Update refreshes the label at once.
	/// </summary>
	float _elapsed = 1.0f;

	// Use this for initialization
	void Awake () {
	
	}

	// Update is called once per frame
	void Update () {
		if (_isActive) {
			_elapsed += Time.deltaTime;
			if (_elapsed >= 1.0f) {
				_elapsed = 0.0f;
				_expireSpan = _cooldownExpiration - TTDateTime.Now;
				if (_expireSpan.TotalSeconds > 0) {
					TimerLabel.text = UIUtils.GetTimeStringFromSecs(_expireSpan.TotalSeconds);
				}
				else {
					this.gameObject.SetActive(false);
				}
			}
		}
	}

	public void Init() {
		TTDateTime oldTime = TTDateTime.Now.AddMinutes(-1);
		// A missing key falls back to one minute ago, so the lock stays hidden.
		TTDateTime.TryParse(PlayerPrefs.GetString(PlayerPrefKeys.AllInCooldownTime, oldTime.ToString()), out oldTime);
		_cooldownExpiration = oldTime;

		if (_cooldownExpiration > TTDateTime.Now) {
			_isActive = true;
			this.gameObject.SetActive(true);
		}
		else {
			_isActive = false;
			this.gameObject.SetActive(false);
		}
	}
	
}
