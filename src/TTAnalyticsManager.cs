/*
 * Sends gameplay, economy and progression events to two analytics back ends. Most Track methods
 * build a string property map, merge it with the shared properties from GetGlobalEventProperties
 * and hand it to the DravaRio SDK. The design, resource and race progression calls go to
 * GameAnalytics instead. The component publishes itself through the static Instance set in Awake.
 * Initialize reads the Cognito id and the user's balances, so it must run after the AWS and user
 * data managers are ready. Every event that uses the shared properties reports the balances cached
 * by the previous call and then refreshes that cache.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using DravaRio;
using UnityEngine;

public class TTAnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the last component that woke; it stays null until then.
    /// </summary>
    public static TTAnalyticsManager Instance;
    /// <summary>
    /// Used as the id until Initialize finds a non-empty Cognito id.
    /// </summary>
    private string _userId = "photofinish12345";
    /// <summary>
    /// Balance snapshots sent as hc_balance and sc_balance. Each holds the value from the previous
    /// GetGlobalEventProperties call or from Initialize, not the live balance.
    /// </summary>
    private string _cachedPremium = "0";
    private string _cachedCash = "0";
    /// <summary>
    /// Created on first use by SetDeviceProperty.
    /// </summary>
    private Dictionary<string, string> deviceProperties;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns the id with every colon removed, so "a:b:c" becomes "abc". A null or empty id gives
    /// an empty string.
    /// </summary>
    public string GetUserId()
    {
        string retval = string.Empty;
        if (!string.IsNullOrEmpty(this._userId))
        {
            retval = this._userId.Replace(":", string.Empty);
        }

        return retval;
    }

    public void Initialize()
    {
        // A null or empty Cognito id leaves the current id in place, so the default stays in use.
        if (!string.IsNullOrEmpty(AWSManager.Instance.GetCognitoId()))
        {
            _userId = AWSManager.Instance.GetCognitoId();
        }
        // Seeds the balance cache, so the first event reports the balances as they were at
        // initialization.
        _cachedCash = UserDataManager.Instance.userData.cash.ToString();
        _cachedPremium = UserDataManager.Instance.userData.premium.ToString();
    }

    public void TrackHorseTrainingStart(TrainingActivity activity, Horse foal)
    {
        Logger.Info("[Omniata] TrackHorseTraining() called", "cyan");
        OmniataDictionary properties = new OmniataDictionary();
        properties.Add("horse_type", foal.breed);
        properties.Add("horse_tier", foal.tier.ToString());
        properties.Add("training_type", activity.TrainingId);
        // Sums the four attribute caps and, on the next line, the four current values. For
        // example, caps of 10, 20, 30 and 40 give a max_point of 100.
        properties.Add("max_point", (foal.maxAttr1 + foal.maxAttr2 + foal.maxAttr3 + foal.maxAttr4).ToString());
        properties.Add("current_point", (foal.attr1 + foal.attr2 + foal.attr3 + foal.attr4).ToString());
        properties.Add("point_to_gain", activity.TrainingRewardTotal.ToString());
        properties.Add("training_count", foal.totalTrainingSessions.ToString());
        // Seconds until the foal's adult date by the game clock; the value is negative once that
        // date has passed.
        properties.Add("time_remain", (foal.adultDate - TTDateTime.Now).TotalSeconds.ToString());
        properties.Add("hc_spend", activity.TrainingCostPremium.ToString());
        DravaRioSDK.Instance.TrackCustomEvent("horse_breed_training", TTUtils.CombineDictionaries(properties.Dictionary, GetGlobalEventProperties()));
    }

    public void TrackFoalToAdult(Horse foal)
    {
        Logger.Info("[Omniata] TrackFoalToAdult() called", "cyan");
        OmniataDictionary properties = new OmniataDictionary();
        properties.Add("horse_type", foal.breed);
        properties.Add("horse_tier", foal.tier.ToString());
        properties.Add("training_type", string.Empty);
        properties.Add("max_point", (foal.maxAttr1 + foal.maxAttr2 + foal.maxAttr3 + foal.maxAttr4).ToString());
        properties.Add("current_point", (foal.attr1 + foal.attr2 + foal.attr3 + foal.attr4).ToString());
        properties.Add("training_count", foal.totalTrainingSessions.ToString());
        properties.Add("max_used", foal.didInstantFinishFoal.ToString());
        DravaRioSDK.Instance.TrackCustomEvent("horse_breed_complete", TTUtils.CombineDictionaries(properties.Dictionary, GetGlobalEventProperties()));
    }

    public void TrackFTUEStep(int stepNum, float timeBetweenSteps, float totalTimeInFtue)
    {
        // Sends only the step number, with an empty step name and -1 in the third argument. "N0"
        // rounds to no decimals and adds culture-specific group separators, so 1234.6 becomes
        // "1,235" in an English culture. time_since_start is floored instead, so 12.9 becomes
        // "12".
        DravaRioSDK.Instance.TrackFtueStep(string.Empty, stepNum, -1, new Dictionary<string, string>() {
            {"time_since_last", timeBetweenSteps.ToString("N0")},
            {"time_since_start", Mathf.FloorToInt(totalTimeInFtue).ToString()},
            {"total_ftue_game_time", UserDataManager.Instance.userData.elapsedGameTime.ToString("N0")}
        });
    }

    public void TrackFacebookConnect(bool wasFirstTime)
    {
        string isFirstTime = "not_first_connect";
        int reward = 0;

        // Only a first connect reports a reward, of 25; later connects report 0.
        if (wasFirstTime)
        {
            isFirstTime = "first_connect";
            reward = 25;
        }

        DravaRioSDK.Instance.TrackConnect(DravaRioSDK.ConnectedNetworks.Facebook, string.Empty, string.Empty, isFirstTime, reward, 0, GetGlobalEventProperties());
    }

    public void TrackItemPurchase(string itemId, string itemCategory, int premiumCost, int cashCost = 0)
    {
        // Only the id, the category and the two spend amounts carry values; every other key is
        // sent empty.
        OmniataDictionary properties = new OmniataDictionary();
        properties.Add("location", string.Empty);
        properties.Add("item_name", string.Empty);
        properties.Add("item_id", itemId);
        properties.Add("item_category", itemCategory);
        properties.Add("hc_spend", premiumCost.ToString());
        properties.Add("sc_spend", cashCost.ToString());
        properties.Add("item_amount", string.Empty);
        properties.Add("currency", string.Empty);
        properties.Add("step", string.Empty);
        properties.Add("sc_gained", string.Empty);
        properties.Add("hc_gained", string.Empty);

        DravaRioSDK.Instance.TrackCustomEvent("igc_item_purchase", TTUtils.CombineDictionaries(properties.Dictionary, GetGlobalEventProperties()));
    }

    public void TrackRewardClaimed(string type, int cashGained, int premiumGained)
    {
        OmniataDictionary properties = new OmniataDictionary();
        properties.Add("hc_gained", premiumGained.ToString());
        properties.Add("sc_gained", cashGained.ToString());
        // The SDK's fixed slots get empty strings and -1 values, so the gained amounts travel only
        // in the property map.
        DravaRioSDK.Instance.TrackClaimedReward(string.Empty, string.Empty, string.Empty, -1, -1, -1, TTUtils.CombineDictionaries(properties.Dictionary, GetGlobalEventProperties()));
    }

    public void TrackMysteryBoxOpen(MysteryBox box)
    {
        int scGained = 0;
        int hcGained = 0;

        // Adds cash rewards to soft currency and premium rewards to hard currency and ignores
        // every other collectible type. For example, cash rewards of 10 and 5 plus a premium
        // reward of 3 give sc 15 and hc 3.
        foreach (CollectibleReward reward in box.CollectibleRewards)
        {
            if (reward.Item.ItemType == CollectibleType.Cash)
            {
                scGained += reward.Amount;
            }
            if (reward.Item.ItemType == CollectibleType.Premium)
            {
                hcGained += reward.Amount;
            }
        }

        OmniataDictionary properties = new OmniataDictionary();
        properties.Add("reward_id", box.Id);
        properties.Add("hc_gained", hcGained.ToString());
        properties.Add("sc_gained", scGained.ToString());
        DravaRioSDK.Instance.TrackCustomEvent("open_crate", TTUtils.CombineDictionaries(properties.Dictionary, GetGlobalEventProperties()));
    }

    public void TrackPopup()
    {
        // Every popup field is empty, so only the event name and the global properties carry
        // information.
        OmniataDictionary properties = new OmniataDictionary();
        properties.Add("action", string.Empty);
        properties.Add("popup_id", string.Empty);
        properties.Add("popup_name", string.Empty);
        properties.Add("popup_type", string.Empty);
        properties.Add("popup_location", string.Empty);
        DravaRioSDK.Instance.TrackCustomEvent("popup", TTUtils.CombineDictionaries(properties.Dictionary, GetGlobalEventProperties()));
    }

    public void TrackCustomEvent(TTAMEventType type, string evtName, string evtValue)
    {
        // Joins the parts with colons, so IAP, "begin" and "gold_pack" give "IAP:begin:gold_pack".
        GameAnalytics.NewDesignEvent(type.ToString() + ":" + evtName + ":" + evtValue);
    }

    public void TrackCustomEvent(string evtName, float amount)
    {
        GameAnalytics.NewDesignEvent(evtName, amount);
    }

    public void TrackResourceEvent(string flowType, string currency, int val, string category = "", string id = "")
    {
        // Only the exact lower-case string "source" counts as a source. Anything else, including
        // "Source" or an empty string, is recorded as a sink.
        GAResourceFlowType type = (flowType == "source") ? GAResourceFlowType.Source : GAResourceFlowType.Sink;
        GameAnalytics.NewResourceEvent(type, currency, val, category, id);
    }


    public void TrackRaceEvent(TTEventNames.RaceAction action, RaceType.RaceBonus bonuses = null, Wager raceWager = null, bool didWin = true)
    {
        Logger.Info("[Omniata] TrackRaceEvent() called! " + action.ToString(), "cyan");
        // The active mission, user and horse are all read without null checks, so all three must
        // be set before a race event is tracked.
        Mission curMission = UserDataManager.Instance._activeMission;
        User userData = UserDataManager.Instance.userData;
        Horse activeHorse = UserHorseManager.GetActiveHorse();
        // The soft-currency total starts at the mission reward and is changed by the bonus and
        // wager rules below.
        uint scTotal = curMission.reward;

        OmniataDictionary properties = new OmniataDictionary();
        properties.Add("action", action.ToString());
        // "##" drops leading zeros and prints nothing for 0. So in region R, mission index 5 gives
        // "R5" and index 0 gives just "R".
        properties.Add("race_id", RegionDataManager.Instance.CUR_REGION + curMission.idx.ToString("##"));
        properties.Add("race_name", curMission.objective);
        properties.Add("race_type", curMission.TruncatedTypeName());
        properties.Add("race_tier", RegionDataManager.Instance.CUR_REGION.ToString());
        properties.Add("hc_gained", string.Empty);
        properties.Add("energy_balance", userData.energy.ToString());
        properties.Add("horse_type", activeHorse.breed.ToString());
        properties.Add("horse_tier", activeHorse.tier.ToString());
        properties.Add("horse_speed", activeHorse.attr1.ToString());
        properties.Add("horse_accel", activeHorse.attr2.ToString());
        properties.Add("horse_stamina", activeHorse.attr3.ToString());
        properties.Add("horse_finish", activeHorse.attr4.ToString());
        properties.Add("energy_spend", curMission.energycost.ToString());
        properties.Add("crown_gained", string.Empty);
        properties.Add("crown_balance", userData.raceCrowns.ToString());
        properties.Add("crate_remaining_time", MysteryBoxManager.Instance.GetSecondsUntilCrownBoxAvailable().ToString());

        if (bonuses != null)
        {
            properties.Add("start_bonus", bonuses.Start.ToString());
            properties.Add("fame_bonus", bonuses.Fame.ToString());
            properties.Add("finish_bonus", bonuses.Finish.ToString());
            properties.Add("odds_bonus", bonuses.Odds.ToString());
            properties.Add("wager_bonus", bonuses.Wager.ToString());

            // With a wager, the total is replaced by the wager bonus plus the bonus total, and the
            // mission reward is dropped. Without a wager, the bonus total is added to the reward.
            // For example, reward 50, GetTotal 20 and Wager 10 give 30 with a wager and 70
            // without.
            if (raceWager != null)
            {
                scTotal = bonuses.Wager + (uint)bonuses.GetTotal();
            }
            else
            {
                scTotal += (uint)bonuses.GetTotal();
            }
        }

        // Wager keys appear only when a wager is passed, and a lost wager reports a win amount of
        // "0".
        if (raceWager != null)
        {
            properties.Add("wager_prem_cost", raceWager.PremiumCost.ToString());
            properties.Add("wager_bet_amt", raceWager.BetAmount.ToString());
            if (didWin)
            {
                properties.Add("wager_win_amt", raceWager.WinAmount.ToString());
            }
            else
            {
                properties.Add("wager_win_amt", "0");
            }


        }

        // Added last, so it carries the total after the bonus and wager changes.
        properties.Add("sc_gained", scTotal.ToString());
        DravaRioSDK.Instance.TrackCustomEvent("race", TTUtils.CombineDictionaries(properties.Dictionary, GetGlobalEventProperties()));

        //track game progression
        DravaRioSDK.Instance.TrackGameProgression(RegionDataManager.Instance.CUR_REGION + curMission.idx.ToString("##"));

        // Maps the race action to a progression status: Win completes, Start and Restart start,
        // Quit and Lose fail, and any other action stays at Start.
        GAProgressionStatus raceStatus = GAProgressionStatus.Start;
        if (action == TTEventNames.RaceAction.Win)
        {
            raceStatus = GAProgressionStatus.Complete;
        }
        else if (action == TTEventNames.RaceAction.Start || action == TTEventNames.RaceAction.Restart)
        {
            raceStatus = GAProgressionStatus.Start;
        }
        else if (action == TTEventNames.RaceAction.Quit || action == TTEventNames.RaceAction.Lose)
        {
            raceStatus = GAProgressionStatus.Fail;
        }

        // Unlike race_id, this id also holds the mission type followed by a space before the
        // index.
        GameAnalytics.NewProgressionEvent(raceStatus, RegionDataManager.Instance.CUR_REGION + curMission.type + " " + curMission.idx.ToString("##"));
    }

    public void TrackTapjoyEvent(string action, string location, int cashGained, int premiumGained)
    {
        OmniataDictionary properties = new OmniataDictionary();
        // ToString on a string returns the same string, so a null action or location throws here.
        properties.Add("action", action.ToString());
        properties.Add("location", location.ToString());
        properties.Add("hc_gained", premiumGained.ToString());
        properties.Add("sc_gained", cashGained.ToString());
        DravaRioSDK.Instance.TrackCustomEvent("tapjoy", TTUtils.CombineDictionaries(properties.Dictionary, GetGlobalEventProperties()));
    }

    private void SetDeviceProperty(string propName, string value)
    {
        if (this.deviceProperties == null)
        {
            this.deviceProperties = new Dictionary<string, string>();
        }

        // Null values are skipped, and Dictionary.Add throws if the same property name is set
        // twice.
        if (value != null)
        {
            this.deviceProperties.Add(propName, value);
        }
    }

    /// <summary>
    /// Builds the shared properties appended to each SDK event. It sends the cached balances first
    /// and only then replaces the cache with the current ones. So if cash 100 was cached and the
    /// player now has 80, this call sends 100 and the next call sends 80, unless cash changes
    /// again.
    /// </summary>
    private Dictionary<string, string> GetGlobalEventProperties()
    {
        OmniataDictionary properties = new OmniataDictionary();
        User userData = UserDataManager.Instance.userData;
        properties.Add("total_game_time", userData.elapsedGameTime.ToString());

        properties.Add("hc_balance", _cachedPremium);
        properties.Add("sc_balance", _cachedCash);
        _cachedCash = userData.cash.ToString();
        _cachedPremium = userData.premium.ToString();

        return properties.Dictionary;
    }
}
