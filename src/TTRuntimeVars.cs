/*
 * Holds tunable game settings that Newtonsoft.Json fills from a JSON object. A field marked
 * Required.Always must appear in the JSON with a non-null value, or deserialization throws. Its
 * initializer therefore only shows in instances built in code. A field marked Required.Default may
 * be left out of the JSON, and then it keeps the value its initializer sets.
 */
using UnityEngine;
using Newtonsoft.Json;

public class TTRuntimeVars
{
    [JsonProperty(Required = Required.Always)]
    public bool oneUpgradeAtATime;

    [JsonProperty(Required = Required.Always)]
    public int latestAppleVersion;

    [JsonProperty(Required = Required.Always)]
    public int latestAndroidVersion;

    [JsonProperty(Required = Required.Always)]
    public bool forceUpgradeAppleVersion;

    [JsonProperty(Required = Required.Always)]
    public bool forceUpgradeAndroidVersion;

    /// <summary>
    /// Has no initializer, so it stays false when the JSON leaves it out.
    /// </summary>
    [JsonProperty(Required = Required.Default)]
    public bool allInBetsAllowedVersionTwo;

    /// <summary>
    /// The 12 is overwritten on every successful deserialization, because Required.Always makes the
    /// key mandatory.
    /// </summary>
    [JsonProperty(Required = Required.Always)]
    public int maxWatchToEarnPerSession = 12;

    /// <summary>
    /// The energy timer reads this as the number of minutes per energy point and divides elapsed
    /// minutes by it, so it must be positive. For example, 35 elapsed minutes with a value of 10
    /// gives 3 energy.
    /// </summary>
    [JsonProperty(Required = Required.Always)]
    public int minBetweenEnergyRecharge = 10;

    [JsonProperty(Required = Required.Always)]
    public float dynamicDifficultyBump = 2f;

    [JsonProperty(Required = Required.Always)]
    public string raceDealStartDate = "2016-05-01 00:00:00Z";

    [JsonProperty(Required = Required.Always)]
    public string raceDealEndDate = "2016-05-03 00:00:00Z";

    [JsonProperty(Required = Required.Always)]
    public string raceDealRaceId = "derby";

    [JsonProperty(Required = Required.Always)]
    public string raceDealRaceName = "DERBY";

    [JsonProperty(Required = Required.Always)]
    public float stakesCpuBaseAttr1 = 5f;

    [JsonProperty(Required = Required.Always)]
    public float stakesCpuBaseAttr2 = 5f;

    [JsonProperty(Required = Required.Always)]
    public float stakesCpuBaseAttr3 = 5f;

    [JsonProperty(Required = Required.Always)]
    public float stakesCpuBaseAttr4 = 5f;

    [JsonProperty(Required = Required.Always)]
    public float stakesBaseDifficultyMult = 5f;
       
    [JsonProperty(Required = Required.Always)]
    public bool shouldShowLowerPriceOffers = true;

    [JsonProperty(Required = Required.Always)]
    public bool shouldUseNewMap = true;

    [JsonProperty(Required = Required.Always)]
    public bool enableAdsForEnergy = true;

    [JsonProperty(Required = Required.Always)]
    public bool enableAdsForMysteryBox = true;

    [JsonProperty(Required = Required.Always)]
    public bool enableAdsForFoalToAdult = true;

    [JsonProperty(Required = Required.Always)]
    public string debugExperimentName = "offline";

    // tapjoy
    [JsonProperty(Required = Required.Default)]
    public int tapjoyButtonPlacementPremium = 10;
    
    /// <summary>
    /// The two placement values default to 10 when absent from the JSON.
    /// </summary>
    [JsonProperty(Required = Required.Default)]
    public int tapjoyButtonPlacementCash = 10;

    /// <summary>
    /// Defaults to 1 when the JSON has no such key.
    /// </summary>
    [JsonProperty(Required = Required.Default)]
    public int runtimeDataVersion = 1;

    [JsonProperty(Required = Required.Always)]
    public float exchangeRateHorsehoesPerDollar = 0.20f;

    [JsonProperty(Required = Required.Always)]
    public float exchangeRateCashPerDollar = 560.0f;

    // default wager settings
    [JsonProperty(Required = Required.Default)]
    public int wagerBuyBackTimesPerDay = 10;

    /// <summary>
    /// This is a fraction: 0.5 means half.
    /// </summary>
    [JsonProperty(Required = Required.Default)]
    public float wagerBuyBackPercentage = 0.5f;

    [JsonProperty(Required = Required.Default)]
    public int wagerBuyBackCap = 150000;

    [JsonProperty(Required = Required.Default)]
    public int leaderboardExpirationAwardWaitMinutes = 60;

    [JsonProperty(Required = Required.Default)]
    public bool allInBetsAllowed = true;

    [JsonProperty(Required = Required.Default)]
    public int allInBetCooldownInMinutes = 60;

    [JsonProperty(Required = Required.Default)]
    public int allInBetPremiumCost = 10;

    /// <summary>
    /// Unsigned, so a negative number in the JSON cannot be stored here and makes conversion fail.
    /// </summary>
    [JsonProperty(Required = Required.Default)]
    public uint allInBetCap = 10000000;


}
