/*
 * Runs a race scene through a fixed run of phases: intro, countdown, race, photo finish, race end
 * and post race. SetState stores the new phase, then calls its Begin method, which ends the
 * previous phase's state singleton and starts the next one, and only then raises the static
 * OnStateChanged event. Entering the countdown also charges any wager attached to the active
 * mission. Pause and Resume save and restore the time scale and camera shake around a pause popup.
 * Finish resets the time scale and returns to the main scene through a loading screen.
 */
using System;
using System.Collections;
using UnityEngine;

public class InGameFlowManager : MonoBehaviour
{
	public enum FlowState
	{
		Intro,
		Countdown,
		Race,
		PhotoFinish,
		RaceEnd,
		PostRace
	}

	public delegate void FlowChangeHandler(FlowState newState);

	/// <summary>
	/// Assigned in Awake without a check, so the most recently awoken manager becomes the shared
	/// instance.
	/// </summary>
	public static InGameFlowManager Instance;

	private FlowState _curState;

	private bool _isPaused;

	/// <summary>
	/// Saved by Pause and put back by Resume.
	/// </summary>
	private float _origScreenshake;

	/// <summary>
	/// Starts at 1 so a Resume with no earlier Pause restores normal speed rather than freezing the
	/// game.
	/// </summary>
	private float _origTimeScale = 1f;

	public static event FlowChangeHandler OnStateChanged;

	/// <summary>
	/// Static so other code can broadcast a phase change; the null check skips the call when
	/// nothing is subscribed.
	/// </summary>
	public static void RaiseStateChanged(FlowState newState)
	{
		if (OnStateChanged != null)
		{
			OnStateChanged(newState);
		}
	}

	private void Awake()
	{
		Instance = this;
		PhotoFinish.Storage.PersistentData.SetIsGameplayActive(true);
	}

	private void Start()
	{
		// The intro phase first ends RaceEndState, then starts IntroState.
		SetState(FlowState.Intro);
		Helpers.instance.ALLOW_UPGRADE_PROMPTS = true;
		Helpers.instance.ALLOW_BREEDING_PROMPTS = true;
	}

	public void SetState(FlowState state)
	{
		// The state is stored before the Begin method runs, so GetState already returns the new
		// phase inside it; the event is raised last, so subscribers see a phase that is already
		// started.
		_curState = state;
		HandleStateChange();
		RaiseStateChanged(state);
	}

	private void HandleStateChange()
	{
		if (_curState == FlowState.Intro)
		{
			BeginIntroState();
		}
		else if (_curState == FlowState.Countdown)
		{
			BeginCountdownState();
		}
		else if (_curState == FlowState.Race)
		{
			BeginRaceState();
		}
		else if (_curState == FlowState.PhotoFinish)
		{
			BeginPhotoFinishState();
		}
		else if (_curState == FlowState.RaceEnd)
		{
			BeginRaceEndState();
		}
		else if (_curState == FlowState.PostRace)
		{
			BeginPostRaceState();
		}
	}

	private void BeginIntroState()
	{
		RaceEndState.Instance.StateEnd();
		Logger.Info("BeginIntroState()", "cyan");
		IntroState.Instance.StateStart();
	}

	private void BeginCountdownState()
	{
		IntroState.Instance.StateEnd();
		Logger.Info("BeginCountdownState()", "cyan");
		CountdownState.Instance.StateStart();
		// The wager is charged once, when the countdown begins: BetAmount comes out of cash, and a
		// positive PremiumCost also comes out of premium currency and stores a cooldown end time
		// of now plus allInBetCooldownInMinutes as a string in PlayerPrefs.
		if (UserDataManager.Instance._activeMission.wager != null)
		{
			ResourceManager.Instance.DeductCash(UserDataManager.Instance._activeMission.wager.BetAmount, "online_stakes", "race_wager");
			int premiumCost = UserDataManager.Instance._activeMission.wager.PremiumCost;
			if (premiumCost > 0)
			{
				ResourceManager.Instance.DeductPremium(premiumCost, "online_stakes", "race_wager");
				TTDateTime cooldownEnd = TTDateTime.Now.AddMinutes(TTRuntime.Instance.Variables.allInBetCooldownInMinutes);
				PlayerPrefs.SetString(PlayerPrefKeys.AllInCooldownTime, cooldownEnd.ToString());
			}
			// Counted for every countdown that has a wager, whether or not a premium cost applied.
			UserDataManager.Instance.userData.wagerAttempts++;
		}
	}

	private void BeginRaceState()
	{
		CountdownState.Instance.StateEnd();
		Logger.Info("BeginRaceState()", "cyan");
		RaceState.Instance.StateStart();
	}

	private void BeginPhotoFinishState()
	{
		RaceState.Instance.StateEnd();
		Logger.Info("BeginPhotoFinishState()", "cyan");
		PhotoFinishState.Instance.StateStart();
	}

	private void BeginRaceEndState()
	{
		PhotoFinishState.Instance.StateEnd();
		Logger.Info("BeginRaceEndState()", "cyan");
		RaceEndState.Instance.StateStart();
	}

	private void BeginPostRaceState()
	{
		RaceEndState.Instance.StateEnd();
		Logger.Info("BeginPostRaceState()", "cyan");
		PostRaceState.Instance.StateStart();
		AudioManager.instance.PlayBackgroundMusic();
	}

	public void LoadWinnersCircle()
	{
		StartCoroutine(DoWinnersCircleStagedLoad());
	}

	private IEnumerator DoWinnersCircleStagedLoad()
	{
		// If the prefab fails to load or instantiate, the coroutine ends without touching the
		// horse or the cameras.
		GameObject winnersCircle = Instantiate(Resources.Load("Prefabs/WinnersCircle")) as GameObject;
		if (winnersCircle != null)
		{
			WinnersCircleHelper helper = winnersCircle.GetComponent<WinnersCircleHelper>();
			HorseController controller = HorseManager.Instance.GetUserHorseController();
			// The horse is placed only after the end of the frame in which the winners circle was
			// created.
			yield return new WaitForEndOfFrame();
			helper.PutUserHorseInWinnersCircle(controller.HorseTransform);
			controller.HorseIdle();
			InGameCameraManager.Instance.DisableAllCameras();
			// Looked up by name; if no such object exists, the track stays as it is.
			GameObject derbyTrack = GameObject.Find("DerbyTrack2");
			if (derbyTrack != null)
			{
				derbyTrack.SetActive(false);
			}
			ScreenManager.Instance.HideEngineTexture();
		}
	}

	public void Finish(string ScreenToLoad = "")
	{
		// A null or empty argument falls back to the map screen.
		if (ScreenToLoad == string.Empty || ScreenToLoad == null)
		{
			ScreenToLoad = Screens.SCREEN_MAP;
		}
		// Restores normal speed, because a pause may have left the time scale at 0.
		TTUtils.SetTimeScale(1f);
		if (TTNetworkTester.IsOnline())
		{
			TTDynamicData.GetDynamicDataFromWeb();
		}
		PostRaceState.Instance.StateEnd();
		HUDScript.Instance.DoHUDUpdate();
		HUDScript.Instance.ShowHUD();
		// These Helpers fields are set before the loading screen is shown, so the scene and screen
		// are chosen when that load happens.
		Helpers.instance.SCENE_TO_LOAD = "Main";
		if (!Helpers.instance.IS_DEBUG_RACE)
		{
			Helpers.CheckForRegionUnlock();
		}
		Helpers.instance.FORCE_SCREEN_LOAD = ScreenToLoad;
		ScreenManager.Instance.SetBackgroundVisibility(true);
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_LOADING_NOIMAGE, "TWEEN_NONE", true);
		ScreenManager.Instance.ShowEngineTexture();
	}

	public FlowState GetState()
	{
		return _curState;
	}

	private void Update()
	{
		// Escape switches between paused and running on key release.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			TogglePause();
		}
	}

	public void TogglePause()
	{
		if (_isPaused)
		{
			_isPaused = false;
			Resume();
		}
		else
		{
			_isPaused = true;
			Pause();
		}
	}

	public void Pause()
	{
		_isPaused = true;
		HorseManager.Instance.PauseAllHorsePhysics();
		// Shake and time scale are saved before shake is zeroed. The time scale itself drops to 0
		// only in OnPause, which is passed to CreatePopup as a callback, and the two buttons name
		// Resume and QuitRace as methods on this GameObject.
		_origScreenshake = GameplayCameraManager.Instance.SHAKE_INTENSITY;
		_origTimeScale = Time.timeScale;
		GameplayCameraManager.Instance.SetShakeIntensity(0f);
		PopupButton resumeButton = new PopupButton("RESUME", gameObject, "Resume");
		PopupButton exitButton = new PopupButton("EXIT RACE", gameObject, "QuitRace");
		ScreenManager.Instance.CreatePopup(iLoc.T("PAUSED"), iLoc.T("What would you like to do?"), false, resumeButton, exitButton, OnPause);
	}

	public void QuitRace()
	{
		TTAnalyticsManager.Instance.TrackRaceEvent(TTEventNames.RaceAction.Quit);
		AudioManager.instance.StopAllSoundEffects();
		// Undoes the mute applied by OnPause before the scene is left.
		AudioManager.instance.UnmuteAll();
		Finish();
	}

	public void OnPause()
	{
		TTUtils.SetTimeScale(0f);
		AudioManager.instance.MuteAll();
	}

	/// <summary>
	/// Reverses Pause and OnPause: physics, audio, shake and the saved time scale.
	/// </summary>
	public void Resume()
	{
		_isPaused = false;
		HorseManager.Instance.ResumeAllHorsePhysics();
		AudioManager.instance.UnmuteAll();
		GameplayCameraManager.Instance.SetShakeIntensity(_origScreenshake);
		TTUtils.SetTimeScale(_origTimeScale);
	}
}
