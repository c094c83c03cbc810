/*
 * Tracks mission progress for regions numbered 1 through MAX_REGIONS. Initialize builds every
 * region, then fills each one with Mission entries parsed from tilde-separated config lines, filed
 * by their type string. Each RegionData keeps a 1-based cursor per mission type. CompleteMission
 * advances these cursors, and the query methods compare them with the dictionary counts, so a
 * cursor above Count means that type is finished. CUR_REGION is the default target whenever an
 * index argument is negative, and changing it raises static events. WriteRecord and ReadRecord
 * copy the state to and from a MainRecord, and most setters mark PersistentData dirty.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Serializable snapshot holding one RegionRecord per region index plus the active region.
/// </summary>
[Serializable]
public class RegionDataManagerRecord
{
   public Dictionary<int, RegionRecord> regions;
   /// <summary>
   /// Nullable, so a save without it lets ReadRecord fall back to region 1.
   /// </summary>
   public int? currentRegionIdx;
}


public class RegionDataManager : RecordWriter
{
    /// <summary>
    /// CreateBaseRegionData reads this only once, during Initialize, so changing it later adds no
    /// regions. NextRegion and GetMaxRegionUnlocked still read the current value.
    /// </summary>
    public int MAX_REGIONS = 10;

    /// <summary>
    /// Assigned only by Initialize; until then every caller of Instance sees null.
    /// </summary>
    public static RegionDataManager Instance;

    /// <summary>
    /// Active region and the default for methods given a negative index. _ChangeCurRegion raises
    /// values below 1 to 1 but sets no upper limit.
    /// </summary>
    public int CUR_REGION = 1;
    /// <summary>
    /// Written only by ChangeCurViewingRegion, so it can differ from CUR_REGION while a locked
    /// region is being viewed.
    /// </summary>
    public int CUR_VIEWING_REGION = 1;

    /// <summary>
    /// After CreateBaseRegionData every key from 1 to MAX_REGIONS exists. The indexer throws
    /// KeyNotFoundException for any other key instead of returning null.
    /// </summary>
    private Dictionary<int, RegionData> RegionDataHash;

    public RegionDataManager() {}

    public delegate void RegionChangeHandler(int newRegion);
    public delegate void ViewRegionChangeHandler(int newViewRegion);

    public static event RegionChangeHandler OnRegionChange;
    public static event ViewRegionChangeHandler OnViewRegionChange;

    /// <summary>
    /// The null check makes raising with no subscribers a no-op. The events are static, so
    /// subscribers do not depend on which instance raises them.
    /// </summary>
    public static void RaiseRegionChanged(int newRegion)
    {
        if (OnRegionChange != null)
        {
            OnRegionChange(newRegion);
        }
    }

    public static void RaiseViewRegionChanged(int newViewRegion)
    {
        if (OnViewRegionChange != null)
        {
            OnViewRegionChange(newViewRegion);
        }
    }

    /// <summary>
    /// A second call is ignored even if it passes different config. Regions must exist before
    /// LoadMissionData, because missions are stored into existing RegionData entries.
    /// </summary>
    public static void Initialize(string configData)
    {
        if (Instance == null)
        {
            Instance = new RegionDataManager();

            Instance.CUR_REGION = 1;
            Instance.CreateBaseRegionData();
            Instance.LoadMissionData(configData);
        }
    }

    // Change currently region/view UI , internal use only
    private void _ChangeCurRegion(int idx)
    {
        CUR_REGION = idx;

        // Clamping applies only to the field. For example, idx 0 stores 1, but SetActiveTier and
        // the event still receive 0.
        if (CUR_REGION < 1)
        {
            CUR_REGION = 1;
        }

        // With -1 this checks CUR_REGION after clamping, so the tier is activated only when that
        // region is unlocked.
        if (!GetIsRegionLocked(-1))
        {
            UserHorseManager.SetActiveTier(idx);
        }

        RaiseRegionChanged(idx);
    }

    /// <summary>
    ///  some ui element called this function to change region
    /// </summary>
    public void ChangeCurRegion(int idx)
    {
        _ChangeCurRegion(idx);

        // Passes false here, whereas the progress setters below pass true.
        PhotoFinish.Storage.PersistentData.SetDirty(false);
    }

    public void ChangeCurViewingRegion(int idx)
    {
        CUR_VIEWING_REGION = idx;
        // The active region follows the viewed one only when the viewed region is unlocked and
        // that tier's horse is an adult. The horse lookup is skipped for locked regions because of
        // short-circuiting. The view event always fires.
        if (!GetIsRegionLocked(idx) &&
            UserHorseManager.GetHorseByTier(idx).lifeStage == Horse.LifeStage.ADULT)
        {
            _ChangeCurRegion(idx);
        }

        RaiseViewRegionChanged(idx);
    }

    public void WriteRecord(MainRecord mainRecord)
    {
        // A fresh record is built on each call, replacing whatever mainRecord held before.
        RegionDataManagerRecord record = new RegionDataManagerRecord();
        record.regions = new Dictionary<int, RegionRecord>();
        foreach (KeyValuePair<int, RegionData> entry in RegionDataHash)
        {
            record.regions.Add(entry.Key, entry.Value.GenerateRecord());
        }
        record.currentRegionIdx = CUR_REGION;
        mainRecord.regionDataManagerRecord = record;
    }

    public void ReadRecord(MainRecord mainRecord)
    {
        RegionDataManagerRecord record = mainRecord.regionDataManagerRecord;
        // A null record leaves the defaults from Initialize in place.
        if (record != null)
        {

            foreach (KeyValuePair<int, RegionRecord> entry in record.regions)
            {
                // Every saved key must already be a region here, or the indexer throws. Regions
                // absent from the save keep their defaults.
                RegionDataHash[entry.Key].InitializeFromRecord(entry.Value);
            }

            // Going through _ChangeCurRegion also runs SetActiveTier and raises OnRegionChange,
            // but does not call SetDirty.
            _ChangeCurRegion(record.currentRegionIdx.GetValueOrDefault(1));
        }
    }

	void CreateBaseRegionData()
	{
		RegionDataHash = new Dictionary<int, RegionData>();
		
		for (int i = 1; i <= MAX_REGIONS; i++)
		{
			// Passes false only for region 1 and true for every other region.
			RegionData newRegion = new RegionData(i, (i != 1));
			RegionDataHash[i] = newRegion;
		}
	}

	void LoadMissionData(string configData)
	{
		// "\n"[0] is the newline char. Lines are split on '\n' only, so any '\r' stays at the end
		// of the last field.
		string[] lines = configData.Split("\n"[0]);
		foreach(string line in lines)
		{
			string[] fields = line.Split('~');
			// Needs at least eleven fields, indices 0 to 10. Shorter lines, such as blank ones,
			// are skipped without logging.
			if(fields.Length > 10)
			{
				Mission mission = CreateMissionStruct(fields);
				AddMissionToRegionData(mission);
			}
		}
	}

	Mission CreateMissionStruct(string[] data)
	{
		Mission mission = new Mission();
		// Column order: region, type, idx, objective, reward, energy cost, four required
		// attributes, then length.
		mission.region = Helpers.IntFromString(data[0]);
		mission.type = data[1];
		mission.idx = Helpers.IntFromString(data[2]);
		mission.objective = data[3];
		// Parsed as int and cast to uint, so a negative value would wrap around.
		mission.reward =  (uint)Helpers.IntFromString(data[4]);
		mission.energycost = Helpers.IntFromString(data[5]);
		mission.req_attr1 = Helpers.FloatFromString(data[6]);
		mission.req_attr2 = Helpers.FloatFromString(data[7]);
		mission.req_attr3 = Helpers.FloatFromString(data[8]);
		mission.req_attr4 = Helpers.FloatFromString(data[9]);
		mission.req_attr5 = 0f;
		mission.length = RaceType.RaceLength.SPRINT;
		// Split never yields null entries. Only the exact, case-sensitive text "full" selects
		// FULL; anything else stays SPRINT.
		if (data[10] != null && data[10] == "full")
		{
			mission.length = RaceType.RaceLength.FULL;
		}
		mission.weather = RaceType.RaceWeather.CLEAR;
		// Starts false; AddMissionToRegionData sets it true for Major Event and Championship
		// missions.
		mission.lockedreqs = false;
		return mission;
	}

	void AddMissionToRegionData(Mission m)
	{
		// Missions whose region is outside 1 to MAX_REGIONS are logged by mission idx and dropped.
		if (m.region >= 1 && m.region <= MAX_REGIONS)
		{
			RegionData r = RegionDataHash[m.region];
			if (r != null)
			{
				// Indexer assignment means a repeated idx for the same region and type overwrites
				// the earlier mission. Unknown type strings are silently ignored. The count-based
				// checks below assume idx values run 1 to Count.
				switch(m.type)
				{
				case "FTUE Race":
					r.FTUEMissions[m.idx] = m;
					break;
				case "Exhibition Race":
					r.AmateurMissions[m.idx] = m;
					break;
				case "Major Event":
					m.lockedreqs = true;
					r.MajorMissions[m.idx] = m;
					break;
				case "Warmup Race":
					r.TrainingMissions[m.idx] = m;
					break;
				case "Championship":
					m.lockedreqs = true;
					r.ChampionshipMissions[m.idx] = m;
					break;
				default:
					break;
				}
			}
			else
			{
				Logger.Error("Oh no, region data failure for " + m.region);
			}
		}
		else
		{
			Logger.Error("ERROR - MISSION HAS INVALID REGION. --- " + m.idx);
		}
	}

	#region Mission Progress query methods
	/// <summary>
	/// idx above 0 picks that region; otherwise CUR_REGION is used. A type counts as complete once
	/// its cursor passes Count, e.g. 5 majors with curIdxMajor 6 gives true. Warmup, FTUE and
	/// unknown types return false.
	/// </summary>
	public bool IsEventTypeComplete(string raceType, int idx = -1)
	{
		bool r = false;

		RegionData region = RegionDataHash[CUR_REGION];
		if (idx > 0)
		{
			region = RegionDataHash[idx];
		}
		if (region != null)
		{
			switch (raceType)
			{
			case "Exhibition Race":
				if (region.curIdxAmateur > region.AmateurMissions.Count) { r = true; }
				break;
			case "Major Event":
				if (region.curIdxMajor > region.MajorMissions.Count) { r = true; }
				break;
			case "Championship":
				if (region.curIdxChampionship > region.ChampionshipMissions.Count) { r = true; }
				break;
			default:
				break;
			}
		}

		return r;
	}

	/// <summary>
	/// True while the cursor sits on the final mission, e.g. curIdxMajor 5 of 5. After completion
	/// the cursor is 6 and this returns false.
	/// </summary>
	public bool IsLastEvent(string raceType, int idx = -1)
	{
		bool r = false;

		RegionData region = RegionDataHash[CUR_REGION];
		if (idx > 0)
		{
			region = RegionDataHash[idx];
		}
		if (region != null)
		{
			switch (raceType)
			{
			case "Exhibition Race":
				if (region.curIdxAmateur == region.AmateurMissions.Count) { r = true; }
				break;
			case "Major Event":
				if (region.curIdxMajor == region.MajorMissions.Count) { r = true; }
				break;
			case "Championship":
				if (region.curIdxChampionship == region.ChampionshipMissions.Count) { r = true; }
				break;
			default:
				break;
			}
		}
		
		return r;
	}

	/// <summary>
	/// Locked regions show the LOCKED text for every type. Otherwise the result is "cursor/count",
	/// e.g. "3/5", or COMPLETE once the cursor passes the count. Warmup and unknown types return an
	/// empty string.
	/// </summary>
	public string GetFriendlyCountStringForMissionProgress(string raceType, int idx = -1)
	{
		string r = string.Empty;

		RegionData region = RegionDataHash[CUR_REGION];
		if (idx > 0)
		{
			region = RegionDataHash[idx];
		}
		
		if (region != null)
		{
			if (region.isLocked)
			{
				r = iLoc.T(LocalizationKey.LOCKED);
			}
			else
			{
				switch (raceType)
                {
                    case "Exhibition Race":
                        if (region.curIdxAmateur > region.AmateurMissions.Count) { r = iLoc.T(LocalizationKey.COMPLETE); }
                        else { r = region.curIdxAmateur + "/" + region.AmateurMissions.Count; }
                        break;
                    case "Major Event":
                        if (region.curIdxMajor > region.MajorMissions.Count) { r = iLoc.T(LocalizationKey.COMPLETE); }
                        else { r = region.curIdxMajor + "/" + region.MajorMissions.Count; }
                        break;
                    case "Warmup Race":
                        break;
                    case "Championship":
                        // The raw idx is passed on, so -1 resolves to CUR_REGION in both this
                        // method and the region chosen above.
                        if (!IsChampionshipUnlockedInRegion(idx)) { r = iLoc.T(LocalizationKey.LOCKED); }
                        else if (region.curIdxChampionship > region.ChampionshipMissions.Count) { r = iLoc.T(LocalizationKey.COMPLETE); }
                        else { r = region.curIdxChampionship + "/" + region.ChampionshipMissions.Count; }
                        break;
                    default:
                        break;
                }
			}
		}

		return r;
	}
	#endregion

	#region Query methods
	public Mission GetCurFTUEMission()
	{
		Mission curFTUE = null;
		if (RegionDataHash[CUR_REGION] != null)
		{
			RegionData region = RegionDataHash[CUR_REGION];
			// Count >= cursor returns null once the cursor passes the last mission, e.g. 3
			// missions with cursor 4.
			if (region != null && region.FTUEMissions.Count >= region.curIdxFTUE)
			{
				curFTUE = region.FTUEMissions[region.curIdxFTUE];
			}
		}

		return curFTUE;
	}
	
	public Mission GetCurAmateurMission(int idx = -1)
	{
		int region = idx;
		// Only negative values fall back to CUR_REGION; 0 is used as a key as it stands, unlike
		// the idx > 0 checks above.
		if (idx < 0)
		{
			region = CUR_REGION;
		}
		
		Mission mission = null;
		if (RegionDataHash[region] != null)
		{
			RegionData r = RegionDataHash[region];
			if (r != null && r.AmateurMissions.Count >= r.curIdxAmateur)
			{
				mission = r.AmateurMissions[r.curIdxAmateur];
			}
		}
		
		return mission;
	}

	public Mission GetCurMajorMission(int idx = -1)
	{
		int region = idx;
		if (idx < 0)
		{
			region = CUR_REGION;
		}
		
		Mission mission = null;
		if (RegionDataHash[region] != null)
		{
			RegionData r = RegionDataHash[region];
			if (r != null && r.MajorMissions.Count >= r.curIdxMajor)
			{
				mission = r.MajorMissions[r.curIdxMajor];
			}
		}
		
		return mission;
	}

    /// <summary>
    /// Returns the major cursor while it is within range. Once every major is done it returns 1,
    /// e.g. 5 majors with cursor 6 gives 1.
    /// </summary>
    public int GetCurrentMajorMissionIndex(int idx = -1)
    {
        int mMissionIdx = 1;
        int region = idx;
        if (idx < 0)
        {
            region = CUR_REGION;
        }

        if (RegionDataHash[region] != null)
        {
            RegionData r = RegionDataHash[region];
            if (r != null && r.MajorMissions.Count >= r.curIdxMajor)
            {
                mMissionIdx = r.curIdxMajor;
            }
        }

        return mMissionIdx;
    }

	public Mission GetCurTrainingMission(int idx = -1)
	{
		int region = idx;
		if (idx < 0)
		{
			region = CUR_REGION;
		}
		
		Mission mission = null;
		if (RegionDataHash[region] != null)
		{
			RegionData r = RegionDataHash[region];
			// CompleteMission wraps the warmup cursor back to 1, so it normally stays within
			// range.
			if (r != null && r.TrainingMissions.Count >= r.curIdxTraining)
			{
				mission = r.TrainingMissions[r.curIdxTraining];
			}
		}
		
		return mission;
	}

	public Mission GetCurChampionshipMission(int idx = -1)
	{
		int region = idx;
		if (idx < 0)
		{
			region = CUR_REGION;
		}
		
		Mission mission = null;
		if (RegionDataHash[region] != null)
		{
			RegionData r = RegionDataHash[region];
			if (r != null && r.ChampionshipMissions.Count >= r.curIdxChampionship)
			{
				mission = r.ChampionshipMissions[r.curIdxChampionship];
			}
		}
		
		return mission;
	}
	#endregion

	#region Debug methods
	/// <summary>
	/// Direct lookup with no range guard. FTUE and unknown types return null.
	/// </summary>
	public Mission GetDebugMission(int region, int missionIdx, string type)
	{
		RegionData r = RegionDataHash[region];
		if (type == "Exhibition Race")
		{
			return r.AmateurMissions[missionIdx];
        }
        else if (type == "Major Event")
		{
			return r.MajorMissions[missionIdx];
		}
		else if (type == "Warmup Race")
		{
			return r.TrainingMissions[missionIdx];
		}
		else if (type == "Championship")
		{
			return r.ChampionshipMissions[missionIdx];
		}

		return null;
	}
	#endregion

	#region Public methods
	public void NextRegion()
	{
		// Keeps the region within 1 to MAX_REGIONS and goes through ChangeCurRegion, so the event
		// fires. Lock status is not checked here.
		if (CUR_REGION < MAX_REGIONS)
		{
			ChangeCurRegion(CUR_REGION+1);
		}
	}
	
	public void PrevRegion()
	{
		if (CUR_REGION > 1)
		{
			ChangeCurRegion(CUR_REGION-1);
		}
	}

	public int GetCurRaceTypeIndexForRegion(string type, int region)
	{
		RegionData r = RegionDataHash[region];
		// Returns 1 for unknown types or a null region.
		int retVal = 1;
		if (r != null)
		{
			switch(type)
			{
			case "FTUE Race":
				retVal = r.curIdxFTUE;
				break;
			case "Exhibition Race":
				retVal = r.curIdxAmateur;
				break;
			case "Major Event":
				retVal = r.curIdxMajor;
				break;
			case "Warmup Race":
				retVal = r.curIdxTraining;
				break;
			case "Championship":
				retVal = r.curIdxChampionship;
				break;
			default:
				break;
			}
		}
		return retVal;
	}
	
	public void SetCurRaceTypeIndexForRegion(string type, int region, int index)
	{
		RegionData r = RegionDataHash[region];
		if (r != null)
		{
			switch(type)
			{
			case "FTUE Race":
				r.curIdxFTUE = index;
				break;
			case "Exhibition Race":
				r.curIdxAmateur = index;
				break;
			case "Major Event":
				r.curIdxMajor = index;
				break;
			case "Warmup Race":
				r.curIdxTraining = index;
				break;
			case "Championship":
				r.curIdxChampionship = index;
				break;
			default:
				break;
			}
		}
        
		// Marks dirty even when the type matched no case.
		PhotoFinish.Storage.PersistentData.SetDirty(true);
	}

	public void CompleteMission(Mission m)
	{
		// m.region must be an existing key.
		RegionData r = RegionDataHash[m.region];
		switch(m.type)
		{
		case "FTUE Race":
			r.curIdxFTUE++;
			break;
		case "Exhibition Race":
			r.curIdxAmateur++;
			break;
		case "Major Event":
            // Runs on every major completion, not only the first.
            AchievementManager.Instance.SetAchievementComplete("ach_firstmajor");
			r.curIdxMajor++;
			break;
		case "Warmup Race":
			r.curIdxTraining++;
			// Warmups loop. With 3 warmups, cursor 3 goes to 4 and wraps to 1. The other types
			// keep growing past Count, which is how completion is detected.
			if (r.curIdxTraining > r.TrainingMissions.Count)
			{
				r.curIdxTraining = 1;
			}
			break;
		case "Championship":
			r.curIdxChampionship++;
			break;
		default:
			break;
		}
		PhotoFinish.Storage.PersistentData.SetDirty(true);
	}
	#endregion

	#region Region data methods
	public bool GetIsRegionLocked(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}

		bool locked = true;
		// Unlike the other lookups here, an unknown region returns true (locked) instead of
		// throwing.
		if (RegionDataHash.ContainsKey(regionIdx))
		{
			RegionData r = RegionDataHash[regionIdx];
			locked = r.isLocked;
		}
		
		return locked;
	}
	
	
	public void SetRegionLockStatus(int regionIdx, bool locked)
	{
		RegionData r = RegionDataHash[regionIdx];
		r.isLocked = locked;
		PhotoFinish.Storage.PersistentData.SetDirty(true);
	}

	public bool IsRegionDefeated(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		RegionData region = RegionDataHash[regionIdx];
		bool defeated = false;
		if (region != null)
		{
			// A region counts as defeated once every Major Event is done; other types are ignored.
			if (region.curIdxMajor > region.MajorMissions.Count) { defeated = true; }
		}
		else
		{
            TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Error, "region_data_manager", "Checking IsRegionDefeated() on regionIdx " + regionIdx);
		}
		return defeated;
	}

	public bool DidCompleteCircuitAndPremierInRegion(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		RegionData region = RegionDataHash[regionIdx];
		bool completed = false;
		if (region != null)
		{
			// Both the Major Event and the Exhibition Race cursors must have passed their counts.
			if ((region.curIdxMajor > region.MajorMissions.Count) && 
			    (region.curIdxAmateur > region.AmateurMissions.Count)) { completed = true; }
		}
		else
		{
			TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Error, "region_data_manager", "Checking DidCompleteCircuitAndPremierInRegion() on regionIdx " + regionIdx);
		}
		return completed;
	}

	public bool IsChampionshipUnlockedInRegion(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		RegionData region = RegionDataHash[regionIdx];
		bool unlocked = false;
		if (region != null)
		{
			// Championship unlocked at completion of 4 major events
			if (region.curIdxMajor > 4) { unlocked = true; }
		}
		else
		{
            TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Error, "region_data_manager", "Checking IsChampionshipUnlockedInRegion() on regionIdx " + regionIdx);
		}
		return unlocked;
	}

	public bool DidCompleteChampionshipInRegion(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		RegionData region = RegionDataHash[regionIdx];
		bool completed = false;
		if (region != null)
		{
			// Same past-Count rule as the other completion checks, applied to championships.
			if (region.curIdxChampionship > region.ChampionshipMissions.Count) { completed = true; }
		}
		else
		{
            TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Error, "region_data_manager", "Checking DidCompleteChampionshipInRegion() on regionIdx " + regionIdx);
		}
		return completed;
	}
	
	public bool IsPreviousRegionDefeated(int regionIdx, out string message)
	{
		message = string.Empty;
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		// Use previous region for comparison
		regionIdx--;
		if (regionIdx < 1) { regionIdx = 1; }
		if (regionIdx > MAX_REGIONS) { regionIdx = MAX_REGIONS; }
		RegionData region = RegionDataHash[regionIdx];
		bool defeated = false;
		if (region != null)
		{
			if (region.curIdxMajor > region.MajorMissions.Count) { defeated = true; }
		}
		else
		{
            TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Error, "region_data_manager", "Checking IsPreviousRegionDefeated() on regionIdx " + regionIdx);
		}
		// Reports completed majors as cursor minus 1. For example, regionIdx 3 with region 2 at
		// cursor 4 of 5 gives "Tier 2 premier races won: 3/5".
		message = "Tier " + regionIdx + " premier races won: " + (region.curIdxMajor - 1) + "/" + region.MajorMissions.Count;
		return defeated;
	}

	public bool HasSeenRegionDefeatedPopup(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		RegionData region = RegionDataHash[regionIdx];

		// These popup flags are read directly, so an unknown index throws.
		return region.sawDefeatedPopup;
	}
	
	public void SetHasSeenRegionDefeatedPopup(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		RegionData region = RegionDataHash[regionIdx];
		region.sawDefeatedPopup = true;
		PhotoFinish.Storage.PersistentData.SetDirty(true);
	}

	public bool HasSeenChampionshipUnlockedPopup(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		RegionData region = RegionDataHash[regionIdx];
		return region.sawChampionshipUnlockedPopup;
	}
	
	public void SetHasSeenChampionshipUnlockedPopup(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		RegionData region = RegionDataHash[regionIdx];
		region.sawChampionshipUnlockedPopup = true;
		PhotoFinish.Storage.PersistentData.SetDirty(true);
	}

	public bool HasSeenBreedingPopupInRegion(int regionIdx = -1)
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}

		bool hasBeenUnlocked = true;
		// Overwrites the initial true, so the result is always the stored flag.
		hasBeenUnlocked = RegionDataHash[regionIdx].sawBreedingPopup;

		return hasBeenUnlocked;
	}

	public void SetHasSeenRegionBreedingPopup( int regionIdx = -1 )
	{
		if (regionIdx < 0)
		{
			regionIdx = CUR_REGION;
		}
		RegionData region = RegionDataHash[regionIdx];
		region.sawBreedingPopup = true;
		PhotoFinish.Storage.PersistentData.SetDirty(true);
	}
    #endregion

    #region Exposed to UI methods
	/// <summary>
	/// Always reads region 1, and idx must be an existing Major Event key.
	/// </summary>
	public Mission GetRegionOneMajorRaceFromIndex(int idx)
	{
		Mission m = null;
		if (RegionDataHash[1] != null)
		{
			RegionData r = RegionDataHash[1];
			if (r != null)
			{
				m = r.MajorMissions[idx];
			}
		}
		
		return m;
	}

    /// <summary>
    /// Returns highest unlocked region
    /// </summary>
    public int GetMaxRegionUnlocked()
    {
        // Returns the highest unlocked index even if lower regions are locked, or 0 when none is
        // unlocked. For example, with regions 1 and 3 unlocked it returns 3.
        int unlocked = 0;
        for (int i = 1; i <= MAX_REGIONS; i++)
        {
            if (!RegionDataHash[i].isLocked)
            {
                unlocked = i;
            }
        }
        return unlocked;
    }
	#endregion
}
