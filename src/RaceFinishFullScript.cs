/*
 * Shows the post-race results screen. On Start it fills six result rows by finish position,
 * computes the bonus breakdown, credits the bonus cash and counts the total up. The call order in
 * PopulateRaceData matters: CalculateFinishPositions stores the user's finish position that
 * CalculateBonuses reads, and CalculateBonuses builds the _raceBonus that the analytics and
 * leaderboard step reads. For "Warmup Race" missions the combined earnings are submitted as a
 * leaderboard score, and the continue button stays hidden until the submission answers. Continuing
 * then routes by mission type and result to a win screen, a wager buy-back offer, an
 * ad-for-restart offer or the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PhotoFinish.Storage;
using UnityEngine;

public class RaceFinishFullScript : MonoBehaviour
{
	public GameObject referenceResultRow;
	public UILabel Winnings;
	public UILabel Fame;
	public UILabel Finish;
	public UILabel Odds;
    public UILabel Total;
    public UILabel StartLabel;
    public ResultRow ResultRow1;
    public ResultRow ResultRow2;
    public ResultRow ResultRow3;
    public ResultRow ResultRow4;
    public ResultRow ResultRow5;
    public ResultRow ResultRow6;
    public UserResultRowHighlight UserHighlight;
	public MysteryBoxHudComponent MysteryBoxComponent;
    public GameObject HeaderObject;
	public GameObject Scrim;
    public GameObject RightSideContainer;
    public GameObject SubmittingScoreContainer;
    public GameObject ContinueButton;

    public UISprite ContinueButtonIcon;
	
	/// <summary>
	/// Bonus breakdown built by CalculateBonuses. It is null until then, and afterwards it is read
	/// for the cash credit, the count-up target and the leaderboard score.
	/// </summary>
	private RaceType.RaceBonus _raceBonus;
	/// <summary>
	/// Score submitted for "Warmup Race" missions: the wager winnings when the user won, plus the
	/// bonus total.
	/// </summary>
	private long _myLeaderboardScore = 0;
	/// <summary>
	/// Set when a submission starts and cleared only on success, so after a failure the continue
	/// button offers a retry instead of leaving.
	/// </summary>
	private bool _isSubmissionPending = false;
	
	private void Start()
	{
		// Rows and the continue button start hidden. The continue button is shown again by the
		// analytics step for non-stake races, or by the leaderboard callbacks.
		ResultRow1.gameObject.SetActive(false);
		ResultRow2.gameObject.SetActive(false);
		ResultRow3.gameObject.SetActive(false);
		ResultRow4.gameObject.SetActive(false);
		ResultRow5.gameObject.SetActive(false);
		ResultRow6.gameObject.SetActive(false);
		SubmittingScoreContainer.SetActive(false);
		ContinueButton.SetActive(false);

		PopulateRaceData();

      	// The results screen shows the HUD with the add button hidden and the back button
      	// disabled; ExitScreen restores both.
      	HUDScript.Instance.ShowHUD();
        HUDScript.Instance.SetAddButtonVisibility(false);
        HUDScript.Instance.DisableBackButton();

		foreach (var c in HorseManager.Instance.HorseControllers) {
			c.DoPostRaceReactions();
		}

		InGameCameraManager.Instance.SwitchToUserCamera();
	}
	
	private void PopulateRaceData()
	{
		Mission mission = UserDataManager.Instance._activeMission;
		if (UserDataManager.Instance != null && UserDataManager.Instance._activeMission != null) {
			Winnings.text = "0";
			Total.text = "0";

			CalculateFinishPositions();

			CalculateBonuses();
			
			ReportStakesRaceInfoToAnalytics();

			// The bonus total is credited at once, tagged with the mission's region and index
			// (region 2, index 5 gives "R2L5"). The base reward or wager winnings are not added
			// here.
			ResourceManager.Instance.AddCash(_raceBonus.GetTotal(), ResourceManager.Category.RaceBonus, "R" + UserDataManager.Instance._activeMission.region + "L" +  UserDataManager.Instance._activeMission.idx);

			// On a win the Winnings label starts at the mission reward, or at the wager winnings
			// when a positive bet was placed. The total counts up to that amount plus the bonus
			// total, e.g. a 1,000 reward and a 350 bonus count up to 1350. On a loss only the
			// bonus is counted.
			if (DidWin()) {
				uint startReward = mission.reward;

				if (mission.wager != null && mission.wager.BetAmount > 0)
				{
					startReward = mission.GetWagerWinnings();
				}

                // "#,###" inserts group separators, so 12500 shows as "12,500"; a value of zero
                // formats as an empty string.
                Winnings.text = startReward.ToString("#,###");
                StartCoroutine(DoCountUpAnimation((int)startReward + _raceBonus.GetTotal()));
            } else {
                int startWinningsText = 0;
                Winnings.text = startWinningsText.ToString();
                StartCoroutine(DoCountUpAnimation(startWinningsText + _raceBonus.GetTotal()));
            }
		}
	}
	
	private void CalculateFinishPositions()
	{
        Mission mission = UserDataManager.Instance._activeMission;
        HorseController[] controllers = HorseManager.Instance.HorseControllers;
        // Indexed by finish position, so slot 0 stays empty and positions 1 to 6 fill slots 1 to
        // 6.
        Horse[] horseFinishOrder = new Horse[7];

        Horse userHorse = null;
        Transform userHorseTransform = null;

        foreach (HorseController controller in controllers) {
            Horse horse = controller.GetHorse();
            horseFinishOrder[horse.finishPos] = horse;

            // For the user's horse, the row at its finish position is marked and its transform
            // kept for the highlight. Its finish stat and its best full or sprint time, chosen by
            // race length, are updated. mission.userFinishPos is written here for CalculateBonuses
            // to read.
            if (controller.IS_USER_HORSE) {
                GetResultRowForUserHorse(horse).SetIsUserRow();
                userHorseTransform = GetResultRowForUserHorse(horse).transform;
                userHorse = horse;

                horse.UpdateFinishStat(horse.finishPos);
                mission.userFinishPos = horse.finishPos;
				if (UserDataManager.Instance._activeMission.length == RaceType.RaceLength.FULL) {
					horse.UpdateBestFullRaceTimeStat(horse.finishTime);
				} else {
					horse.UpdateBestSprintRaceTimeStat(horse.finishTime);
				}

            }
        }

        // Rows appear staggered: row 1 at 0.5 s and each next row 0.15 s later, so row 6 at 1.25
        // s.
        float delay = 0.5f;
        float inc = 0.15f;
        ResultRow1.SetData(horseFinishOrder[1], 1, UIUtils.GetRaceTimeString(horseFinishOrder[1].finishTime), string.Empty, true, delay);
        delay += inc;
        ResultRow2.SetData(horseFinishOrder[2], 2, UIUtils.GetRaceTimeString(horseFinishOrder[2].finishTime), string.Empty, true, delay);
        delay += inc;
        ResultRow3.SetData(horseFinishOrder[3], 3, UIUtils.GetRaceTimeString(horseFinishOrder[3].finishTime), string.Empty, true, delay);
        delay += inc;
        ResultRow4.SetData(horseFinishOrder[4], 4, UIUtils.GetRaceTimeString(horseFinishOrder[4].finishTime), string.Empty, true, delay);
        delay += inc;
        ResultRow5.SetData(horseFinishOrder[5], 5, UIUtils.GetRaceTimeString(horseFinishOrder[5].finishTime), string.Empty, true, delay);
        delay += inc;
        ResultRow6.SetData(horseFinishOrder[6], 6, UIUtils.GetRaceTimeString(horseFinishOrder[6].finishTime), string.Empty, true, delay);

        UserHighlight.SetData(userHorse.finishPos, userHorseTransform, MysteryBoxComponent);

		// Scrim animation
		float scrimHeight;
		float scrimPosY;
		int scrimImgHeight;
		
		// The scrim's original position and sprite height are recorded. The scrim is then pushed
		// down and shrunk, and both are tweened back to the recorded values after 0.25 s.
		scrimPosY = Scrim.transform.localPosition.y;
		var scrimSprite = Scrim.GetComponent<UISprite>();
		scrimImgHeight = scrimSprite.height;
		
		Scrim.transform.localPosition = new Vector3(Scrim.transform.localPosition.x, Scrim.transform.localPosition.y - 768, Scrim.transform.localPosition.z); // 768 from PostTitle
		scrimSprite.height = 32; // there is a hidden 128 pixels on the top
		
		Scrim.transform.DOLocalMoveY(scrimPosY, 0.33f).SetDelay(0.25f);
		DOTween.To(() => scrimSprite.height, x => scrimSprite.height = x, scrimImgHeight, 0.5f).SetDelay(0.25f);
		
		// Header animation
		Vector3 headerPos = HeaderObject.transform.localPosition;
		// The header and the right-side container are offset 1136 units to the right, then slid
		// back to their recorded x: the header after 0.1 s, the container after 0.5 s.
		HeaderObject.transform.localPosition = new Vector3(headerPos.x + 1136, headerPos.y, headerPos.z);
		HeaderObject.transform.DOLocalMoveX(headerPos.x, 0.5f).SetDelay(0.1f);
		
		// Right side container animation ("Total" and "Submitting Score")
		Vector3 rightSideContainer = RightSideContainer.transform.localPosition;
		RightSideContainer.transform.localPosition = new Vector3(rightSideContainer.x + 1136, rightSideContainer.y, rightSideContainer.z);
		RightSideContainer.transform.DOLocalMoveX(rightSideContainer.x, 0.33f).SetDelay(0.5f);
    }

    /// <summary>
    /// Only "Warmup Race" missions build per-horse stats, log a cash resource event and submit the
    /// leaderboard score; any other mission type simply shows the continue button.
    /// </summary>
    private void ReportStakesRaceInfoToAnalytics() {

        Mission mission = UserDataManager.Instance._activeMission;

		// A win is logged as a Source of the wager's WinAmount, a loss as a Sink of the bet
		// amount.
		GameAnalyticsSDK.GAResourceFlowType flowType = GameAnalyticsSDK.GAResourceFlowType.Sink;
        uint couponsAmount = 0;

        if (mission.type == "Warmup Race") {
            
			OmniataDictionary raceStatsDictionary = new OmniataDictionary();
            raceStatsDictionary.Add("amount_bet", mission.wager.BetAmount.ToString());

			if (DidWin()) {
				couponsAmount = mission.wager.WinAmount;
				flowType = GameAnalyticsSDK.GAResourceFlowType.Source;
			} else {
				couponsAmount = mission.wager.BetAmount;
			}

			// Keys are prefixed "user_horse" for the user and "cpu_horse_1", "cpu_horse_2" and so
			// on for the other horses in controller order, e.g. "cpu_horse_2_speed".
			int cpu_num = 1;
			string horse_prefix = string.Empty;
            foreach (HorseController controller in HorseManager.Instance.HorseControllers) {
                Horse horse = controller.GetHorse();
				if (controller.IS_USER_HORSE) {
					horse_prefix = "user_horse";
				} else {
					horse_prefix = "cpu_horse_" + cpu_num;
					cpu_num += 1;
				}
				
				// The attribute total sums attr1 to attr5, while speed and accel report attr1 and
				// attr2 alone.
				string horseAttribs = (horse.attr1 + horse.attr2 + horse.attr3 + horse.attr4 + horse.attr5).ToString();
				string horseSpeed = horse.attr1.ToString();
				string horseAccel = horse.attr2.ToString();
				string horseFinishPosition = horse.finishPos.ToString();
				string horseFinishTime = horse.finishTime.ToString();
				
				raceStatsDictionary.Add(horse_prefix + "_attribs", horseAttribs);
				raceStatsDictionary.Add(horse_prefix + "_speed", horseSpeed);
				raceStatsDictionary.Add(horse_prefix + "_accel", horseAccel);
				raceStatsDictionary.Add(horse_prefix + "_finishpos", horseFinishPosition);
				raceStatsDictionary.Add(horse_prefix + "_finishtime", horseFinishTime);
            }
			GameAnalyticsSDK.GameAnalytics.NewResourceEvent(flowType, "cash", couponsAmount, ResourceManager.Category.OnlineStakes, "bet:" + mission.wager.BetAmount);

			long overallWinnings = 0;
			if (DidWin()) {
				overallWinnings += UserDataManager.Instance._activeMission.GetWagerWinnings();
			}
			// Example: a won wager paying 2,000 with a bonus total of 400 submits 2400; a loss
			// submits just the bonus.
			_myLeaderboardScore = overallWinnings + _raceBonus.GetTotal();

			ReportEarningsToLeaderboard();

			// With the debug race sim on, the win flag and the per-horse stats are also passed to
			// it.
			if (DebugRaceSimManager.IsEnabled()) {
				DebugRaceSimManager.ReportRaceResult(DidWin(), raceStatsDictionary);
			}
		} else {
			SubmittingScoreContainer.SetActive(false);
			ContinueButton.SetActive(true);
		}
	}

	private void ReportEarningsToLeaderboard()
	{
		// The retry popup names this method by string, so it must keep this name. Each call shows
		// the submitting indicator and hides continue until a callback runs.
		_isSubmissionPending = true;
		SubmittingScoreContainer.SetActive(true);
		ContinueButton.SetActive(false);
		LeaderboardInterface.ReportScore(_myLeaderboardScore, OnReportSuccess, OnReportFail);
	}

	private void OnReportFail(long score)
	{
		// Unity's overloaded == makes this true once the component is destroyed, so a late
		// callback after leaving does nothing. A failure shows continue with a warning icon but
		// leaves _isSubmissionPending set.
		if (this == null) return;
		ContinueButtonIcon.spriteName = "v2_warning";
		SubmittingScoreContainer.SetActive(false);
		ContinueButton.SetActive(true);
	}

	private void OnReportSuccess(Dictionary<LeaderboardInterface.LeaderboardType, LeaderboardInterface.Leaderboard> liveLeaderboards, Dictionary<LeaderboardInterface.LeaderboardType, LeaderboardInterface.Leaderboard> previousLeaderboards)
	{
		// Success clears the pending flag, restores the arrow icon and punches the continue
		// button.
		if (this != null && gameObject != null)
		{
			_isSubmissionPending = false;
			SubmittingScoreContainer.SetActive(false);
			ContinueButton.SetActive(true);
			ContinueButtonIcon.spriteName = "arrow";
			UIUtils.PunchScale(ContinueButton);
		}
	}
	
	/// <summary>
	/// Maps a finish position of 1 to 6 to its row; any other position returns null.
	/// </summary>
	private ResultRow GetResultRowForUserHorse(Horse h) {
		int finishPos = h.finishPos;
		switch (finishPos) {
		case 1:
			return ResultRow1;
		case 2:
			return ResultRow2;
		case 3:
			return ResultRow3;
		case 4:
			return ResultRow4;
		case 5:
			return ResultRow5;
		case 6:
			return ResultRow6;
		default:
			return null;
		}
	}

	private float GetHorseControllerDistance(HorseController controllerOne, HorseController controllerTwo) {
		float dist = 1;

		if (controllerOne != null && controllerTwo != null) {
			dist = Vector3.Distance(controllerOne.transform.position, controllerTwo.transform.position);
		}

		return dist;
	}

	/// <summary>
	/// Computes the fame, start, finish and odds bonuses and shows them in their labels. It also
	/// sets the wager part, stores everything in _raceBonus, and tracks a win or lose event unless
	/// the debug race sim is on.
	/// </summary>
	private void CalculateBonuses()
	{
		_raceBonus = new RaceType.RaceBonus ();

		// Integer math runs left to right: 25 missions in region 2 gives 25 / 2 = 12, times a
		// random 10 to 19 (int Random.Range excludes the upper bound), so 120 to 228.
		int fame = UserDataManager.Instance.userData.totalMissions / RegionDataManager.Instance.CUR_REGION * Random.Range(10, 20);

		// Start bonus by start result: good 50, great 250, perfect 500 plus an achievement,
		// anything else 0.
		int start = 0;
		if (Helpers.instance._raceStartResult == Helpers.RaceStartResult.GOOD) {
			start = 50;
		} else if (Helpers.instance._raceStartResult == Helpers.RaceStartResult.GREAT) {
			start = 250;
		} else if (Helpers.instance._raceStartResult == Helpers.RaceStartResult.PERFECT) {
			AchievementManager.Instance.SetAchievementComplete("ach_perfect_start");
			start = 500;
		}

		int finish = 0;
		GameObject goUserHorseContainer = GameObject.Find("UserHorseContainer");
		if (goUserHorseContainer != null) {
			var hc = goUserHorseContainer.GetComponent<HorseController>();
			if (hc != null) {
				// The finish bonus falls as _physics_cur_finish rises; the value is clamped to
				// 0..1 and truncated, so 0.4 gives (1 - 0.4) * 150 = 90.
				finish = (int)((1f - Mathf.Clamp(hc._physics_cur_finish, 0,1f)) * 150);
			}
		}

		// On a win, odds is the largest amount by which any other horse's attr1 to attr4 sum beats
		// the user's, times 25 and floored. For example, a user sum of 200 against 210 and 205
		// gives 10 * 25 = 250. Odds stays 0 if no horse beats the user.
		uint odds = 0;
		if (DidWin()) {
			float customAttr = 0;
			float horseAttr = 0;
			float diffAttr = 0;
			HorseController[] hcs = HorseManager.Instance.HorseControllers;
			foreach (HorseController hc in hcs) {
				Horse horse = hc.GetHorse();
				if (horse != null) {
					if (hc.IS_USER_HORSE) {
						customAttr += horse.attr1 + horse.attr2 + horse.attr3 + horse.attr4;
					}
				}
			}
			foreach (HorseController hc in hcs) {
				Horse horse = hc.GetHorse();
				if (horse != null) {
					if (!hc.IS_USER_HORSE) {
						horseAttr = horse.attr1 + horse.attr2 + horse.attr3 + horse.attr4;
						if (customAttr < horseAttr && (horseAttr - customAttr) > diffAttr) {
							diffAttr = horseAttr - customAttr;
						}
					}
				}
			}

			odds += (uint)Mathf.FloorToInt(diffAttr * 25f);
		}

		Mission mission = UserDataManager.Instance._activeMission;

		// On a loss where a wager exists but its bet is zero, odds is replaced by part of the
		// wager's WinAmount: a third for 3rd place, half for 2nd, a quarter otherwise. This uses
		// integer division, so 1000 in 3rd gives 333.
		if (!DidWin() && mission.wager != null && mission.wager.BetAmount == 0) {
			if (mission.userFinishPos == 3) {
				odds = mission.wager.WinAmount / 3;
			} else if (mission.userFinishPos == 2) {
				odds = mission.wager.WinAmount / 2;
			} else {
				odds = mission.wager.WinAmount / 4;
			}
		}

        SetBonusText(Finish, finish);
        SetBonusText(Fame, fame);
        SetBonusText(StartLabel, start);
        SetBonusText(Odds, (int)odds);

		_raceBonus.Fame = fame;
		_raceBonus.Start = start;
		_raceBonus.Odds = (int)odds;
		_raceBonus.Finish = finish;

		// The wager part counts only on a win.
		TTEventNames.RaceAction raceAction;
		if (DidWin()) {
			raceAction = TTEventNames.RaceAction.Win;
			_raceBonus.Wager = mission.GetWagerWinnings();
		} else {
			raceAction = TTEventNames.RaceAction.Lose;
			_raceBonus.Wager = 0;
		}

		if (!DebugRaceSimManager.IsEnabled()) {
			TTAnalyticsManager.Instance.TrackRaceEvent(raceAction, _raceBonus, mission.wager, DidWin());
		}



	}

    /// <summary>
    /// "{0:n0}" shows the number with group separators and no decimals, e.g. 1500 as "1,500"; a
    /// null label is skipped.
    /// </summary>
    private void SetBonusText(UILabel lbl, int num) {
        if (lbl != null) {
            lbl.text = string.Empty + string.Format("{0:n0}", num);
        }
    }

    /// <summary>
    /// Waits 1.5 s, then counts Total from 0 to the target over 3.2 s with the count-up sound.
    /// After 2 s more it punches the label if the screen still exists.
    /// </summary>
    private IEnumerator DoCountUpAnimation(int total)
    {
		yield return new WaitForSeconds(1.5f);
        AudioManager.instance.PlayCountupSound();
        ScreenManager.Instance.AnimateText(Total, 0, total, 3.2f, 0.1f);

      	yield return new WaitForSeconds(2f);
		if (this != null) {
			UIUtils.PunchScale(Total.gameObject);
		}
	}
	
	/// <summary>
	/// Returns false when there is no active mission.
	/// </summary>
	private bool DidWin() {
		return UserDataManager.Instance._activeMission != null && UserDataManager.Instance._activeMission.isCompleted;
	}

	/// <summary>
	/// If a score submission has not yet succeeded, shows a popup offering to retry it or exit.
	/// Otherwise continues after 0.3 s so the button punch can play; DelayedContinue is invoked by
	/// name and must keep that name.
	/// </summary>
	void OnContinueClicked(GameObject btn) {
        if (AudioManager.instance != null)
            AudioManager.instance.PlayButtonSound();
        
		UIUtils.PunchScale(btn);
		
		if (_isSubmissionPending)
		{
			PopupButton popupTryAgain = new PopupButton("TRY AGAIN", gameObject, "ReportEarningsToLeaderboard");
			PopupButton popupExitRace = new PopupButton(LocalizationKey.EXIT_RACE, gameObject, "DelayedContinue");
			ScreenManager.Instance.CreatePopup(iLoc.T(LocalizationKey.RACE_RESULTS), iLoc.T("lblScoreSubmitFail"), false, popupTryAgain, popupExitRace);
		}
		else
		{
			Invoke("DelayedContinue", 0.3f);
		}
    }

    private void DelayedContinue()
    {
        PersistentData.SetDirty(true); // hack to force data to be saved on next save attempt

        Mission mission = UserDataManager.Instance._activeMission;
		bool didWin = mission.isCompleted;
		
		// A won "Major Event" goes to the major-win screen; a won "Championship" switches to the
		// broadcast camera first.
		if (mission.type == "Major Event" && didWin)
		{
			ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAJORWIN, "TWEEN_NONE", true);
		}
		else if(mission.type == "Championship" && didWin)
		{
            InGameCameraManager.Instance.SwitchToBroadcastCamera(true);
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAJORWIN, "TWEEN_NONE", true);
		}
		else if (mission.type == "Warmup Race")
		{
			// A lost stake race with a positive bet offers a buy-back while today's count, kept in
			// PlayerPrefs, is below the daily allowance; otherwise it goes to the leaderboard.
			int numBuyBacks = PlayerPrefs.GetInt(PlayerPrefKeys.NumWagerBuybacksToday, 0);
			int allowedRewards = TTRuntime.Instance.Variables.wagerBuyBackTimesPerDay;
			if (!didWin && mission.wager.BetAmount > 0 && numBuyBacks < allowedRewards)
			{
				ScreenManager.Instance.CreateOnlineStakesInsurancePopup(GetBuyBackAmount(), OnWagerVideoSuccess, ExitToLeaderboard);
			}
			else
			{
				ExitToLeaderboard();
			}
		}
		else if (!UserDataManager.Instance._activeMission.isCompleted && UserDataManager.Instance._activeMission.type != "Warmup Race")
		{
			// Any other loss offers an ad in exchange for a restart, while wins of other types
			// exit to the main menu.
			PopupButton bBuy = new PopupButton("YES!", gameObject, "BeginAdFlow");
			PopupButton bClose =  new PopupButton(LocalizationKey.NO_THANKS, gameObject, "ExitScreen");
			ScreenManager.Instance.CreatePopup(iLoc.T("TRY AGAIN?"), iLoc.T("popupWatchAdAfterLoss"), false, bBuy, bClose);
		}
		else
		{
			ExitScreen();
		}
	}
	
	/// <summary>
	/// Runs when the buy-back is granted: it increments the stored count, credits the buy-back
	/// amount and goes to the leaderboard.
	/// </summary>
	public void OnWagerVideoSuccess()
	{
		int numBuyBacks = PlayerPrefs.GetInt(PlayerPrefKeys.NumWagerBuybacksToday, 0);
		numBuyBacks++;
		PlayerPrefs.SetInt(PlayerPrefKeys.NumWagerBuybacksToday, numBuyBacks);
		
		ResourceManager.Instance.AddCash(GetBuyBackAmount(), ResourceManager.Category.ADS, "getwagerback");
		ExitToLeaderboard();
	}
	
	public void BeginAdFlow()
	{
		// The result goes to OnVideoComplete: success offers a restart through RestartRace, while
		// failure offers another try or exit.
		AdManager.Instance.ShowVideoAd("LosingPopup", 0, 0, OnVideoComplete);
	}
	
	public void OnVideoComplete(bool success) {
		if (success) {
			PopupButton btnStart = new PopupButton(LocalizationKey.READY, gameObject, "RestartRace");
			ScreenManager.Instance.CreateFTUEPopup(LocalizationKey.TIME_TO_RACE, iLoc.T("popupWatchAdComplete"), btnStart);
		}
		else
		{
			PopupButton btnTryAgain = new PopupButton("TRY AGAIN?", gameObject, "BeginAdFlow");
			PopupButton btnClose =  new PopupButton(LocalizationKey.NO_THANKS, gameObject, "ExitScreen");
			ScreenManager.Instance.CreatePopup(iLoc.T(LocalizationKey.VIDEO_INCOMPLETE), iLoc.T("popupWatchAdIncomplete"), false, btnTryAgain, btnClose);
		}
	}

    public void RestartRace() {
        // A restart reloads the "Gameplay" scene through the loading screen.
        TTAnalyticsManager.Instance.TrackRaceEvent(TTEventNames.RaceAction.Restart, null, null, true);
        Helpers.instance.SCENE_TO_LOAD = "Gameplay";
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_LOADING, ScreenTweens.NONE);
    }

	private void ExitToLeaderboard()
	{
		InGameFlowManager.Instance.Finish(Screens.SCREEN_ONLINE_STAKES_LEADERBOARD);
	}

    /// <summary>
    /// Undoes the HUD changes made in Start and makes the main menu the screen to return to.
    /// </summary>
    public void ExitScreen() {
        UserHighlight.HideCrowns();
        InGameFlowManager.Instance.Finish(string.Empty);
        HUDScript.Instance.SetAddButtonVisibility(true);
        ScreenManager.Instance.ResetLastScreen(Screens.SCREEN_MAINMENU);
        HUDScript.Instance.EnableBackButton();
    }

	/// <summary>
	/// Bet times the buy-back percentage, floored, then clamped to 0..cap. For example, a 1,000 bet
	/// at 0.5 with a cap of 300 gives 500, clamped to 300.
	/// </summary>
	private int GetBuyBackAmount()
	{
		int buyBackAmount = Mathf.FloorToInt(UserDataManager.Instance._activeMission.wager.BetAmount * TTRuntime.Instance.Variables.wagerBuyBackPercentage);
		buyBackAmount = Mathf.Clamp(buyBackAmount, 0, TTRuntime.Instance.Variables.wagerBuyBackCap);
		
		return buyBackAmount;
	}
}
