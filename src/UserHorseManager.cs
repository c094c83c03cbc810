/*
 * Holds one Horse per tier from 1 to RegionDataManager's MAX_REGIONS, tracks the active tier, and
 * saves and restores both through WriteRecord and ReadRecord. Static helpers on the Instance
 * singleton look horses up, place a new horse in the next tier and decide whether breeding is open
 * by combining region locks with horse life stages. Restored data is announced through
 * OnUserHorseDataChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserHorseManager : RecordWriter
{
    public static UserHorseManager Instance;
    public delegate void DataChangedHandler();
    public static event DataChangedHandler OnUserHorseDataChanged;
    /// <summary>
    /// The null check skips the call when nobody has subscribed.
    /// </summary>
    public static void RaiseDataChanged()
    {
        if (UserHorseManager.OnUserHorseDataChanged != null)
            UserHorseManager.OnUserHorseDataChanged();
    }

    /// <summary>
    /// RegionDataManager.Instance must already exist, since the constructor reads MAX_REGIONS from
    /// it.
    /// </summary>
    public static void Initialize()
    {
        if (Instance != null)
            return;

        Instance = new UserHorseManager();
    }

    private Dictionary<int, Horse> horsesByTier;
    private int _activeHorseTier;

    /// <summary>
    /// A fresh game has only the tier 1 horse adult, born and grown at the current time; every
    /// other tier is unborn.
    /// </summary>
    public UserHorseManager()
    {
        _activeHorseTier = 1;
        horsesByTier = new Dictionary<int, Horse>();
        for (int i = 1; i <= RegionDataManager.Instance.MAX_REGIONS; ++i)
        {
            Horse horse = new Horse(i);
            if (i == 1)
            {
                horse.lifeStage = Horse.LifeStage.ADULT;
                TTDateTime dt = TTDateTime.Now;
                horse.bornDate = dt;
                horse.adultDate = dt;
            }
            else
            {
                horse.lifeStage = Horse.LifeStage.UNBORN;
            }
            horsesByTier[i] = horse;
        }
    }

    public void WriteRecord(MainRecord mainRecord)
    {
        UserHorseManagerRecord record = new UserHorseManagerRecord();
        record.horses = new Dictionary<int, HorseRecord>();
        foreach (var pair in this.horsesByTier)
        {
            record.horses.Add(pair.Key, pair.Value.GenerateRecord());
        }
        record.activeHorseTier = _activeHorseTier;
        mainRecord.horseManagerRecord = record;
    }

    /// <summary>
    /// A null record keeps the current horses. Each saved horse is built as tier 1, then made
    /// consistent with its saved key; tiers absent from the record are gone afterwards, and looking
    /// them up throws.
    /// </summary>
    public void ReadRecord(MainRecord mainRecord)
    {
        UserHorseManagerRecord record = mainRecord.horseManagerRecord;
        if (record == null)
        {
            return;
        }

        this.horsesByTier.Clear();
        foreach (var pair in record.horses)
        {
            Horse horse = new Horse(1);

            horse.InitializeFromRecord(pair.Value);
            horse.isManaged = true;
            horse.MakeConsistentWithTier(pair.Key);
            //ensure all horse attributes are in line with their upgrade levels
            horse.EnsureUpgradeBasedMinimumAttributes();
            this.horsesByTier.Add(pair.Key, horse);
        }

        // A missing saved tier keeps the current value.
        _activeHorseTier = RecordUtils.GetValueOrDefault(record.activeHorseTier, _activeHorseTier);
        if (InputThief.Instance != null)
        {
            InputThief.Instance.Deactivate();
        }
        // Raised last, after horses and active tier are in place, so listeners read the restored
        // state.
        RaiseDataChanged();
    }

    public static Horse GetHorseByTier(int tier)
    {
        return Instance.horsesByTier[tier];
    }

    public static Horse GetActiveHorse()
    {
        return Instance.horsesByTier[Instance._activeHorseTier];
    }

    public static int GetActiveHorseTier()
    {
        return Instance._activeHorseTier;
    }

    /// <summary>
    /// The slot is the active tier plus one, capped at MAX_REGIONS; with MAX_REGIONS 5 and tier 5
    /// active, the new horse replaces tier 5's own.
    /// </summary>
    public static void SetNextTierHorse(Horse newHorse)
    {
        var nextRegion = Math.Min(Instance._activeHorseTier + 1, RegionDataManager.Instance.MAX_REGIONS);
        newHorse.isManaged = true;
        Instance.horsesByTier[nextRegion] = newHorse;
    }

    public static void SetActiveTier(int idx)
    {
        // Out-of-range values are clamped, so 0 selects tier 1.
        Instance._activeHorseTier = Mathf.Clamp(idx, 1, RegionDataManager.Instance.MAX_REGIONS);
    }

    /// <summary>
    /// Returns the first FOAL in dictionary enumeration order, or null.
    /// </summary>
    public static Horse GetFoalIfExists()
    {
        Horse foal = null;
        foreach (Horse horse in Instance.horsesByTier.Values)
        {
            if (horse.lifeStage == Horse.LifeStage.FOAL)
            {
                foal = horse;
                break;
            }
        }
        return foal;
    }

    /// <summary>
    /// Open only when the current region is unlocked, the next is locked, the next tier's horse is
    /// unborn and the current one is adult. In the last region the next tier clamps to the current
    /// one, whose horse cannot be both unborn and adult, so the result is false.
    /// </summary>
    public static bool IsBreedingAvailable()
    {
        bool isAvailable = false;
        int curRegion = RegionDataManager.Instance.CUR_REGION;
        int nextHorseTier = Mathf.Clamp(curRegion + 1, 1, RegionDataManager.Instance.MAX_REGIONS);

        bool isCurRegionLocked = RegionDataManager.Instance.GetIsRegionLocked();
        bool isNextRegionLocked = RegionDataManager.Instance.GetIsRegionLocked(nextHorseTier);
        bool isBreedingTierUnborn = GetHorseByTier(nextHorseTier).lifeStage == Horse.LifeStage.UNBORN;
        bool isAtOreBreedingTier = GetHorseByTier(curRegion).lifeStage == Horse.LifeStage.ADULT;

        if (!isCurRegionLocked && isNextRegionLocked && isBreedingTierUnborn && isAtOreBreedingTier)
        {
            isAvailable = true;
        }

        return isAvailable;
    }
}
