/*
 * Runs the foal home screen: training buttons, a popup for the chosen activity, a timer bar
 * counting down to adulthood, and a finalize button once the foal is ready. Awake sets up the view
 * and subscribes to the training-finished and training-claimed events, and both handlers hide the
 * popup and rerun the readiness check. That check fetches the foal again, waits two end-of-frame
 * points, then shows the finalize button or starts the countdown coroutine. The two share
 * _isCountingDown, and a new countdown starts only while that flag is false. The popup's begin and
 * speedup handlers act on _curActivity, so a training-button click must set it first.
 */
using DG.Tweening;
using PhotoFinish;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoalHomeScreenScript : MonoBehaviour
{
	[Header("Poppit")]
	public GameObject PoppitContainer;
	public GameObject Poppit;
	public Transform PoppitBackingArrow;
	public UILabel PoppitTitle;
	public UILabel PoppitSubtitle;
	public UILabel PoppitAttributeLabel;
	public GameObject StartTrainingButton;
	public UILabel TrainingButtonTimeLabel;
	public GameObject SpeedUpButton;
	public UILabel SpeedUpButtonCostLabel;

	[Header("Training")]
	public TrainingButton[] TrainingButtons;

	public UILabel TimeRemainingLeftLabel;
	public UILabel TimeRemainingRightLabel;
	public UISprite TimeRemainingStatusIcon;
	public Transform LeftMostPoint;
	public Transform RightMostPoint;
	public GameObject Flag;
	public GameObject TimeDot;
	public UILabel MaxPointsLabel;
	public UILabel MaxPointsLabelRight;
	public GameObject InfoPanel;
	public GameObject TimerBarContainer;
	public GameObject AdSpeedupButton;
	public UISprite AdSpeedupButtonBacking;

	[Header("Finalize")]
	public GameObject FinalizeButton;
	
	/// <summary>
	/// Set by the last training-button click from the clicked button's Id, and null if no activity
	/// matched; the begin, speedup and targeted-offer code all read it.
	/// </summary>
	private TrainingActivity _curActivity;
	private Horse _curfoal;
	/// <summary>
	/// OptimizedCountdown loops while this holds, and RaceConditionAdultCheck starts a new
	/// countdown only when it is false and clears it for a ready foal.
	/// </summary>
	private bool _isCountingDown = false;
	public GameObject ScrollViewContainer;

	// Use this for initialization
	void Awake ()
	{
		Initialize();
		ScreenManager.Instance.ResetLastScreen(Screens.SCREEN_MAINMENU);
		// These are static events on FoalTrainingManager, so OnDestroy removes the same two
		// handlers to keep the manager from calling into a destroyed screen.
		FoalTrainingManager.OnFoalTrainingFinished += OnFoalTrainingFinished;
		FoalTrainingManager.OnFoalTrainingClaimed += OnFoalTrainingClaimed;
	}

	void Initialize()
	{
		// May be null when the user has no foal; RaceConditionAdultCheck fetches it again on every
		// readiness check.
		_curfoal = UserHorseManager.GetFoalIfExists();
		PoppitContainer.SetActive(false);
		CheckIfReadyForAdult();
		AnimateTimerDot();
		ScreenManager.Instance.SetBackgroundVisibility(false);
		BarnHelpers.Instance.EnableBreedingCamera();

		if (TTRuntime.Instance.Variables.enableAdsForFoalToAdult)
		{
			AdSpeedupButton.SetActive(true);
			// PULSE READY TO RACE BUTTON
			float redStart = 0f;
			float redEnd = 0.3f;
			// Yoyo-loops redStart between 0 and 0.3 every 1.5 s with no end (-1 loops), tinting
			// the backing from black to dark red at 0.6 alpha; SetTarget lets OnDestroy kill it
			// through DOKill on the backing.
			DOTween.To(() => redStart, x => redStart = x, redEnd, 1.5f)
				.SetLoops(-1, LoopType.Yoyo)
				.OnUpdate(() =>
				{
					AdSpeedupButtonBacking.color = new Color(redStart, 0f, 0f, 0.6f);
				}).SetTarget(AdSpeedupButtonBacking);
		}
		else
		{
			AdSpeedupButton.SetActive(false);
		}
	}

	void AnimateTimerDot()
	{
		TimeDot.transform.localPosition = LeftMostPoint.transform.localPosition;
		// Because of SetSpeedBased the value passed as duration acts as a speed: the distance
		// divided by 5. End points at x=-200 and x=200 give 80 units per second, so each sweep
		// takes 5 s whatever the bar's width.
		float time = Mathf.Abs((LeftMostPoint.transform.localPosition.x - RightMostPoint.transform.localPosition.x) / 5);
		// OnComplete calls this method again, which snaps the dot back to the left end, so the
		// sweep repeats indefinitely and the flag is punched at the start of each sweep.
		TimeDot.transform.DOLocalMoveX(RightMostPoint.transform.localPosition.x, time, false).OnComplete(()=>
		{
			AnimateTimerDot();
		}).SetEase(Ease.InExpo).SetSpeedBased();

		Flag.transform.DOPunchScale(Vector3.one * 0.15f, 0.5f, 10, 1.0f);
	}

	void PulseFlag()
	{
		
	}

	void OnFoalTrainingFinished(TrainingActivity activity)
	{
		PoppitContainer.SetActive(false);
		CheckIfReadyForAdult();
	}

	void OnFoalTrainingClaimed(TrainingActivity activity)
	{
		PoppitContainer.SetActive(false);
		CheckIfReadyForAdult();

		// Claiming the training07 activity also opens a popup whose OKAY button names
		// OnGoToMagazine as the method to call on this object.
		if (activity.TrainingId == "training07")
		{
			PopupButton yesPB = new PopupButton("OKAY", base.gameObject, "OnGoToMagazine");
			ScreenManager.Instance.CreateFTUEPopup(iLoc.T("lblSpecialOffer"), iLoc.T("lblMagazineCover"), yesPB);
		}
	}

	void OnGoToMagazine()
	{
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAGAZINECOVER, "TWEEN_NONE", true);
	}

	IEnumerator OptimizedCountdown()
	{
		// The born date is read once and stays fixed for the loop, while the total grow-up span is
		// recomputed from it on each tick.
		TTDateTime bornDate = _curfoal.bornDate;
		TimerBarContainer.SetActive(false);
		
		while(_isCountingDown)
		{
			if(_curfoal != null)
			{
				TimerBarContainer.SetActive(true);
				TimeSpan timeTilAdult = _curfoal.adultDate - TTDateTime.Now;
				TimeSpan totalGrowUpSpan = _curfoal.adultDate - bornDate;

				// Points still missing from the maxima: maxima summing to 400 with attributes
				// summing to 250 shows 150.
				float totalPointsPossible = _curfoal.maxAttr1 + _curfoal.maxAttr2 + _curfoal.maxAttr3 + _curfoal.maxAttr4;
				float totalPoints = _curfoal.attr1 + _curfoal.attr2 + _curfoal.attr3 + _curfoal.attr4;
				float pts = totalPointsPossible - totalPoints;

				// The text goes on the left panel once less than half the grow-up time remains and
				// on the right before that. With a 10-hour span, 4 hours left uses the left panel
				// and 6 hours left uses the right; the ad button moves to the same side at x=-116
				// or x=116.
				if(timeTilAdult.TotalSeconds < (totalGrowUpSpan.TotalSeconds / 2))
				{
					TimeRemainingLeftLabel.text = iLoc.T("lblReadyToRaceInTime", new iLocHash(new string[] { "time", UIUtils.GetLongerTimeStringFromSecs(timeTilAdult.TotalSeconds) }));
					MaxPointsLabel.text = iLoc.T("lblTrainingFromMax", new iLocHash(new string[] { "points", pts.ToString("N0") }));
					TimeRemainingRightLabel.text = string.Empty;
					MaxPointsLabelRight.text = string.Empty;
					if(TTRuntime.Instance.Variables.enableAdsForFoalToAdult)
					{
						// set speedup position to left panel
						TTUtils.SetLocalPosX(AdSpeedupButton.transform, -116f);
					}
				}
				else
				{
					TimeRemainingRightLabel.text = iLoc.T("lblReadyToRaceInTime", new iLocHash(new string[] { "time", UIUtils.GetLongerTimeStringFromSecs(timeTilAdult.TotalSeconds) }));
					MaxPointsLabelRight.text = iLoc.T("lblTrainingFromMax", new iLocHash(new string[] { "points", pts.ToString("N0") }));
					TimeRemainingLeftLabel.text = string.Empty;
					MaxPointsLabel.text = string.Empty;
					if(TTRuntime.Instance.Variables.enableAdsForFoalToAdult)
					{
						// set speedup position to right panel
						TTUtils.SetLocalPosX(AdSpeedupButton.transform, 116f);
					}
				}

				// The out parameter overwrites timeTilAdult, so the end test below uses the
				// manager's value. The 0..1 fraction is mapped onto the x range between the two
				// end points to place the status icon.
				double pctToDone = FoalManager.Instance.GetPercentageTilAdulthood(out timeTilAdult);
				float xPos = TTUtils.MapRange((float)pctToDone, 0, 1.0f, LeftMostPoint.localPosition.x, RightMostPoint.localPosition.x);

				TimeRemainingStatusIcon.transform.localPosition = new Vector3(xPos, 0, 0);

				// Once the adult date has passed, the loop still waits one more tick and then
				// exits to the cleanup below.
				if(timeTilAdult.TotalSeconds < 0)
				{
					_isCountingDown = false;
				}

				// The wait sits only in the non-null branch; with no foal the flag drops and the
				// loop exits without waiting.
				yield return new WaitForSeconds(0.9f);
			}
			else
			{
				_isCountingDown = false;
			}
		}

		// The loop exits only with the flag false, so when the coroutine finishes normally it
		// clears the labels, hides the bar and reruns the readiness check, which then shows the
		// finalize button for a foal past its adult date.
		if(!_isCountingDown)
		{
			TimeRemainingLeftLabel.text = string.Empty;
			TimeRemainingRightLabel.text = string.Empty;
			TimerBarContainer.SetActive(false);
			CheckIfReadyForAdult();
		}
	}

	// there is a race condition with other code paths on calling this. Just lazily alter our flow to just
	// ensure the plumbing is in a good state.
	void CheckIfReadyForAdult()
	{
		// Each call starts its own coroutine, so several checks can be pending at once, each
		// fetching the foal afresh.
		StartCoroutine(RaceConditionAdultCheck());
	}

	IEnumerator RaceConditionAdultCheck()
	{
		_curfoal = UserHorseManager.GetFoalIfExists();

		// The foal is fetched before these waits, but its attributes and adult date are read after
		// them, once other code has had two frame ends to change it.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if(_curfoal != null)
		{
			bool isReadyToBeAdult = false;

			// A foal is ready when every attribute has reached its maximum, or failing that, when
			// its adult date has passed.
			if(_curfoal.attr1 >= _curfoal.maxAttr1 && _curfoal.attr2 >= _curfoal.maxAttr2 && _curfoal.attr3 >= _curfoal.maxAttr3 && _curfoal.attr4 >= _curfoal.maxAttr4)
			{
				isReadyToBeAdult = true;	
			}
			else
			{
				TimeSpan timeTilAdult = _curfoal.adultDate - TTDateTime.Now;
				isReadyToBeAdult = (timeTilAdult.TotalSeconds < 0);
			}

			foreach(TrainingButton btn in TrainingButtons)
			{
				btn.gameObject.SetActive(!isReadyToBeAdult);
			}
			ScrollViewContainer.SetActive(!isReadyToBeAdult);

			InfoPanel.SetActive(!isReadyToBeAdult);
			FinalizeButton.SetActive(isReadyToBeAdult);

			// The else branch covers both a ready foal and a countdown that is already flagged as
			// running.
			if(!isReadyToBeAdult && (!_isCountingDown))
			{
				_isCountingDown = true;
				StartCoroutine(OptimizedCountdown());
			}
			else
			{
				// a foal that is ready also ends a running countdown, which would show the timer again
				_isCountingDown = !isReadyToBeAdult;
				TimeRemainingLeftLabel.text = string.Empty;
				TimeRemainingRightLabel.text = string.Empty;
				TimerBarContainer.SetActive(false);
			}
		}
	}

	public void OnTrainingButtonClicked(GameObject btn)
	{
		if(AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}

		// The clicked object must carry a TrainingButton, whose Id selects the activity.
		TrainingButton trainingButton = btn.GetComponent<TrainingButton>();

		_curActivity = FoalTrainingManager.GetActivityFromId(trainingButton.Id);
		if(_curActivity != null)
		{
			// training08 is the speed-up-to-adult entry and is tested before the state, so its
			// popup always offers an instant speedup priced by the time left until the adult date.
			if(_curActivity.TrainingId == "training08")
			{
				// speedup to grownup
				PoppitTitle.text = iLoc.T(_curActivity.TrainingLocTitle);
				TrainingButtonTimeLabel.text = iLoc.T("INSTANT");
				StartTrainingButton.SetActive(false);
				SpeedUpButton.SetActive(true);

				TimeSpan span = _curfoal.adultDate - TTDateTime.Now;
				SpeedUpButtonCostLabel.text = TTIAPManager.GetPremiumCostFromTimeSpan(span).ToString();
				PoppitSubtitle.text = iLoc.T("foalTrainSpeedupTraining");
				PoppitAttributeLabel.text = iLoc.T("MAXIMUM");
				
				PoppitContainer.SetActive(true);
				// The scale is reset to one before each punch, so each opening starts the punch
				// from normal size.
				Poppit.gameObject.transform.localScale = Vector3.one;
				UIUtils.PunchScale(Poppit.gameObject, new Vector3(0.05f, 0.05f, 0.05f), 0.1f);
			}
			else if(_curActivity.TrainingState == TrainingActivity.State.NotStarted)
			{
				PoppitTitle.text = iLoc.T(_curActivity.TrainingLocTitle);
				TrainingButtonTimeLabel.text = UIUtils.GetTimeStringFromSecs(_curActivity.TrainingTimeSecs);
				StartTrainingButton.SetActive(true);
				SpeedUpButton.SetActive(false);
				PoppitSubtitle.text = iLoc.T("foalTrainInfo");
				PoppitAttributeLabel.text = BuildExpectedRewardString(_curActivity.TrainingRewardTotal);
				
				PoppitContainer.SetActive(true);
				Poppit.gameObject.transform.localScale = Vector3.one;
				UIUtils.PunchScale(Poppit.gameObject, new Vector3(0.05f, 0.05f, 0.05f), 0.1f);
			}
			else if(_curActivity.TrainingState == TrainingActivity.State.Complete)
			{
				// boost
				ShowRatingsBoostAfterTraining(_curActivity.TrainingRewards);
				FoalTrainingManager.Instance.ClaimRewards(_curActivity);
			}
			else if(_curActivity.TrainingState == TrainingActivity.State.InProgress)
			{
				PoppitTitle.text = iLoc.T(_curActivity.TrainingLocTitle);
				StartTrainingButton.SetActive(false);
				SpeedUpButton.SetActive(true);
				SpeedUpButtonCostLabel.text = TTIAPManager.GetPremiumCostFromTimeSpan(_curActivity.TimeUntilCompletion).ToString();
				PoppitSubtitle.text = iLoc.T("foalTrainSpeedup");
				PoppitAttributeLabel.text = BuildExpectedRewardString(_curActivity.TrainingRewardTotal);
				
				PoppitContainer.SetActive(true);
				Poppit.gameObject.transform.localScale = Vector3.one;
				UIUtils.PunchScale(Poppit.gameObject, new Vector3(0.05f, 0.05f, 0.05f), 0.1f);
			}
			else if(_curActivity.TrainingState == TrainingActivity.State.Locked)
			{
				// get other activity to display info
				TrainingActivity otherActivity = FoalTrainingManager.GetInProgressTrainingActivity();
				PoppitTitle.text = iLoc.T(otherActivity.TrainingLocTitle);
				StartTrainingButton.SetActive(false);
				SpeedUpButton.SetActive(true);
				PoppitSubtitle.text = iLoc.T("foalTrainInProgress");
				PoppitAttributeLabel.text = BuildExpectedRewardString(otherActivity.TrainingRewardTotal);
				
				PoppitContainer.SetActive(true);
				Poppit.gameObject.transform.localScale = Vector3.one;
				UIUtils.PunchScale(Poppit.gameObject, new Vector3(0.05f, 0.05f, 0.05f), 0.1f);
				
				int cost = TTIAPManager.GetPremiumCostFromTimeSpan(otherActivity.TimeUntilCompletion);
				SpeedUpButtonCostLabel.text = cost.ToString();
			}
		}
	}

	public void OnTrainingBeginClicked()
	{
		if(_curActivity != null)
		{
			// Closing the popup also reruns the readiness check.
			OnPoppitScrimClicked();
			FoalTrainingManager.Instance.BeginTrainingActivity(_curActivity);
			TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.FoalTraining, "begin", _curActivity.TrainingId);
			// Runs while _curActivity is still set, so the offer compares the new activity's
			// speedup cost with the player's premium.
			CheckForTargetedOffer();
			if(AudioManager.instance != null)
			{
				AudioManager.instance.PlayButtonSound();
			}
			_curfoal.totalTrainingSessions++;
			TTAnalyticsManager.Instance.TrackHorseTrainingStart(_curActivity, _curfoal);
		}
	}

	public void OnTrainingSpeedupClicked()
	{
		PopupButton yesPB = new PopupButton("YES", base.gameObject, "OnTrainingSpeedupAttemptConfirmed");
		ScreenManager.Instance.CreateMiniPopup(iLoc.T("foalTrainSpeedupConfirm"), yesPB);
	}

	public void OnTrainingSpeedupAttemptConfirmed()
	{
		// Both branches check premium before spending; on a shortfall they open a shop popup and
		// change nothing.
		if(_curActivity.TrainingId == "training08")
		{
			// speedup to grownup
			TimeSpan span = _curfoal.adultDate - TTDateTime.Now;
			int cost = TTIAPManager.GetPremiumCostFromTimeSpan(span);
			
			if(UserDataManager.Instance.userData.premium >= cost)
			{
				if(AudioManager.instance != null)
				{
					AudioManager.instance.PlayButtonSound();
				}
				// The activity is marked complete and instantly finished before the premium is
				// deducted; the cost comes from the time left until the adult date at the moment
				// of confirmation.
				FoalTrainingManager.Instance.MarkActivityCompleted(_curActivity);
				FoalTrainingManager.Instance.InstantFinish(_curActivity);
				ResourceManager.Instance.DeductPremium(cost, ResourceManager.Category.FoalTraining, _curActivity.TrainingId);
				HUDScript.Instance.DoHUDUpdate();
				PoppitContainer.SetActive(false);

				TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.FoalTraining, "speedup_training", _curActivity.TrainingId);
			}
			else
			{
				PopupButton goToShop = new PopupButton("GO TO SHOP", base.gameObject, "GoToPremiumShop");
				string title = iLoc.T("upgradeNeedHorseshoes");
				string message = iLoc.T("foalTrainNeedHorseshoes");
				ScreenManager.Instance.CreatePopup(title, message, true, goToShop);
			}
		}
		else
		{
			// speedup any training
			TrainingActivity activity = FoalTrainingManager.GetInProgressTrainingActivity();
			if(activity == null)
			{
				Logger.Error("Trying to confirm completion of activity that is not in progress!");
				return;
			}
			
			int cost2 = TTIAPManager.GetPremiumCostFromTimeSpan(activity.TimeUntilCompletion);

			if(UserDataManager.Instance.userData.premium >= cost2)
			{
				if(AudioManager.instance != null)
				{
					AudioManager.instance.PlayButtonSound();
				}
				FoalTrainingManager.Instance.MarkActivityCompleted(activity);
				ResourceManager.Instance.DeductPremium(cost2, ResourceManager.Category.FoalTraining, activity.TrainingId);
				HUDScript.Instance.DoHUDUpdate();
				PoppitContainer.SetActive(false);
			}
			else
			{
				PopupButton goToShop = new PopupButton("GO TO SHOP", base.gameObject, "GoToPremiumShop");
				string title = iLoc.T("upgradeNeedHorseshoes");
				string message = iLoc.T("foalTrainNeedHorseshoes");
				ScreenManager.Instance.CreatePopup(title, message, true, goToShop);
			}
		}
	}

	public void GoToPremiumShop()
	{
		ScreenManager.Instance.ShowBuyPremiumScreen();
		
		if(AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
	}

	public void OnPoppitScrimClicked()
	{
		PoppitContainer.SetActive(false);
		CheckIfReadyForAdult();
	}

	public void OnFinalizeSelect()
	{
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_FOALREADYTORACE, "TWEEN_NONE", true);
	}

	void OnDestroy()
	{
		FoalTrainingManager.OnFoalTrainingFinished -= OnFoalTrainingFinished;
		FoalTrainingManager.OnFoalTrainingClaimed -= OnFoalTrainingClaimed;
		// Kills the looping pulse tween that Initialize targeted at the backing.
		AdSpeedupButtonBacking.DOKill();
	}

	void ShowRatingsBoostAfterTraining(float[] trainingRewards)
	{
		// The prefab is parented to LeftMostPoint for ResetToZero, then reparented to this object;
		// SetParent keeps world position by default, so the component stays at the left end of the
		// timer bar.
		GameObject comp = Instantiate(Resources.Load("Prefabs/UIComponents/HorseRatingComponent")) as GameObject;
		comp.transform.SetParent(LeftMostPoint);
		TTUtils.ResetToZero(comp.transform);
		comp.transform.SetParent(this.transform);

		comp.GetComponent<HorseRatingComponent>().Init(_curfoal, trainingRewards);
		
		// The check reads the foal two frames later, after the ClaimRewards call that follows this
		// method in OnTrainingButtonClicked.
		CheckIfReadyForAdult();
	}

	string BuildExpectedRewardString(int reward)
	{
		return iLoc.T("shouldEarnNumPoints", new iLocHash(new string[] { "points", reward.ToString() }));
	}

	void CheckForTargetedOffer()
	{
		// only show targeted offer decision is made to start training when you don't 
		// have enough horseshoes
		int cost = TTIAPManager.GetPremiumCostFromTimeSpan(_curActivity.TimeUntilCompletion);
		// The offer shows only when the player can't afford the speedup and the current region is
		// above the tier of the last targeted offer.
		if( cost > UserDataManager.Instance.userData.premium && 
			(RegionDataManager.Instance.CUR_REGION) > UserDataManager.Instance.userData.latestTargetedOfferTier)
		{
			ScreenManager.Instance.ShowTargetedOfferScreen();
		}
	}

	public void OnAdWatchPressed()
	{
		AdManager.Instance.ShowVideoAd("FoalHomeScreenScript", 1, 0, OnFoalAdCompleted);
	}

	public void OnFoalAdCompleted(bool success)
	{
		if(success)
		{
			PopupButton noPB = new PopupButton("OKAY", base.gameObject, string.Empty);
			ScreenManager.Instance.CreateMiniPopup(iLoc.T("foalTimeReducedOneHour"), noPB);

			// A successful ad cuts one hour from the foal's time to adulthood; the popup's button
			// names no method to call.
			FoalTrainingManager.Instance.ReduceAdultTime(_curfoal, Helpers.SecondSpans.HOUR);
		}
	}
}
