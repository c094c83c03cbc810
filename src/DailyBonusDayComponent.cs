/*
 * Shows one day cell of a seven-day bonus week: a day-number label plus a check or lock icon
 * derived from the user's consecutive-day streak.
 */
using UnityEngine;

public class DailyBonusDayComponent : MonoBehaviour {
	public UILabel Label;
	public GameObject CheckIcon;
	public GameObject LockIcon;

	private void Awake () {
		Hide();
	}

	private void Hide () {
		Label.text = string.Empty;
		CheckIcon.SetActive(false);
		LockIcon.SetActive(false);
	}

	public void Initialize (int dayIndex, int weekIndex) {
		Hide();

		int consecutiveDaysPlayed = UserDataManager.Instance.userData.consecutiveDaysPlayed;
		int remainder = consecutiveDaysPlayed % 7;

		// A remainder of 0, including a zero streak, checks every day; 10 days gives remainder 3,
		// checking days up to 3.
		if (remainder >= dayIndex || remainder == 0) {
			CheckIcon.SetActive(true);
		} else {
			LockIcon.SetActive(true);
		}

		Label.text = iLoc.T(LocalizationKey.DAY, null) + " " + ((7 * weekIndex) + dayIndex);
	}
}
