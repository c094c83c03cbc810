/*
 * Runs the pre-race intro: picks an intro screen and sounds from the active mission's type,
 * applies the user fog settings, then activates the finish line and spawns distance markers that
 * match the race length. StateStart sets the active flag last, after all of this setup. StateEnd
 * clears the flag and finishes the intro camera.
 */
using UnityEngine;

public class IntroState : MonoBehaviour
{
	public static IntroState Instance;

	private bool _isActive;

	private void Awake()
	{
		Instance = this;
		_isActive = false;
	}

	public void StateStart()
	{
		if (ScreenManager.Instance != null)
		{
            if (HUDScript.Instance != null)
            {
                HUDScript.Instance.HideHUD();
            }
			Mission activeMission = UserDataManager.Instance._activeMission;
			
			// Warmup races skip the walk to the gate; only the other two branches start the horses
			// walking.
			if (activeMission.type == "Warmup Race")
			{
				ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_ONLINERACEINTRO, "TWEEN_NONE", true);
				
				if(AudioManager.instance != null) 
				{
					AudioManager.instance.PlayBugleSound();
					AudioManager.instance.StopBackgroundMusic();
				}			
			}
			
			else
			{
				HorseManager.Instance.StartHorsesWalkingToGate();
				
				// Major events play the win stinger instead of the bugle, and the background music
				// keeps playing.
				if (activeMission.type == "Major Event")
				{
					ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_MAJORRACEINTRO, "TWEEN_NONE", true);
					
					AudioManager.instance.PlayWinStinger();
				}
				else
				{
					ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_RACEINTRO, "TWEEN_NONE", true);
					
					if(AudioManager.instance != null) 
					{
						AudioManager.instance.PlayBugleSound();
						AudioManager.instance.StopBackgroundMusic();
					}
				}
			}
		}

		if (InGameCameraManager.Instance != null)
			InGameCameraManager.Instance.SetUserFogSettings();

		SetupRaceLength();
			
		_isActive = true;
	}

	/// <summary>
	/// Activates the finish line first, then sets its length and adds markers: FULL length gets the
	/// 800M marker prefab and any other length gets the 400M one. Without a UserDataManager only
	/// the activation happens.
	/// </summary>
	private void SetupRaceLength()
	{
		FinishLine.Instance.Activate();
		
		if (UserDataManager.Instance != null)
		{
			FinishLine.Instance.SetRaceLength(UserDataManager.Instance._activeMission.length);
			
			if (UserDataManager.Instance._activeMission.length == RaceType.RaceLength.FULL)
				Instantiate(Resources.Load("Prefabs/DistanceMarkers800M") as GameObject);
			else
				Instantiate(Resources.Load("Prefabs/DistanceMarkers400M") as GameObject);
		}
	}

	public void StateEnd()
	{
		if (IntroCameraManager.Instance != null)
			IntroCameraManager.Instance.Finish();
		
		_isActive = false;
	}

	public bool IsStateActive()
	{
		return _isActive;
	}
}
