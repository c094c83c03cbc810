/*
 * Runs a tutorial flow as a phase number kept in the saved user data, and answers gating questions
 * for buttons and features. A one-shot listener waits for the main menu, then ProcessFTUEPhase
 * shows the popup for the current phase. Each popup's close handler, or a one-shot listener for
 * the map screen, advances the flow and calls ProcessFTUEPhase again. Phases 0 to 3 each raise the
 * stored index once, and from 4 on the tutorial counts as done. Two timers let each step be
 * reported with its own time and the total time; the class also adjusts a saved difficulty value
 * after races.
 */
using UnityEngine;

public class FTUEManager : MonoBehaviour 
{
    /// <summary>
    /// Assigned in Awake; other classes reach this manager through it.
    /// </summary>
    public static FTUEManager Instance;
	
	/// <summary>
	/// Seconds since the last ProcessFTUEPhase call, which resets it after each step is reported.
	/// </summary>
	float _elapsedTimeBetweenFtueSteps = 0f;
	/// <summary>
	/// Seconds accumulated since this component began updating; nothing here resets it.
	/// </summary>
	float _elapsedTotalFtueTime = 0f;

	void Awake()
	{
        Instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// The handler removes itself on the first main-menu arrival, so this entry point processes
		// a phase once per component lifetime.
		ScreenManager.OnScreenTransitionIn += HandleOnScreenTransitionIn;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Time.deltaTime is scaled, so frames where FacebookManager has set Time.timeScale to 0
		// add nothing to either timer.
		_elapsedTimeBetweenFtueSteps += Time.deltaTime;
		_elapsedTotalFtueTime += Time.deltaTime;
	}

	void HandleOnScreenTransitionIn (string screenName)
	{
		if( screenName == Screens.SCREEN_MAINMENU )
		{
			// Unsubscribing before processing keeps later main-menu visits from replaying the
			// popup.
			ScreenManager.OnScreenTransitionIn -= HandleOnScreenTransitionIn;
			ProcessFTUEPhase();
		}
	}	

	void ProcessFTUEPhase()
	{
		// Phases 0 to 3 each have a popup; 4 and above fall through to the default branch and show
		// nothing.
		int currentFtuePhase = UserDataManager.Instance.userData.ftuePhaseIndex;
		switch(currentFtuePhase)
		{
		case 0:
			ShowInitialPopup();
			break;
		case 1:
			ShowFirstRaceCompletePopup();
			break;
		case 2:
			ShowSecondRaceCompletePopup();
			break;
		case 3:
			ShowGoodLuckPopup();
			break;
		default:
			break;
		}
		
		// The step reported is the index read before the popup advanced it; for example, phase 1
		// raises the index to 2 on showing, but analytics still receives 1.
		if( currentFtuePhase < 4 )
		{
			TTAnalyticsManager.Instance.TrackFTUEStep(currentFtuePhase, _elapsedTimeBetweenFtueSteps, _elapsedTotalFtueTime);
		}
		
		// resets the time between analytics
		_elapsedTimeBetweenFtueSteps = 0f;

	}

	void OnFtuePhaseComplete()
	{
		// Phase 0 reaches this from its close handler, while phases 1 to 3 reach it as soon as
		// their popup is shown.
		UserDataManager.Instance.userData.ftuePhaseIndex++;
	}
	
	public bool IsMajorEventButtonActive()
	{
		bool active = true;
		// The button stays locked only while both conditions hold; for example, phase 1 with 3
		// finished missions unlocks it.
		if( UserDataManager.Instance.userData.ftuePhaseIndex < 2 && UserDataManager.Instance.userData.totalMissions < 3 )
		{
			active = false;
		}
		return active;
	}
	
	public bool IsTrainingButtonActive()
	{
		bool active = true;
		// Same rule as the major event button: phase below 2 and fewer than 3 missions.
		if( UserDataManager.Instance.userData.ftuePhaseIndex < 2 && UserDataManager.Instance.userData.totalMissions < 3 )
		{
			active = false;
		}
		return active;
	}
	
	public bool IsBarnButtonActive()
	{
		bool active = true;
		// Same unlock rule again; IsHorseEditingAllowed reads this result.
		if( UserDataManager.Instance.userData.ftuePhaseIndex < 2 && UserDataManager.Instance.userData.totalMissions < 3 )
		{
			active = false;
		}
		return active;
	}
	
	public bool IsRegionSelectorActive()
	{
		bool active = true;
		// Opens only at phase 4, the same point at which IsFtueDone becomes true.
		if( UserDataManager.Instance.userData.ftuePhaseIndex < 4 )
		{
			active = false;
		}
		return active;
	}
	
	public bool IsFtueDone()
	{
		bool done = false;
		if( UserDataManager.Instance.userData.ftuePhaseIndex >= 4 )
		{
			done = true;
		}
		return done;
	}

	public bool IsWhipButtonActive()
	{
		bool active = true;
		// Depends on the phase alone; the mission count that unlocks the other buttons has no
		// effect here.
		if( UserDataManager.Instance.userData.ftuePhaseIndex < 2 )
		{
			active = false;
		}
		return active;
	}

	public float CpuHorseMaxAttrib(Mission m)
	{
		float fudge = GetDynamicDifficultyFudge();
		// During the tutorial a fixed -8 replaces the saved fudge.
		if(!IsFtueDone())
		{
			fudge = -8f;
		}
		return fudge;
	}

    public bool IsHorseEditingAllowed()
    {
        bool editingAllowed = true;

        // Returns the inverse of IsBarnButtonActive: true while that button is locked, false once
        // it is active.
        if (IsBarnButtonActive())
        {
            editingAllowed = false;
        }
			
		return editingAllowed;
    }

    public bool HasLearnedStartMechanic()
    {
        return UserDataManager.Instance.userData.learnedStartMechanic;
    }

    public void SetHasLearnedStartMechanic()
    {
        // Nothing in this class clears these flags; they only ever become true.
        UserDataManager.Instance.userData.learnedStartMechanic = true;
    }

    public bool HasLearnedWhipMechanic()
    {
        return UserDataManager.Instance.userData.learnedWhipMechanic;
    }
            
    public void SetHasLearnedWhipMechanic()
    {
        UserDataManager.Instance.userData.learnedWhipMechanic = true;
    }

    void ShowInitialPopup()
	{
		AchievementManager.Instance.SetAchievementComplete("ach_firsthorse");
		// The button names its handler by string, so the name must match the method below.
		PopupButton button1 = new PopupButton("OKAY", gameObject, "OnInitialPopupClosed");
                
                string tutPhaseOneTitle = "tutPhaseOneTitle";
                string tutPhaseOneBody = "tutPhaseOneBody";

		ScreenManager.Instance.CreateFTUEPopup(tutPhaseOneTitle, tutPhaseOneBody, button1, false, false);
	}

	void OnInitialPopupClosed()
	{
		// Moving to phase 1 before leaving the menu means the map arrival after the race shows the
		// phase-1 popup.
		OnFtuePhaseComplete();

		{
			// The tutorial mission becomes the active mission before the loading screen switches
			// to the gameplay scene.
			UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetCurFTUEMission();
			
			HUDScript.Instance.HideHUD();
			
			Helpers.instance.SCENE_TO_LOAD = "Gameplay";
			ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_LOADING, "TWEEN_NONE", true);
			// Every screen is ignored until the map appears, and that arrival is taken as the end
			// of the race.
			ScreenManager.OnScreenTransitionIn += WaitForRaceComplete;
		}
	}
    
	void WaitForRaceComplete(string screenName)
	{
		if( screenName == Screens.SCREEN_MAP )
		{
			ScreenManager.OnScreenTransitionIn -= WaitForRaceComplete;
			ProcessFTUEPhase();
		}
	}
	
	void ShowFirstRaceCompletePopup()
	{
		PopupButton button1 = new PopupButton("OKAY", gameObject, "OnFirstRaceCompletePopupClosed");
                
                string tutPhaseTwoTitle = "tutPhaseTwoTitle";
                string tutPhaseTwoBody = "tutPhaseTwoBody";

		ScreenManager.Instance.CreateFTUEPopup(tutPhaseTwoTitle, tutPhaseTwoBody, button1, false, false);
		// Moves to phase 2 at once, before the player closes the popup; the next phase runs on the
		// following map arrival.
		OnFtuePhaseComplete();
	}

	void OnFirstRaceCompletePopupClosed()
	{ 
		// The listener is added only after the popup closes, so map transitions while it is open
		// don't count.
		ScreenManager.OnScreenTransitionIn += WaitForSecondRaceComplete;
	}

	void WaitForSecondRaceComplete(string screenName)
	{
		if( screenName == Screens.SCREEN_MAP )
		{
			ScreenManager.OnScreenTransitionIn -= WaitForSecondRaceComplete;
			ProcessFTUEPhase();
		}
	}
	

	void ShowSecondRaceCompletePopup()
	{
		PopupButton button1 = new PopupButton("OKAY", gameObject, "OnSecondRaceCompletePopupClosed");
                string tutPhaseThreeTitle = "tutPhaseThreeTitle";
                string tutPhaseThreeBody = "tutPhaseThreeBody";

		ScreenManager.Instance.CreateFTUEPopup(tutPhaseThreeTitle, tutPhaseThreeBody, button1, false, false);
		OnFtuePhaseComplete();
	}

	void OnSecondRaceCompletePopupClosed()
	{
		// After this intro screen, the return to the map triggers phase 3.
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_TRIPLECROWNINTRO, ScreenTweens.NONE, false);
		ScreenManager.OnScreenTransitionIn += WaitForMapReturn;
	}
	
	void WaitForMapReturn(string screenName)
	{
		if( screenName == Screens.SCREEN_MAP )
		{
			ScreenManager.OnScreenTransitionIn -= WaitForMapReturn;
			ProcessFTUEPhase();
		}
	}
	
	void ShowGoodLuckPopup()
	{
		PopupButton button1 = new PopupButton("OKAY", gameObject, "OnGoodLuckPopupClosed");
                string tutPhaseFourTitle = "tutPhaseFourTitle";
                string tutPhaseFourBody = "tutPhaseFourBody";
		// Without an initialized Facebook SDK, both keys get a suffix that selects alternate
		// texts.
		if( !FacebookManager.Instance.IsInitialized )
		{
			tutPhaseFourTitle += "NoFacebook";
			tutPhaseFourBody += "NoFacebook";
		}
			
		ScreenManager.Instance.CreateFTUEPopup(tutPhaseFourTitle, tutPhaseFourBody, button1, true, true);
		// The index reaches 4 here, so IsFtueDone and the region selector switch on, and
		// completion is sent to a tracking SDK.
		OnFtuePhaseComplete();

        DravaRio.DravaRioSDK.Instance.TrackFtueCompleted(null);
	}
	
	void OnGoodLuckPopupClosed()
	{
		// With the index now at 4, this call shows no popup and sends no analytics; it only resets
		// the step timer.
		ProcessFTUEPhase();
	}

	public bool CheckToShowBreeding()
	{
		bool showing = false;
		int totalMissions = UserDataManager.Instance.userData.totalMissions;
		// Needs breeding availability, the prompt flag, and a positive mission count divisible by
		// 4 (8 qualifies, 6 does not). The current amateur mission index must also be above 1.
		if( UserHorseManager.IsBreedingAvailable() && Helpers.instance.ALLOW_BREEDING_PROMPTS && totalMissions > 0 && totalMissions % 4 == 0 && RegionDataManager.Instance.GetCurAmateurMission(-1).idx > 1 )
		{
			ShowBreedingPopup();
			
			// Clearing the flag stops this method from prompting again until something sets it
			// back to true.
			Helpers.instance.ALLOW_BREEDING_PROMPTS = false;
			
			showing = true;
		}

		return showing;
	}

	void ShowBreedingPopup()
	{
		PopupButton button1 = new PopupButton("OKAY", gameObject, "OnBreedingPopupClosed");
		ScreenManager.Instance.CreateFTUEPopup(iLoc.T("lblBreeding"), iLoc.T("lblBreedingInfo"), button1, true, false);
	}
	
	void OnBreedingPopupClosed()
	{
		// load breeding screen
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEBREEDING, "TWEEN_NONE", true);
	}

	public void ShowRateUsPopup()
	{
		// Only the rate choice stores the current version, so choosing feedback leaves the prompt
		// eligible next time.
		if( UserDataManager.Instance.userData.rateVersion != CurrentBundleVersion.version )
		{
			PopupButton button1 = new PopupButton("rateUs5Stars", gameObject, "OnShowRateChooseToRate");
				
			PopupButton button2 = new PopupButton("rateUs14Stars", gameObject, "OnShowRateChooseToSendFeedback");
			
			ScreenManager.Instance.CreatePopup(iLoc.T("rateUsTitle"), iLoc.T("rateUsBody"), true, button1, button2); 
		}
	}
	
	public void OnShowRateChooseToRate()
	{
		Application.OpenURL("market://details?id=com.solroro.crew");
		// Saving the version suppresses the prompt until the bundle version changes.
		UserDataManager.Instance.userData.rateVersion = CurrentBundleVersion.version;
	}
	
	public void OnShowRateChooseToSendFeedback()
	{
		Logger.Debug("OnShowRateChooseToSendFeedback");
		// The body uses <br/> line breaks and appends diagnostics: device, OS, user id, app
		// version, active horse tier and system language.
		TTNativeUtils.Instance.Email("Championship Rowing Feedback",
			"<br/><br/><br/>-----------------------------------------" + 
			"<br/>" + ((string)iLoc.T("emailFiveStarFeedbackHeader")) + 
			"<br/>Device: " + SystemInfo.deviceModel + 
			"<br/>Device OS: " + SystemInfo.operatingSystem + 
            "<br/>User ID: " + AWSManager.Instance.GetCognitoId() + 
			"<br/>App Version: " + CurrentBundleVersion.version +
			"<br/>Current Tier: " + (UserHorseManager.GetActiveHorse()).tier + 
			"<br/>App Language: " + Application.systemLanguage +
			"<br/>Low performance check: " + Application.genuine.ToString().ToUpper() +
			"<br/><br/>");
	}

	public void ShowInviteFriendsPopup()
	{
		// Nothing is shown while the player is logged out.
		if( FacebookManager.Instance.IsLoggedIn() )
		{
			PopupButton button1 = new PopupButton("YES!", gameObject, "InviteFriends");
			
			ScreenManager.Instance.CreateFTUEPopup("popupInviteFriendsTitle", "popupInviteFriends", button1, true, false);
		}
	}

	public void InviteFriends()
	{
		FacebookManager.Instance.SendInviteAppRequest();
	}

    public float GetDynamicDifficultyFudge()
    {
		return UserDataManager.Instance.userData.dynamicDifficultyFudge;
    }

	/// <summary>
	/// A win raises the saved fudge by the configured bump, halved in region 1 for offline races;
	/// for example, a bump of 2 adds 1 there. Online wins use the full bump and extend a positive
	/// streak or restart it at 1.
	/// </summary>
	public void BumpDynamicDifficulty(bool fromOnline=false)
	{
		float bump = TTRuntime.Instance.Variables.dynamicDifficultyBump;

		if(fromOnline)
		{
			if(UserDataManager.Instance.userData.winStreak>0)
			{
				UserDataManager.Instance.userData.winStreak+=1;
			}
			else
			{
				UserDataManager.Instance.userData.winStreak=1;
			}
		}
		else if(RegionDataManager.Instance.CUR_REGION==1)
		{
			bump *=.5f;
		}

		UserDataManager.Instance.userData.dynamicDifficultyFudge += bump;
	}

	/// <summary>
	/// On a loss, a positive fudge drops straight to 0, and one at or below 0 falls by a bump. For
	/// example, 3 becomes 0, then -bump, then -2 × bump. Online losses extend a negative streak or
	/// restart it at -1.
	/// </summary>
	public void ResetDynamicDifficulty(bool fromOnline=false)
	{
		
		float fudge = UserDataManager.Instance.userData.dynamicDifficultyFudge;
		float bump = TTRuntime.Instance.Variables.dynamicDifficultyBump;

		if(fromOnline)
		{
			if(UserDataManager.Instance.userData.winStreak<0)
			{
				UserDataManager.Instance.userData.winStreak-=1;
			}
			else
			{
				UserDataManager.Instance.userData.winStreak = -1;
			}
		}

		if(fudge <= 0)
		{
			UserDataManager.Instance.userData.dynamicDifficultyFudge -= bump;
		}
		else
		{
			UserDataManager.Instance.userData.dynamicDifficultyFudge = 0;
		}
    }

	public float GetWhipTimerPerRegion()
	{
		float r = 2.0f;
		// Passes the current region to Helpers.MapRange with 1 to 10 as the source range and 2.5
		// down to 1.0 as the target range.
		r = Helpers.instance.MapRange(RegionDataManager.Instance.CUR_REGION, 1f, 10f, 2.5f,1.0f );	
		return r;
	}
}
