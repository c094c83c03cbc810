/*
 * Holds one region's progress: a current index for each of five mission kinds, a mission
 * dictionary per kind, a lock flag and three popup-seen flags. The constructor starts every index
 * at 1, creates empty dictionaries and clears the popup flags, while the caller chooses the lock
 * state. InitializeFromRecord overwrites the ten scalar fields from a saved RegionRecord, passing
 * each current value to RecordUtils.GetValueOrDefault as its fallback. GenerateRecord copies the
 * same ten fields back out. The mission dictionaries are never read from or written to a record.
 */
using System.Collections.Generic;


public class RegionData
{
    public int index;

    public int curIdxAmateur;
    public int curIdxMajor;
    public int curIdxTraining;
    public int curIdxFTUE;
    public int curIdxChampionship;

    public Dictionary<int, Mission> AmateurMissions;
    public Dictionary<int, Mission> MajorMissions;
    public Dictionary<int, Mission> TrainingMissions;
    public Dictionary<int, Mission> FTUEMissions;
    public Dictionary<int, Mission> ChampionshipMissions;

    public bool isLocked;
    public bool sawDefeatedPopup;
    public bool sawBreedingPopup;
    public bool sawChampionshipUnlockedPopup;

    public RegionData(int region, bool isLocked = true)
    {
        index = region;
        // Mission indices start at 1, not 0.
        curIdxAmateur = 1;
        curIdxMajor = 1;
        curIdxTraining = 1;
        curIdxFTUE = 1;
        curIdxChampionship = 1;

        FTUEMissions = new Dictionary<int, Mission>();
        AmateurMissions = new Dictionary<int, Mission>();
        MajorMissions = new Dictionary<int, Mission>();
        TrainingMissions = new Dictionary<int, Mission>();
        ChampionshipMissions = new Dictionary<int, Mission>();

        this.isLocked = isLocked;
        this.sawDefeatedPopup = false;
        this.sawBreedingPopup = false;
        this.sawChampionshipUnlockedPopup = false;
    }

    /// <summary>
    /// Call this after the constructor so the fallbacks are the constructor defaults. It returns
    /// this so load can chain, as in new RegionData(r).InitializeFromRecord(rec).
    /// </summary>
    public RegionData InitializeFromRecord(RegionRecord record)
    {
        index = RecordUtils.GetValueOrDefault(record.index, index);
        curIdxAmateur = RecordUtils.GetValueOrDefault(record.curIdxAmateur, curIdxAmateur);
        curIdxMajor = RecordUtils.GetValueOrDefault(record.curIdxMajor, curIdxMajor);
        curIdxTraining = RecordUtils.GetValueOrDefault(record.curIdxTraining, curIdxTraining);
        curIdxFTUE = RecordUtils.GetValueOrDefault(record.curIdxFTUE, curIdxFTUE);
        curIdxChampionship = RecordUtils.GetValueOrDefault(record.curIdxChampionship, curIdxChampionship);
        isLocked = RecordUtils.GetValueOrDefault(record.isLocked, isLocked);
        sawDefeatedPopup = RecordUtils.GetValueOrDefault(record.sawDefeatedPopup, sawDefeatedPopup);
        sawBreedingPopup = RecordUtils.GetValueOrDefault(record.sawBreedingPopup, sawBreedingPopup);
        sawChampionshipUnlockedPopup = RecordUtils.GetValueOrDefault(record.sawChampionshipUnlockedPopup, sawChampionshipUnlockedPopup);

        return this;
    }

    /// <summary>
    /// Writes exactly the ten fields that InitializeFromRecord reads, so a save and load round trip
    /// keeps them. Missions are not part of the record.
    /// </summary>
    public RegionRecord GenerateRecord()
    {
        return new RegionRecord
        {
            index = this.index,
            curIdxAmateur = this.curIdxAmateur,
            curIdxMajor = this.curIdxMajor,
            curIdxTraining = this.curIdxTraining,
            curIdxFTUE = this.curIdxFTUE,
            curIdxChampionship = this.curIdxChampionship,
            isLocked = this.isLocked,
            sawDefeatedPopup = this.sawDefeatedPopup,
            sawBreedingPopup = this.sawBreedingPopup,
            sawChampionshipUnlockedPopup = this.sawChampionshipUnlockedPopup,
        };
    }
}
