/*
 * Loads upgrade definitions from '~'-delimited text into a tier → category → level lookup. It then
 * applies cash and premium cost overrides from dynamic data on top of them, once at construction
 * and again on every later download. It also keeps the running upgrade timers, each keyed by tier
 * and category with a completion time; static helpers on the Instance singleton start, query and
 * finish them, and WriteRecord and ReadRecord save and restore them. Levels live on each tier's
 * Horse, which this class reads and advances, and the max-upgrade achievement is granted once
 * every category of a horse passes MAX_UPGRADE_LEVEL.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PhotoFinish.Storage;

public class UpgradeManager : RecordWriter
{
    /// <summary>
    /// Maps a category, as text from the config lines, to that category's levels.
    /// </summary>
    public class TierUpgrades : Dictionary<string, UpgradeLevels>
    {
    }

    /// <summary>
    /// Maps a level number to its Upgrade; levels need not be contiguous, and a missing level makes
    /// GetUpgrade return null.
    /// </summary>
    public class UpgradeLevels : Dictionary<int, Upgrade>
    {
    }

    /// <summary>
    /// A running upgrade timer; completionDate is fixed when it starts, as the start time plus the
    /// upgrade's import_time in minutes.
    /// </summary>
    private class InProgressUpgrade
    {
        public int tier;
        public string category;
        public TTDateTime completionDate;
    }

    /// <summary>
    /// Set once by Initialize; the static timer methods reach the list through it and throw
    /// NullReferenceException if Initialize has not run.
    /// </summary>
    public static UpgradeManager Instance;

    /// <summary>
    /// Tier → category → level → Upgrade, filled from the config text and later edited in place by
    /// cost and time overrides.
    /// </summary>
    private Dictionary<int, TierUpgrades> tierUpgradesLookup;
    /// <summary>
    /// Searched linearly by tier and category; FindInProgressUpgrade returns the first match in
    /// list order.
    /// </summary>
    private List<InProgressUpgrade> _inProgressUpgrades = new List<InProgressUpgrade>();

    /// <summary>
    /// A horse's next level counts as maxed once it exceeds this value, that is, once it reaches 11
    /// after the level-10 upgrade is applied.
    /// </summary>
    private const int MAX_UPGRADE_LEVEL = 10;

    /// <summary>
    /// The lookup is built before any override is applied, because ChangeCostOfUpgrade can only
    /// edit upgrades that already exist in it.
    /// </summary>
    public UpgradeManager(string configData)
    {
        tierUpgradesLookup = new Dictionary<int, TierUpgrades>();
        // "\n"[0] is the newline character, so the text is split into one entry per line.
        string[] lines = configData.Split("\n"[0]);
        foreach (string line in lines)
        {
            string[] data = line.Split('~');
            // Lines without a '~', such as blank ones, are skipped; a line that has one must still
            // have at least 11 fields, or GetUpgradeFromData throws IndexOutOfRangeException.
            if (data.Length > 1)
            {
                Upgrade newUpgrade = GetUpgradeFromData(data);
                if (!tierUpgradesLookup.ContainsKey(newUpgrade.tier))
                {
                    tierUpgradesLookup[newUpgrade.tier] = new TierUpgrades();
                }
                TierUpgrades upgradeTier = tierUpgradesLookup[newUpgrade.tier];

                if (!upgradeTier.ContainsKey(newUpgrade.category))
                {
                    upgradeTier[newUpgrade.category] = new UpgradeLevels();
                }
                UpgradeLevels upgradeCategory = upgradeTier[newUpgrade.category];

                // A later line with the same tier, category and level replaces the earlier one;
                // two lines for tier 1, category "2", level 3 leave only the second.
                upgradeCategory[newUpgrade.level] = newUpgrade;
            }
        }

        // Subscribe to new data from server
        OnDataDownloaded(TTDynamicData.GetLocalDynamicData());
        // The call just before applies locally stored data so costs are overridden straight away;
        // each later download raises this event and reapplies its overrides over the current
        // values.
        TTDynamicData.OnDataDownloaded += OnDataDownloaded;
    }

    /// <summary>
    /// Only the first call builds the instance; later calls return at once and their configData is
    /// ignored.
    /// </summary>
    public static void Initialize(string configData)
    {
        if (Instance != null)
            return;

        Instance = new UpgradeManager(configData);
    }

    /// <summary>
    /// The "upgrade_cost_overrides" entry must convert to a dictionary from upgrade key to optional
    /// cash and premium costs. Any conversion or update exception is logged and swallowed, so costs
    /// already changed before it keep their new values.
    /// </summary>
    void OnDataDownloaded(Dictionary<string, JObject> friendlyDictionary)
    {
        if (friendlyDictionary.ContainsKey("upgrade_cost_overrides"))
        {
            Logger.Info("OnDataDownloaded ... found upgrade_cost_overrides", "cyan");
            try
            {
                var upgradeList = friendlyDictionary["upgrade_cost_overrides"].ToObject<Dictionary<string, DynamicUpgradeCostOverride>>();
                UpdateUpgradeDetailsFromDict(upgradeList);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }
        else
        {
            Logger.Warning("No upgrade_cost_overrides found.");
        }
    }

    void OnDestroy()
    {
        // Removes the handler so later downloads no longer edit this instance's costs.
        TTDynamicData.OnDataDownloaded -= OnDataDownloaded;
    }

    /// <summary>
    /// A null or empty dictionary changes nothing. Each key must split on '_' into exactly three
    /// parts, from which the words "tier", "upgrade" and "level" are removed before parsing;
    /// "tier2_upgrade3_level4" becomes tier 2, category 3, level 4. Keys failing either check are
    /// logged and skipped while the rest are still applied.
    /// </summary>
    public void UpdateUpgradeDetailsFromDict(Dictionary<string, DynamicUpgradeCostOverride> upgradeList)
    {
        if (upgradeList == null || upgradeList.Count <= 0)
        {
            Logger.Debug("No upgrade cost overrides found.");
            return;
        }
        foreach (KeyValuePair<string, DynamicUpgradeCostOverride> upgrade in upgradeList)
        {
            string key = upgrade.Key;
            string[] splitKey = key.Split('_');

            if (splitKey.Length == 3)
            {
                // Set defaults as -1, as assigning upgradeTier/category/level as 0 would be valid if the string can't be parsed
                int upgradeTier = -1;
                int upgradeCategory = -1;
                int upgradeLevel = -1;

                string t = splitKey[0].Replace("tier", string.Empty);
                string c = splitKey[1].Replace("upgrade", string.Empty);
                string l = splitKey[2].Replace("level", string.Empty);

                bool isTierValid = Int32.TryParse(t, out upgradeTier);
                bool isCatValid = Int32.TryParse(c, out upgradeCategory);
                bool isLevelValid = Int32.TryParse(l, out upgradeLevel);

                if (isTierValid && isCatValid && isLevelValid)
                {
                    DynamicUpgradeCostOverride upgradeDict = upgrade.Value;

                    // Cash and premium are applied independently, so an override may set one
                    // currency and leave the other as configured; a null value changes neither.
                    if (upgradeDict != null && upgradeDict.cash != null && upgradeDict.cash.HasValue)
                    {
                        int upgradeCash = upgradeDict.cash.Value;
                        Logger.Info($"Updating upgrade for {upgradeTier}_{upgradeCategory}_{upgradeLevel} cash to {(upgradeDict.cash)}", "magenta");
                        // The category travels as an integer and ChangeCostOfUpgrade turns it back
                        // into text, so it only matches config categories written as plain decimal
                        // numbers, such as "3" but not "03".
                        ChangeCostOfUpgrade(upgradeTier, upgradeCategory, upgradeLevel, "cash", upgradeCash);
                    }

                    if (upgradeDict != null && upgradeDict.premium != null && upgradeDict.premium.HasValue)
                    {
                        int upgradePremium = upgradeDict.premium.Value;
                        Logger.Info($"Updating upgrade for {upgradeTier}_{upgradeCategory}_{upgradeLevel} premium to {(upgradeDict.premium)}", "magenta");
                        ChangeCostOfUpgrade(upgradeTier, upgradeCategory, upgradeLevel, "premium", upgradePremium);
                    }
                }
                else
                {
                    Logger.Warning("Failed to parse upgrade id for - " + key);
                }
            }
            else
            {
                Logger.Warning("Failed to parse underscores for upgrade id for - " + key);
            }
        }
    }

    /// <summary>
    /// Only inProgressUpgrades2 is filled, with one UpgradeRecord per running timer carrying its
    /// tier, category and serialized completion date.
    /// </summary>
    public void WriteRecord(MainRecord record)
    {
        record.upgradeManager = new UpgradeManagerRecord();
        record.upgradeManager.inProgressUpgrades2 = new List<UpgradeRecord>();
        foreach (var inProgress in _inProgressUpgrades)
        {
            UpgradeRecord upgradeRecord = new UpgradeRecord();
            upgradeRecord.tier = inProgress.tier;
            upgradeRecord.category = inProgress.category;
            upgradeRecord.completionDate = RecordUtils.Serialize(inProgress.completionDate);
            record.upgradeManager.inProgressUpgrades2.Add(upgradeRecord);
        }
    }

    /// <summary>
    /// A missing upgrade record leaves the current list untouched; otherwise the list is replaced.
    /// A completion date that cannot be read falls back to the load time, so that timer counts as
    /// complete as soon as time moves past it.
    /// </summary>
    public void ReadRecord(MainRecord mainRecord)
    {
        UpgradeManagerRecord upgradeManagerRecord = mainRecord.upgradeManager;
        if (upgradeManagerRecord == null)
        {
            return;
        }

        _inProgressUpgrades.Clear();
        // This form keys entries by category only, so each restored timer takes the tier of the
        // horse active in UserHorseManager at the moment of loading.
        if (upgradeManagerRecord.inProgressUpgrades != null)
        {
            foreach (var entry in upgradeManagerRecord.inProgressUpgrades)
            {
                InProgressUpgrade upgradeRecord = new InProgressUpgrade();
                Horse activeHorse = UserHorseManager.GetActiveHorse();
                upgradeRecord.tier = activeHorse.tier;
                upgradeRecord.category = entry.Key;
                upgradeRecord.completionDate = RecordUtils.GetValueOrDefault(entry.Value.completionDate, TTDateTime.Now);
                _inProgressUpgrades.Add(upgradeRecord);
            }
        }
        else
        {
            // Used only when the dictionary form is null; each saved.tier must hold a value, since
            // .Value on an empty nullable throws.
            foreach (var saved in upgradeManagerRecord.inProgressUpgrades2)
            {
                InProgressUpgrade upgradeRecord = new InProgressUpgrade();
                upgradeRecord.tier = saved.tier.Value;
                upgradeRecord.category = saved.category;
                upgradeRecord.completionDate = RecordUtils.GetValueOrDefault(saved.completionDate, TTDateTime.Now);
                _inProgressUpgrades.Add(upgradeRecord);
            }
        }
    }

    /// <summary>
    /// The scan for a matching timer only logs; a new timer is added either way. A 30-minute
    /// import_time started at 12:00 completes at 12:30.
    /// </summary>
    public static void BeginUpgrade(Upgrade upgrade)
    {
        foreach (var inProgress in Instance._inProgressUpgrades)
        {
            if (inProgress.tier == upgrade.tier && inProgress.category == upgrade.category)
            {
                Logger.Error(string.Format("Overwriting upgrade that is already in progress! {0} {1}", upgrade.tier, upgrade.category));
                break;
            }
        }
        InProgressUpgrade inProgUpgrade = new InProgressUpgrade();
        inProgUpgrade.tier = upgrade.tier;
        inProgUpgrade.category = upgrade.category;
        // Later changes through ChangeTimeOnTimedUpgrade do not move this date, since it is
        // computed once here.
        inProgUpgrade.completionDate = TTDateTime.Now.AddMinutes(upgrade.import_time);
        Instance._inProgressUpgrades.Add(inProgUpgrade);
        Logger.Info(string.Format("Upgrade [{0}, {1}] will complete on {2}", inProgUpgrade.tier, inProgUpgrade.category, inProgUpgrade.completionDate), "cyan");
        PersistentData.SetDirty(false);
    }

    /// <summary>
    /// Reads the singleton's list through Instance, and returns null when no timer matches both
    /// tier and category.
    /// </summary>
    InProgressUpgrade FindInProgressUpgrade(int tier, string category)
    {
        foreach (var inProgress in Instance._inProgressUpgrades)
        {
            if (inProgress.tier == tier && inProgress.category == category)
            {
                return inProgress;
            }
        }
        return null;
    }

    public static void MarkUpgradeFinished(int tier, string category)
    {
        InProgressUpgrade upgrade = Instance.FindInProgressUpgrade(tier, category);
        if (upgrade == null)
        {
            Logger.Error("Tried to finish an in progress upgrade that didn't actually exist!");
            return;
        }
        // Only the timer is removed; the horse's upgrade level is not changed here.
        Instance._inProgressUpgrades.Remove(upgrade);
        PersistentData.SetDirty(false);
    }

    /// <summary>
    /// Logs an error and returns null when no timer exists for the pair.
    /// </summary>
    public static TTDateTime GetCompletionTime(int tier, string category)
    {
        InProgressUpgrade upgrade = Instance.FindInProgressUpgrade(tier, category);
        if (upgrade == null)
        {
            Logger.Error("Tried to get completion time for an in progress upgrade that didn't actually exist!");
            return null;
        }
        return upgrade.completionDate;
    }

    public static bool IsUpgradeInProgress(int tier, string category)
    {
        bool upgradeInProgress = false;
        InProgressUpgrade upgrade = Instance.FindInProgressUpgrade(tier, category);
        if (upgrade != null)
            upgradeInProgress = true;

        return upgradeInProgress;
    }

    /// <summary>
    /// True only while a timer exists and its completion date is strictly before now; the timer
    /// stays listed until MarkUpgradeFinished removes it, so this keeps returning true until then.
    /// </summary>
    public static bool IsUpgradeComplete(int tier, string category)
    {
        bool upgradeComplete = false;
        InProgressUpgrade upgrade = Instance.FindInProgressUpgrade(tier, category);
        if (upgrade != null && upgrade.completionDate < TTDateTime.Now)
            upgradeComplete = true;

        return upgradeComplete;
    }

    /// <summary>
    /// Indexes the lookup directly, so a tier with no config lines throws KeyNotFoundException
    /// instead of giving an empty list.
    /// </summary>
    public List<string> GetUpgradesList(int tier)
    {
        var upgradesList = new List<string>();
        foreach (string type in tierUpgradesLookup[tier].Keys)
        {
            upgradesList.Add(type);
        }
        return upgradesList;
    }

    /// <summary>
    /// Returns the live inner dictionary, so changes made through it alter the lookup; an unknown
    /// tier throws as in GetUpgradesList.
    /// </summary>
    public TierUpgrades GetTierUpgrades(int tier)
    {
        return tierUpgradesLookup[tier];
    }

    /// <summary>
    /// Each level of nesting is checked before indexing, so a missing tier, category or level
    /// yields null rather than an exception.
    /// </summary>
    public Upgrade GetUpgrade(int tier, string category, int level)
    {
        Upgrade upgrade = null;
        if (tierUpgradesLookup.ContainsKey(tier) &&
            tierUpgradesLookup[tier].ContainsKey(category) &&
            tierUpgradesLookup[tier][category].ContainsKey(level))
        {
            upgrade = tierUpgradesLookup[tier][category][level];
        }
        return upgrade;
    }

    /// <summary>
    /// The level comes from that tier's horse, so once its next level passes the highest configured
    /// one this returns null.
    /// </summary>
    public Upgrade GetNextUpgrade(int tier, string category)
    {
        Horse userHorse = UserHorseManager.GetHorseByTier(tier);
        int level = userHorse.GetNextUpgradeLevel(category);
        return GetUpgrade(tier, category, level);
    }

    /// <summary>
    /// A next level of 10 passes the check and becomes 11, one past MAX_UPGRADE_LEVEL; at 11
    /// nothing changes. The achievement check runs every time, even when the level did not move.
    /// </summary>
    public void AdvanceUpgradeLevel(int tier, string category)
    {
        Horse userHorse = UserHorseManager.GetHorseByTier(tier);
        var level = userHorse.GetNextUpgradeLevel(category);
        if (level <= MAX_UPGRADE_LEVEL)
        {
            ++level;
            userHorse.SetNextUpgradeLevel(category, level);
        }

        CheckForMaxOutAchievement(userHorse);
    }

    /// <summary>
    /// The achievement fires only when every category configured for the horse's tier has a next
    /// level above MAX_UPGRADE_LEVEL; with next levels 11, 11 and 10 the loop stops at the 10 and
    /// nothing is granted.
    /// </summary>
    public void CheckForMaxOutAchievement(Horse horse)
    {
        // Check for max out achievement
        // check for all the upgrades
        bool maxOut = true;
        List<string> upgradeList = GetUpgradesList(horse.tier);
        foreach (string upgradeCategory in upgradeList)
        {
            var level = horse.GetNextUpgradeLevel(upgradeCategory);
            if (level <= MAX_UPGRADE_LEVEL)
            {
                maxOut = false;
                break;
            }
        }

        if (maxOut)
        {
            AchievementManager.Instance.SetAchievementComplete("ach_maxupgrade");
        }
    }

    Upgrade GetUpgradeFromData(string[] data)
    {
        return new Upgrade
        {
            tier = Helpers.IntFromString(data[0]),
            category = data[1],
            level = Helpers.IntFromString(data[2]),
            name = data[3],
            cost_cash = Helpers.IntFromString(data[4]),
            cost_premium = Helpers.IntFromString(data[5]),
            import_time = Helpers.IntFromString(data[6]),
            boost_attr1 = Helpers.FloatFromString(data[7]),
            boost_attr2 = Helpers.FloatFromString(data[8]),
            boost_attr3 = Helpers.FloatFromString(data[9]),
            boost_attr4 = Helpers.FloatFromString(data[10])
        };
    }

    /// <summary>
    /// Uses the current region as the tier and each category's next level, skipping levels above 5
    /// until the championship is unlocked. Among upgrades with a positive boost for the named
    /// attribute, the largest boost wins, and on a tie the first one found is kept. An unknown
    /// attribute name or no match gives null.
    /// </summary>
    public Upgrade GetAnyAvailableUpgradeForAttribute(string attribute)
    {
        Upgrade bestUpgrade = null;
        bool unlockedChampionship = RegionDataManager.Instance.IsChampionshipUnlockedInRegion();
        List<string> categories = UpgradeManager.Instance.GetUpgradesList(RegionDataManager.Instance.CUR_REGION);
        foreach (string category in categories)
        {
            Upgrade upgrade = this.GetNextUpgrade(RegionDataManager.Instance.CUR_REGION, category);
            if (upgrade == null)
                continue;

            if (!unlockedChampionship && upgrade.level > 5)
                continue;

            // The four attribute names map to boost_attr1 through boost_attr4 in that order.
            switch (attribute)
            {
                case "Speed":
                    if (upgrade.boost_attr1 > 0.0f)
                    {
                        if (bestUpgrade == null || bestUpgrade.boost_attr1 < upgrade.boost_attr1)
                        {
                            bestUpgrade = upgrade;
                        }
                    }
                    break;
                case "Acceleration":
                    if (upgrade.boost_attr2 > 0.0f)
                    {
                        if (bestUpgrade == null || bestUpgrade.boost_attr2 < upgrade.boost_attr2)
                        {
                            bestUpgrade = upgrade;
                        }
                    }
                    break;
                case "Stamina":
                    if (upgrade.boost_attr3 > 0.0f)
                    {
                        if (bestUpgrade == null || bestUpgrade.boost_attr3 < upgrade.boost_attr3)
                        {
                            bestUpgrade = upgrade;
                        }
                    }
                    break;
                case "Finish":
                    if (upgrade.boost_attr4 > 0.0f)
                    {
                        if (bestUpgrade == null || bestUpgrade.boost_attr4 < upgrade.boost_attr4)
                        {
                            bestUpgrade = upgrade;
                        }
                    }
                    break;
            }
        }
        return bestUpgrade;
    }

    /// <summary>
    /// Same selection as GetAnyAvailableUpgradeForAttribute with one more filter first: cost_cash
    /// must not exceed the user's cash. With 500 cash, upgrades costing 400 and 600 leave only the
    /// 400 one in the running. The premium cost is not checked.
    /// </summary>
    public Upgrade GetBestAffordableUpgradeForAttribute(string attribute)
    {
        Upgrade bestUpgrade = null;
        UserDataManager userDataMgr = UserDataManager.Instance;
        User userData = userDataMgr.userData;
        bool unlockedChampionship = RegionDataManager.Instance.IsChampionshipUnlockedInRegion();
        List<string> categories = UpgradeManager.Instance.GetUpgradesList(RegionDataManager.Instance.CUR_REGION);
        foreach (string category in categories)
        {
            Upgrade upgrade = this.GetNextUpgrade(RegionDataManager.Instance.CUR_REGION, category);
            if (upgrade == null)
                continue;

            if (!unlockedChampionship && upgrade.level > 5)
                continue;

            // Check affordability before checking attributes.  
            // We don't need to go through the other attribute checks if
            // this is unaffordable as a baseline.
            if (upgrade.cost_cash > userData.cash)
            {
                continue;
            }

            switch (attribute)
            {
                case "Speed":
                    if (upgrade.boost_attr1 > 0.0f)
                    {
                        if (bestUpgrade == null || bestUpgrade.boost_attr1 < upgrade.boost_attr1)
                        {
                            bestUpgrade = upgrade;
                        }
                    }
                    break;
                case "Acceleration":
                    if (upgrade.boost_attr2 > 0.0f)
                    {
                        if (bestUpgrade == null || bestUpgrade.boost_attr2 < upgrade.boost_attr2)
                        {
                            bestUpgrade = upgrade;
                        }
                    }
                    break;
                case "Stamina":
                    if (upgrade.boost_attr3 > 0.0f)
                    {
                        if (bestUpgrade == null || bestUpgrade.boost_attr3 < upgrade.boost_attr3)
                        {
                            bestUpgrade = upgrade;
                        }
                    }
                    break;
                case "Finish":
                    if (upgrade.boost_attr4 > 0.0f)
                    {
                        if (bestUpgrade == null || bestUpgrade.boost_attr4 < upgrade.boost_attr4)
                        {
                            bestUpgrade = upgrade;
                        }
                    }
                    break;
            }
        }
        return bestUpgrade;
    }

    /// <summary>
    /// Method to find and change time in minutes on upgrade.
    /// </summary>
    /// <param name="tier">Tier of upgrade to find.</param>
    /// <param name="category">Category of upgrade to find.</param>
    /// <param name="level">Level of upgrade to find.</param>
    /// <param name="newTimeInMinutes">New value for upgrade, time in minutes.</param>
    public void ChangeTimeOnTimedUpgrade(int tier, int category, int level, int newTimeInMinutes)
    {
        // The category is turned into decimal text to match the config keys; a missing upgrade is
        // only logged.
        var upgradeToUpdate = GetUpgrade(tier, category.ToString(), level);
        if (upgradeToUpdate != null)
        {
            // This only affects upgrades started afterwards, because BeginUpgrade fixes each
            // completion date when the timer starts.
            upgradeToUpdate.import_time = newTimeInMinutes;
            tierUpgradesLookup[tier][category.ToString()][level] = upgradeToUpdate;
        }
        else
        {
            Logger.Warning($"Trying to change time of upgrade {tier}_{category}_{level} and failed");
        }
    }

    /// <summary>
    /// Method to find and change cost on upgrade. If currency is "premium" then we change the premium (gem) price, else default to cash price.
    /// </summary>
    /// <param name="tier">Tier of upgrade to find.</param>
    /// <param name="category">Category of upgrade to find.</param>
    /// <param name="level">Level of upgrade to find.</param>
    /// <param name="currency">Name of currency, "premium" or "cash"</param>
    /// <param name="newCost">New value for upgrade, new cost.</param>
    public void ChangeCostOfUpgrade(int tier, int category, int level, string currency, int newCost)
    {
        var upgradeToUpdate = GetUpgrade(tier, category.ToString(), level);
        if (upgradeToUpdate != null)
        {
            // Currency names are compared exactly; any other string, including "Cash", changes
            // neither cost.
            if (currency == "cash")
            {
                upgradeToUpdate.cost_cash = newCost;
            }
            else if (currency == "premium")
            {
                upgradeToUpdate.cost_premium = newCost;
            }
            tierUpgradesLookup[tier][category.ToString()][level] = upgradeToUpdate;
        }
        else
        {
            Logger.Warning($"Trying to change cost of upgrade {tier}_{category}_{level} and failed");
        }
    }
}

/// <summary>
/// Shape of each value in "upgrade_cost_overrides"; a null field leaves that currency's cost as it
/// is.
/// </summary>
public class DynamicUpgradeCostOverride
{
    public int? cash;
    public int? premium;
}
