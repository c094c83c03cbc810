using System;
using UnityEngine;

public class UserDataManager : MonoBehaviour, RecordWriter
{
    public static UserDataManager Instance;
    public TextAsset UPGRADE_DATA;
    public User userData;
    public Mission _activeMission;

    void Awake()
    {
        UserDataManager.Instance = this;
        this.userData = new User();
    }

    void Update()
    {
        Instance.userData.elapsedGameTime += Time.deltaTime;
    }

    public void WriteRecord(MainRecord record)
    {
        this.userData.WriteRecord(record);
    }

    public void ReadRecord(MainRecord record)
    {
        this.userData.ReadRecord(record);
        if (HUDScript.Instance != null)
        {
            HUDScript.Instance.DoHUDUpdate();
        }
    }

    public void CompleteActiveMission()
    {
        Instance.userData.totalMissions++;

        // Give player the reward money from mission completion, or the wager
        if (_activeMission.wager != null && _activeMission.wager.BetAmount > 0)
        {
            // Wagers don't indicate any specific category, so using RaceWin for now
            ResourceManager.Instance.AddCash(_activeMission.GetWagerWinnings(), ResourceManager.Category.RaceWin, "Stakes_R" + _activeMission.region + "L" + _activeMission.idx);
        }
        else
        {
            ResourceManager.Instance.AddCash(_activeMission.reward, ResourceManager.Category.RaceWin, "R" + _activeMission.region + "L" + _activeMission.idx);
        }

        // Adjust player race progression to next race
        RegionDataManager.Instance.CompleteMission(_activeMission);
    }

    /// <summary>
    /// Quick method to grab race codes more reliably.
    /// </summary>
    /// <returns>string race code, formatted as tier_[tier number]_[race type]_[race number in that tier], i.e. tier_1_championship_3</returns>
    public string GetAnalyticsCodeForActiveMission()
    {
        return "tier_" + _activeMission.region + "_" + _activeMission.type.ToLower().Replace(" ", string.Empty) + "_" + _activeMission.idx;
    }

    #region Pumpkin Head helper methods

    /// <summary>
    /// Checks inventory for Pumpkin Head jockey hat.
    /// </summary>
    /// <returns>true if player owns Pumpkin Head</returns>
    public bool OwnsPumpkinHead()
    {
        bool playerOwns = false;
        if (userData.ownedJockeyParts.Contains("pumpkin"))
        {
            playerOwns = true;   
        }
        return playerOwns;
    }

    /// <summary>
    /// Sets the Pumpkin Head "pumpkin" to player inventory.
    /// </summary>
    public void UnlockPumpkinHead()
    {
        if (!userData.ownedJockeyParts.Contains("pumpkin"))
        {
            userData.ownedJockeyParts += "pumpkin~";
            EquipPumpkinHead();
        }
    }

    /// <summary>
    /// Equips the Pumpkin Head "pumpkin" to player appearance.
    /// </summary>
    public void EquipPumpkinHead()
    {
        userData.equippedJockeyParts = "pumpkin";
    }

    /// <summary>
    /// Unequips Pumpkin Head "pumpkin" from player appearance.
    /// </summary>
    public void UnequipPumpkinHead()
    {
        // Clear equipped jockey parts for pumpkin
        userData.equippedJockeyParts = userData.equippedJockeyParts.Replace("pumpkin", string.Empty);
    }

    /// <summary>
    /// Checks to see if the "pumpkin" is currently equipped in the players jockey appearance.
    /// </summary>
    /// <returns>true if "pumpkin" is currently equipped on the player.</returns>
    public bool IsPumpkinHeadEquipped()
    {
        bool playerEquips = false;
        if (userData.equippedJockeyParts.Contains("pumpkin"))
        {
            playerEquips = true;
        }
        return playerEquips;
    }

    #endregion

    #region IAP Helpers

    public void SetIAPSpendMaxIfHighest(int amount)
    {
        if (Instance.userData.highestIAPSpend < amount)
        {
            Instance.userData.highestIAPSpend = amount;
        }
    }

    #endregion
}
