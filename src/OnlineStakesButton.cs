// One stake level on the online stakes screen. Level n is the tier n (region n) stakes race: the button
// shows the region's flag and the race's reward, is locked until the player has an adult boat there, and
// a click starts that region's current "Warmup Race" (energy as on the map); the bet is chosen on the intro.
using System;
using UnityEngine;

public class OnlineStakesButton : MonoBehaviour
{
	public static event Action<OnlineStakesButton> OnSelected;

	public UILabel LevelLabel;
	public UILabel RewardLabel;
	public UISprite FlagSprite;
	public GameObject LockedObject;

	private int _stakeLevel;
	private Mission _mission;
	private bool _isLocked = true;

	public void Initialize(int stakeLevel)
	{
		_stakeLevel = stakeLevel;
		RegionDataManager regions = RegionDataManager.Instance;
		_mission = regions.GetCurTrainingMission(stakeLevel);
		_isLocked = _mission == null || regions.GetIsRegionLocked(stakeLevel)
			|| UserHorseManager.GetHorseByTier(stakeLevel).lifeStage != Horse.LifeStage.ADULT;

		if (LevelLabel != null)
		{
			LevelLabel.text = stakeLevel.ToString();
		}
		if (RewardLabel != null)
		{
			RewardLabel.text = _mission != null ? _mission.reward.ToString("#,0") : string.Empty;
		}
		if (FlagSprite != null)
		{
			FlagSprite.spriteName = TTCountry.GetSpriteNameFromCountry(TTCountry.GetCountryFromRegion(stakeLevel));
		}
		if (LockedObject != null)
		{
			LockedObject.SetActive(_isLocked);
		}
	}

	// NGUI click on the button itself
	void OnClick()
	{
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		if (_isLocked)
		{
			ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupRegionLocked"), new PopupButton("OKAY", gameObject, null));
			return;
		}
		if (UserDataManager.Instance.userData.energy < _mission.energycost)
		{
			ScreenManager.Instance.CreatePopup(iLoc.T("popupNotEnoughEnergyTitle"), iLoc.T("popupNotEnoughEnergyBody"), true, new PopupButton("RefillNow", HUDScript.Instance.gameObject, "OnRefillEnergy"), new PopupButton("CANCEL", gameObject, null));
			return;
		}
		if (OnSelected != null)
		{
			OnSelected(this);
		}
		StartRace();
	}

	private void StartRace()
	{
		RegionDataManager.Instance.ChangeCurViewingRegion(_stakeLevel);
		_mission.wager = null;
		UserDataManager.Instance._activeMission = _mission;
		ResourceManager.Instance.DeductEnergy(_mission.energycost, ResourceManager.Category.RaceCost, "R" + _mission.region + "L" + _mission.idx);
		HUDScript.Instance.DoHUDUpdate();
		HUDScript.Instance.HideHUD();
		Helpers.instance.SCENE_TO_LOAD = "Gameplay";
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_LOADING, "TWEEN_NONE");
		TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Race, "start", UserDataManager.Instance.GetAnalyticsCodeForActiveMission());
		TTAnalyticsManager.Instance.TrackRaceEvent(TTEventNames.RaceAction.Start);
	}
}
