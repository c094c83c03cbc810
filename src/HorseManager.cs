/*
 * Sets up the six race horses and their stats, drives their shared animation states, and ranks
 * them at the finish. On Start, SetupHorseControllers fills controllers 0–4 with generated CPU
 * horses, balanced against the user's horse for the current region and mission. It fills
 * controller 5 with the user's horse, and every horse gets a number from a shuffled 1–6 list. It
 * then stores the user's attribute total as a fraction of the mission's required total. The bulk
 * methods forward one call to every controller. FinalizeRaceResults records the winner, orders the
 * others by remaining distance, and derives their finish times from that distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class HorseManager : MonoBehaviour {

	public static HorseManager Instance;
	public HorseController[] HorseControllers;
	
	void Awake() {
		Instance = this;
	}

	void Start() {
		SetupHorseControllers();
	}

	void Update() {
	}

	private Horse _winningHorse;

	/// <summary>
	/// Compares summed attributes, for example a user total of 400 against a required 500 gives
	/// 0.8. A required total of 0 gives an infinite ratio. This method needs
	/// UserDataManager.Instance and its active mission to exist.
	/// </summary>
	private void CalculateDifficultyOfRace() {
		Horse userHorse = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_REGION);
		Mission curMission = UserDataManager.Instance._activeMission;

		float userAttrTotal = userHorse.attr1 + userHorse.attr2 + userHorse.attr3 + userHorse.attr4;
		float requiredAttrTotal = curMission.req_attr1 + curMission.req_attr2 + curMission.req_attr3 + curMission.req_attr4;

		this._userAttrPctOfRequiredAttr = userAttrTotal / requiredAttrTotal;
	}

	public void SetupHorseControllers()
	{
		// Indices 0–4 of the shuffled list go to the CPU horses and index 5 to the user horse.
		int[] n = {1, 2, 3, 4, 5, 6};
		int[] randomArray = Helpers.instance.ShuffleArray (n);
		
		Horse[] cpuHorses = GenerateCPUHorses();
		// The count of five is fixed, so HorseControllers must hold at least six entries, with the
		// user in slot 5. InGameCameraManager also reads slot 5.
		for(int i = 0; i < 5; i++)
		{
			HorseController horseController = HorseControllers[i];
			Horse horse = cpuHorses[i];

			// Replaces the generated default attributes before the number is assigned and the
			// controller is set up.
			horse = UpdateAttribsForCpuHorse(horse, i);

			horse.number = randomArray[i];
			horseController.SetupHorse(horse, randomArray[i]);

			Logger.Info("[" + horse.number + "] " + horse.name + "\t" + horse.attr1.ToString("###.000") + "\t" + horse.attr2.ToString("###.000") + "\tfudge: " + FTUEManager.Instance.GetDynamicDifficultyFudge(), "lightblue");

		}

		// Horse(1) is only a fallback for when no UserDataManager exists; otherwise the region's
		// horse is used.
		Horse userHorse = new Horse (1);
		if(UserDataManager.Instance != null) {
			userHorse = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_REGION);
		}
		userHorse.number = randomArray [5];
		HorseControllers[5].SetupHorse(userHorse, randomArray[5], true);

		Logger.Info("* [" + userHorse.number + "] " + userHorse.name + "\t" + userHorse.attr1.ToString("###.000") + "\t" + userHorse.attr2.ToString("###.000") + "\tfudge: " + FTUEManager.Instance.GetDynamicDifficultyFudge(), "lightblue");

		// Runs after all six horses are set up.
		CalculateDifficultyOfRace();
	}

	/// <summary>
	/// Stays 1 until CalculateDifficultyOfRace runs.
	/// </summary>
	private float _userAttrPctOfRequiredAttr = 1f;
	public float GetUserAttributePercent() {
		return this._userAttrPctOfRequiredAttr;
	}

	/// <summary>
	/// Returns the horse unchanged when there is no user data or no user horse for the current
	/// region. A "Warmup Race" derives attributes 1–4 through GenerateAttributeForOnlineHorse with
	/// per-attribute tuning percentages and copies attr5. Any other mission type balances each
	/// attribute against the user horse.
	/// </summary>
	private Horse UpdateAttribsForCpuHorse(Horse horse, int horseIdx) {
		UserDataManager userData = UserDataManager.Instance;
		if(userData != null) {
			Horse uhorse = UserHorseManager.GetHorseByTier(RegionDataManager.Instance.CUR_REGION);
			if(uhorse == null) {
				Logger.Error("Oh No, no user horse in region " + RegionDataManager.Instance.CUR_REGION);
				return horse;
			}
			Mission curMission = userData._activeMission;

			if(curMission.type == "Warmup Race") {
				float cpuApct1 = TTRuntime.Instance.Variables.stakesCpuBaseAttr1 / 100f;
				float cpuApct2 = TTRuntime.Instance.Variables.stakesCpuBaseAttr2 / 100f;
				float cpuApct3 = TTRuntime.Instance.Variables.stakesCpuBaseAttr3 / 100f;
				float cpuApct4 = TTRuntime.Instance.Variables.stakesCpuBaseAttr4 / 100f;

				horse.attr1 = GenerateAttributeForOnlineHorse(uhorse.attr1, cpuApct1, "attr1");
				horse.attr2 = GenerateAttributeForOnlineHorse(uhorse.attr2, cpuApct2, "attr2");
				horse.attr3 = GenerateAttributeForOnlineHorse(uhorse.attr3, cpuApct3, "attr3");
				horse.attr4 = GenerateAttributeForOnlineHorse(uhorse.attr4, cpuApct4, "attr4");
				horse.attr5 = uhorse.attr5;
			}
			else {

				// balance against user horse attributes
				if(curMission.req_attr1 > uhorse.attr1) {
					// When the mission asks for more attr1 than the user horse has, the CPU horse
					// gets the user value minus 5% up to plus 40%. For example, a user value of
					// 100 gives 95 to 140.
					horse.attr1 = uhorse.attr1 + UnityEngine.Random.Range(-0.05f * uhorse.attr1, 0.4f * uhorse.attr1);
				} else {
					// A "standard" breed user horse gets its own value plus a random offset from
					// -20 up to CpuHorseMaxAttrib for the mission.
					if(uhorse.breed == "standard") {
						horse.attr1 = uhorse.attr1 + UnityEngine.Random.Range(-20f, FTUEManager.Instance.CpuHorseMaxAttrib(curMission));
					} else {
						// Picks a base 25% to 100% of the way from the requirement toward the user
						// value, which here is at least the requirement. For example, requirement
						// 80, user 120 and randPct 0.5 give 100, before the random offset is
						// added.
						float randPct = UnityEngine.Random.Range(0.25f, 1f);
						float lerpMin = curMission.req_attr1;
						float lerpMax = uhorse.attr1;
						float newReqAttr1 = Mathf.Lerp(lerpMin, lerpMax, randPct);

						Logger.Debug("mission is " + curMission.req_attr1.ToString("N3") + ", horse is " + uhorse.attr1.ToString("N3") + ", new formula is " + newReqAttr1.ToString("N3"));
						horse.attr1 = newReqAttr1 + UnityEngine.Random.Range(-20f, FTUEManager.Instance.CpuHorseMaxAttrib(curMission));
					}
				}
				
				// balance against user horse attributes
				if(curMission.req_attr2 > uhorse.attr2) {
					horse.attr2 = uhorse.attr2 + UnityEngine.Random.Range(-0.05f * uhorse.attr2, 0.4f * uhorse.attr2);
				} else {
					if(uhorse.breed == "standard") {
						// attr2 follows the same rules as attr1, except the lower offset is -25
						// instead of -20.
						horse.attr2 = uhorse.attr2 + UnityEngine.Random.Range(-25f, FTUEManager.Instance.CpuHorseMaxAttrib(curMission));
					} else {
						float randPct = UnityEngine.Random.Range(0.25f, 1f);
						float lerpMin = curMission.req_attr2;
						float lerpMax = uhorse.attr2;
						float newReqAttr2 = Mathf.Lerp(lerpMin, lerpMax, randPct);
						
						Logger.Debug("mission is " + curMission.req_attr2.ToString("N3") + ", horse is " + uhorse.attr2.ToString("N3") + ", new formula is " + newReqAttr2.ToString("N3"));
						horse.attr2 = newReqAttr2 + UnityEngine.Random.Range(-25f, FTUEManager.Instance.CpuHorseMaxAttrib(curMission));
					}
				}
				
				// attr3 and attr4 land between 20 below and 10 above the user's value; attr5 lands
				// within ±5.
				horse.attr3 = UnityEngine.Random.Range (uhorse.attr3 - 20f, uhorse.attr3 + 10f);
				horse.attr4 = UnityEngine.Random.Range (uhorse.attr4 - 20f, uhorse.attr4 + 10f);
				horse.attr5 = UnityEngine.Random.Range (uhorse.attr5 - 5f, uhorse.attr5 + 5f);
			}
		}
		return horse;
	}

	//make this return a random value in a reasonable range of user's horse attributes
	private float GenerateAttributeForOnlineHorse(float userHorseAttribVal, float baseAttrPct, string attrName) {
		// The band half-width is the user value times the tuning percentage, so 100 × 0.2 gives
		// 20. pushAmount maps winStreak from ±stakesBaseDifficultyMult onto ±2 × that width (±40
		// here). A streak equal to the multiplier shifts the band to 20..60, giving a result of
		// 120..160.
		float horseAmpLimit = userHorseAttribVal * baseAttrPct;

		float baseFudgeVal = TTRuntime.Instance.Variables.stakesBaseDifficultyMult;
		float pushAmount = TTUtils.MapRange(UserDataManager.Instance.userData.winStreak, -baseFudgeVal, baseFudgeVal, -horseAmpLimit * 2f, horseAmpLimit * 2f);

		float randFudge = UnityEngine.Random.Range(-horseAmpLimit + pushAmount, horseAmpLimit + pushAmount);

		float finalAttrVal = userHorseAttribVal + randFudge;

		Logger.Info(string.Format("Checking {0} ({1}) pushAmount={2} randFudge={3} retValue={4}", attrName, userHorseAttribVal, pushAmount, randFudge, finalAttrVal), "lightblue");

		return finalAttrVal;
	}

	Horse[] GenerateCPUHorses() {

		// Builds five horses in the order of the returned presets. If fewer than five presets come
		// back, the trailing slots stay null; more than five would overrun the array.
		Horse[] hrses = new Horse[5];
		string[] names = HorseTypeManager.Instance.GetUniqueHorseNames(5);
		List<BoatAppearancePreset> appearances = BoatAppearanceDataManager.Instance.GetNRandomAppearancePresets(5);
		int count = 0;
		foreach(BoatAppearancePreset preset in appearances) {
			// Every CPU horse takes the user's active tier and parses its colours from the
			// preset's strings.
			Horse newHorse = new Horse(UserHorseManager.GetActiveHorseTier());
			newHorse.shellcolor = TTUtils.StringToColor(preset.shellcolor);
			newHorse.trimcolor = TTUtils.StringToColor(preset.trimcolor);
			newHorse.teamcolor = TTUtils.StringToColor(preset.teamcolor);
			newHorse.oarcolor = TTUtils.StringToColor(preset.oarcolor);
			newHorse.shelltexture = preset.shelltexture;
			newHorse.trimtexture = preset.trimtexture;
			newHorse.teamtexture = preset.teamtexture;
			newHorse.oartexture = preset.oartexture;
			
			newHorse.name = names[count];

			hrses[count] = newHorse;
			count++;
		}

		return hrses;
	}

	public void StartHorsesWalkingToGate() {
		foreach(HorseController horseController in HorseControllers)
		{
			horseController.WalkToGate();
		}
	}

	public void StickHorsesInGate() {
		foreach(HorseController horseController in HorseControllers)
		{
			horseController.SnapIntoGate();
		}
	}

	public void SetAllHorsesIdle() {
		foreach(HorseController horseController in HorseControllers)
		{
			horseController.HorseIdle();
		}


	}

	public void SetAllHorsesRunning() {
		for (int i = 0; i < HorseControllers.Length; i++) {
			HorseControllers [i].HorseRun();
		}
	}
	
	public void SetAllHorsesDone() {
		foreach(HorseController horseController in HorseControllers)
		{
			horseController.HorseDone();
		}

	}

	public void PauseAllHorsePhysics() {
		foreach(HorseController horseController in HorseControllers)
		{
			horseController.PausePhysics();
		}
	}

	public void ResumeAllHorsePhysics() {
		foreach(HorseController horseController in HorseControllers)
		{
			horseController.ResumePhysics();
		}
	}

	/// <summary>
	/// The winner is fixed at first place, zero distance and the HUD's elapsed time.
	/// CalculateFinishTimeFromDistance relies on _winningHorse being set here first.
	/// </summary>
	public void FinalizeRaceResults(Horse winner) {
		winner.finishPos = 1;
		winner.finishDist = 0;
		winner.finishTime = GameplayHudScript.Instance.GetElapsedTime();

		this._winningHorse = winner;

		List<Horse> partialList = new List<Horse>();
		// Only horses found through a lane's current occupant and a parent HorseController get a
		// placing. Any other horse keeps whatever finish data it already had.
		foreach(LaneData data in LaneManager.Instance.LaneDataList) {
			if(data.CurHorseInLane != null) {
				HorseController hc = data.CurHorseInLane.GetComponentInParent<HorseController>();
				if(hc != null) {
					Horse h = hc.GetHorse();
					if(h != null && h != winner) {
						h.finishDist = data.GetDistanceToFinishFromCurHorse();
						partialList.Add(h);
					}
				}
			}
		}

		// Sorted ascending by distance left, so the horse nearest the line gets 2nd, the next 3rd,
		// and so on.
		partialList.Sort(delegate(Horse x, Horse y){ return x.finishDist.CompareTo(y.finishDist); });
		int idx = 2;

		string dbg = "\n1\t [" + winner.number + "]" + winner.name + "\t\t" + UIUtils.GetRaceTimeString(winner.finishTime) + "\t" + winner.finishDist + "\n";
		foreach(Horse h2 in partialList) {
			h2.finishPos = idx;
			h2.finishTime = this.CalculateFinishTimeFromDistance(h2.finishDist);

			dbg += idx + "\t [" + h2.number + "]" + h2.name + "\t\t" + UIUtils.GetRaceTimeString(h2.finishTime) + "\t" + h2.finishDist + "\n";
			idx++;
		}
		Logger.Debug(dbg);
	}

	/// <summary>
	/// Maps distance 0 to the winner's time and distMax to the winner's time plus 25s. distMax runs
	/// from 700 at tier 1 to 1400 at tier 10.
	/// </summary>
	private float CalculateFinishTimeFromDistance(float distance) {
		float retVal = 10.0f;
		float minTime = this._winningHorse.finishTime;
		float maxTime = this._winningHorse.finishTime + 25f;
		float distMax = TTUtils.MapRange(this._winningHorse.tier, 1, 10, 700f, 1400f);
		retVal = TTUtils.MapRange(distance, 0, distMax, minTime, maxTime);
		return retVal;
	}

	public Horse GetWinningHorse() {
		return this._winningHorse;
	}

	/// <summary>
	/// Falls back to the first controller when none is flagged as the user horse.
	/// </summary>
	public HorseController GetUserHorseController() {
		HorseController controller = HorseControllers[0];
		foreach(HorseController c in HorseControllers) {
			if(c.IS_USER_HORSE) {
				controller = c;
				break;
			}
		}
		return controller;
	}

	/// <summary>
	/// Deactivates each CPU horse's HorseTransform GameObject, leaving its controller component
	/// itself untouched.
	/// </summary>
	public void HideCPUHorses() {
		foreach(HorseController c in HorseControllers) {
			if(!c.IS_USER_HORSE) {
				c.HorseTransform.gameObject.SetActive(false);
			}
		}
	}
}
