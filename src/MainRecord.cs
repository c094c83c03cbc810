// The saved player state, one record per RecordWriter, stored as JSON by PersistentData.
// Value fields are nullable so a missing entry falls back to the writer's default (RecordUtils).
// Dates are TTDateTime text (RecordUtils.Serialize). RegionDataManagerRecord lives in RegionDataManager.cs,
// AchievementRecord in AchievementManager.cs.
using System;
using System.Collections.Generic;

/// <summary>
/// PersistentData serializes this root object. Each section stays null until its RecordWriter
/// writes it into the record. Sync serializes with NullValueHandling.Ignore, so null sections and
/// null fields are left out of save.json entirely.
/// </summary>
[Serializable]
public class MainRecord
{
	public UserRecord user;
	public LocalizationRecord localization;
	public RegionDataManagerRecord regionDataManagerRecord;
	public UserHorseManagerRecord horseManagerRecord;
	public UpgradeManagerRecord upgradeManager;
	public TrainingManagerRecord trainingManager;
	public AchievementRecord achievementRecord;
}

[Serializable]
public class UserRecord
{
	public string deviceId;
	public string facebookId;
	public int? age;
	public string firstName;
	public string lastName;
	public string nickName;
	public string email;
	public string gender;
	/// <summary>
	/// Cash alone is unsigned (uint?), so it holds 0 to 4,294,967,295. Premium, energy and xp are
	/// signed int?.
	/// </summary>
	public uint? cash;
	public int? premium;
	public int? energy;
	public int? xp;
	public int? totalCashPurchased;
	public int? totalPremiumPurchased;
	public int? highestIAPSpend;
	public int? totalIAPSpend;
	public string installDate;
	public string lastBonusDate;
	public int? totalMissions;
	public string parseObjectId;
	public string ownedJockeyParts;
	public string equippedJockeyParts;
	public int? ftuePhaseIndex;
	public bool? gotFreeFacebookStuff;
	public bool? learnedStartMechanic;
	public bool? learnedWhipMechanic;
	public string rateVersion;
	public string lastEnergyFill;
	public float? elapsedGameTime;
	public bool? firstTimeEnergyGrant;
	public bool? isFirstTimeOfferAvailable;
	public bool? isFirstTimeEnergyBundleAvailable;
	public bool? isNewUser;
	public bool? hasDeniedAndroidPermissions;
	public int? latestTargetedOfferTier;
	public float? dynamicDifficultyFudge;
	public int? dailyBonusNotifIndex;
	public int? raceCrowns;
	public string lastCrownBoxClaimDate;
	/// <summary>
	/// Null when the save has no entry for it, so readers must handle a null list as well as an
	/// empty one.
	/// </summary>
	public List<string> purchasedHorseTextures;
	public bool? hasSeenChampionshipModeBootPopup;
	public int? consecutiveDaysPlayed;
	public int? adsWatchedToday;
	public int? wagerAttempts;
	public int? winStreak;
	public string profilePicUrl;
}

[Serializable]
public class LocalizationRecord
{
	public string language;
}

[Serializable]
public class RegionRecord
{
	public int? index;
	public int? curIdxAmateur;
	public int? curIdxMajor;
	public int? curIdxTraining;
	public int? curIdxFTUE;
	public int? curIdxChampionship;
	public bool? isLocked;
	public bool? sawDefeatedPopup;
	public bool? sawBreedingPopup;
	public bool? sawChampionshipUnlockedPopup;
}

[Serializable]
public class UserHorseManagerRecord
{
	/// <summary>
	/// Newtonsoft writes int dictionary keys as JSON property names, so a horse under key 3 is
	/// saved as "3" and parsed back to the int 3 on Load.
	/// </summary>
	public Dictionary<int, HorseRecord> horses;
	public int? activeHorseTier;
}

[Serializable]
public class HorseRecord
{
	public string name;
	public string jockeyname;
	public float? attr1;
	public float? attr2;
	public float? attr3;
	public float? attr4;
	public float? attr5;
	public float? minAttr1;
	public float? minAttr2;
	public float? minAttr3;
	public float? minAttr4;
	public int? number;
	public string breed;
	/// <summary>
	/// The eight colour and texture strings cover the same four boat parts that LeaderboardRow
	/// shows: team, shell, trim and oar. LeaderboardRow turns such colour strings into colours with
	/// TTUtils.StringToColor.
	/// </summary>
	public string shellcolor;
	public string shelltexture;
	public string trimcolor;
	public string trimtexture;
	public string teamcolor;
	public string teamtexture;
	public string oarcolor;
	public string oartexture;
	public int? maxForm;
	public int? tier;
	public string lifeStage;
	public string bornDate;
	public string adultDate;
	public bool? completedSecretTrainingOne;
	public bool? completedSecretTrainingTwo;
	public int? totalTrainingSessions;
	/// <summary>
	/// Keyed by string and saved as a JSON object. Each value is a plain int, so an entry has no
	/// null fallback the way the nullable fields do.
	/// </summary>
	public Dictionary<string, int> upgradeLevelIndexes;
	public HorseStatsRecord stats;
}

[Serializable]
public class HorseStatsRecord
{
	public int? starts;
	public int? firsts;
	public int? seconds;
	public int? thirds;
	public int? totalEarnings;
	public float? fastestSprint;
	public float? fastestFull;
	public int? horseValue;
}

[Serializable]
public class UpgradeManagerRecord
{
	// Older saves keyed the active horse's upgrades by category; newer ones list them with their tier.
	public Dictionary<string, UpgradeRecord> inProgressUpgrades;
	/// <summary>
	/// Both fields can sit in one save. Since null fields are not written, an older save simply has
	/// no inProgressUpgrades2 entry, and it reads back as null.
	/// </summary>
	public List<UpgradeRecord> inProgressUpgrades2;
}

[Serializable]
public class UpgradeRecord
{
	public int? tier;
	public string category;
	public string completionDate;
}

[Serializable]
public class TrainingManagerRecord
{
	/// <summary>
	/// Keyed by string. A missing or empty dictionary means no training is in progress to restore.
	/// </summary>
	public Dictionary<string, TrainingActivityRecord> inProgressTraining;
}

[Serializable]
public class TrainingActivityRecord
{
	public string state;
	public string completionDate;
	/// <summary>
	/// Saved as a JSON array of numbers. The array is null when the entry is absent.
	/// </summary>
	public float[] rewards;
}
