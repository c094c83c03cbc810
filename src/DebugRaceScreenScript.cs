/*
 * Debug panel that starts a race from typed values. It sets the tier, race and type of the active
 * mission and overwrites the active horse's four attributes before loading the Gameplay scene.
 * int.Parse and float.Parse throw on non-numeric input.
 */
using UnityEngine;

public class DebugRaceScreenScript : MonoBehaviour
{
	public UIInput attr1;

	public UIInput attr2;

	public UIInput attr3;

	public UIInput attr4;

	public UIInput tier;

	public UIInput race;

	public UILabel racetype;

	private string _curType;

	private void Start()
	{
		_curType = "Major Event";
		racetype.text = _curType;
	}

	/// <summary>
	/// Cycles Major Event → Exhibition Race → Warmup Race → Major Event.
	/// </summary>
	public void OnArrow()
	{
		if (_curType == "Exhibition Race")
		{
			_curType = "Warmup Race";
		}
		else if (_curType == "Warmup Race")
		{
			_curType = "Major Event";
		}
		else if (_curType == "Major Event")
		{
			_curType = "Exhibition Race";
		}
		racetype.text = _curType;
	}

	public void OnRaceStartPressed()
	{
		Helpers.instance.IS_DEBUG_RACE = true;
		int tierNumber = int.Parse(tier.value);
		int raceNumber = int.Parse(race.value);
		UserDataManager.Instance._activeMission = RegionDataManager.Instance.GetDebugMission(tierNumber, raceNumber, _curType);
		UserHorseManager.GetActiveHorse().attr1 = float.Parse(attr1.value);
		UserHorseManager.GetActiveHorse().attr2 = float.Parse(attr2.value);
		UserHorseManager.GetActiveHorse().attr3 = float.Parse(attr3.value);
		UserHorseManager.GetActiveHorse().attr4 = float.Parse(attr4.value);
		HUDScript.Instance.DoHUDUpdate();
		HUDScript.Instance.HideHUD();
		Helpers.instance.SCENE_TO_LOAD = "Gameplay";
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_LOADING, "TWEEN_NONE", true);
	}

	/// <summary>
	/// Fills attributes from the tier; e.g. tier 2 gives 328, 333, 250 and 254.
	/// </summary>
	public void OnLoadDefaultTier()
	{
		attr1.value = (int.Parse(tier.value) * 100 + 128).ToString();
		attr2.value = (int.Parse(tier.value) * 100 + 133).ToString();
		attr3.value = (int.Parse(tier.value) * 100 + 50).ToString();
		attr4.value = (int.Parse(tier.value) * 100 + 54).ToString();
	}
}
