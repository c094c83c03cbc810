/*
 * Shows the win or loss result after a race and records it for analytics and difficulty tuning. It
 * queues at most one follow-up prompt, then moves the in-game flow to PostRace after two seconds.
 */
using UnityEngine;
using System.Collections;

public class RaceFinishBriefScript : MonoBehaviour
{
	public UILabel ResultLabel;

	// Use this for initialization
	void Start ()
	{
		int numStarts = UserHorseManager.GetActiveHorse().stats.starts;
		// The checks run in order, so a start count divisible by several intervals queues only the
		// first match; zero starts also count as divisible and queue the interstitial.
		if (numStarts % Tunables.MISSIONS_BETWEEN_ADS == 0)
		{
			Helpers.instance.QUEUE_INTERSTITIAL = true;
		}
		else if (numStarts % Tunables.MISSIONS_BETWEEN_RATE_POPUP == 0)
		{
			Helpers.instance.QUEUE_RATE_POPUP = true;
		}
		else if (numStarts % Tunables.MISSIONS_BETWEEN_INVITE_FRIENDS == 0)
		{
            Helpers.instance.QUEUE_INVITE_FRIENDS = true;
		}

		if (UserDataManager.Instance != null)
		{
			bool isWarmupRace = false;
			if (UserDataManager.Instance._activeMission.type == "Warmup Race")
			{
				isWarmupRace = true;
			}
			if (UserDataManager.Instance._activeMission.isCompleted)
			{
				// The analytics code is read here, before CompleteActiveMission runs below.
				TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Race, "win", UserDataManager.Instance.GetAnalyticsCodeForActiveMission());
				FTUEManager.Instance.BumpDynamicDifficulty(isWarmupRace);
				ResultLabel.text = iLoc.T("YOU WON!");
				UserDataManager.Instance.CompleteActiveMission();
				AudioManager.instance.PlayWinStinger();
			}
			else
			{
				TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Race, "lose", UserDataManager.Instance.GetAnalyticsCodeForActiveMission());
				ResultLabel.text = iLoc.T("YOU LOST!");
				AudioManager.instance.PlayLoseStinger();
				FTUEManager.Instance.ResetDynamicDifficulty(isWarmupRace);
			}
		}

		UIUtils.PunchScale(ResultLabel.gameObject);

		StartCoroutine(ExitSoon());
	}

	IEnumerator ExitSoon()
	{
		// WaitForSeconds uses scaled time, so a time scale of zero would keep the result on
		// screen.
		yield return new WaitForSeconds(2);
		InGameFlowManager.Instance.SetState(InGameFlowManager.FlowState.PostRace);
	}
}
