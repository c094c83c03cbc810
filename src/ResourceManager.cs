/*
 * ResourceManager is a scene singleton that changes the player's premium, cash, energy and crowns
 * held in UserDataManager's user data, refreshes the HUD and reports the change to analytics as a
 * source or sink, tagged with a category string and an item id. Purchases are two steps:
 * ConfirmPurchase stores the item and opens a popup whose YES button calls TryPurchase, which
 * hands the item to the IAP manager. The success callback grants the item's contents through the
 * same Add methods, and both outcomes are announced through the static OnPurchaseFinished event.
 * Deducting energy also schedules a local notification for when energy will be full again.
 */
using UnityEngine;
using VeldaRo.Logger;
using VeldaRo.LocalNotificationSchedule;
using PhotoFinish.Data;
using PhotoFinish.Storage;

/*
    Handles the basic operations of resources, such as Deducting and Premium.
*/

public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// Upper bound for the energy clamps in DeductEnergy and AddEnergy, the value RefillEnergy
    /// sets, and the point count the recharge notification delay is measured against.
    /// </summary>
    public static readonly int MAX_ENERGY = 10;

    /// <summary>
    /// Assigned in Awake with no duplicate check, so the last ResourceManager to awake wins and it
    /// stays null before any has awoken.
    /// </summary>
    public static ResourceManager Instance;

    /// <summary>
    /// Carries the item from ConfirmPurchase to TryPurchase, because the popup button calls
    /// TryPurchase by name with no argument; a second ConfirmPurchase before the tap replaces it.
    /// </summary>
    private TTStoreItem _itemToPurchase;

    public delegate void PurchaseFinishedHandler(TTStoreItem item, bool wasSuccess);
    /// <summary>
    /// Raised with the store item and true after a granted purchase, and with null and false after
    /// a failure.
    /// </summary>
    public static event PurchaseFinishedHandler OnPurchaseFinished;

    /// <summary>
    /// Strings passed as itemType. AddPremium and AddCash compare against IAP, RaceWin and
    /// RaceBonus to update totals or horse stats; the rest only tag analytics events.
    /// </summary>
    public static class Category
    {
        public static string IAP = "IAP";
        public static string ADS = "ADS";
        public static string Breeding = "Breeding";
        public static string SpeedUp = "Speedup";
        public static string Upgrade = "Upgrade";
        // RaceBonus is resources earned when racing not due a race win or a race loss - Trophies or SpecialItem, for example
        public static string RaceBonus = "RaceBonus";
        public static string RaceWin = "RaceWin";
        public static string Gift = "Gift";
        public static string EnergyTimer = "EnergyTimer";
        public static string RaceCost = "RaceCost";
        public static string FBConnect = "FBConnect";
        public static string DailyBonus = "DailyBonus";
        public static string RaceCrowns = "RaceCrowns";
        public static string MysteryBox = "MysteryBox";
        public static string FoalTraining = "FoalTraining";
        public static string OnlineStakes = "OnlineStakes";
        public static string OfferWall = "OfferWall";
        public static string Leaderboard = "Leaderboard";
        public static string FacebookConnect = "FacebookConnect";
    }

    public static void RaisePurchaseFinished(TTStoreItem item, bool wasSuccess)
    {
        // An event with no subscribers is null, so invoking it unchecked would throw.
        if (OnPurchaseFinished != null)
        {
            OnPurchaseFinished(item, wasSuccess);
        }
    }

    void Awake()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Mathf.Abs means a negative amount still subtracts; there is no floor at zero. The
    /// low-balance log fires only when the balance crosses below 10: 12 minus 5 leaves 7 and logs
    /// 7, while 9 minus 1 logs nothing.
    /// </summary>
    public void DeductPremium(int amount, string itemType = "", string itemId = "")
    {
        var oldPremium = UserDataManager.Instance.userData.premium;

        UserDataManager.Instance.userData.premium -= Mathf.Abs(amount);
        UpdateHud();
        if (oldPremium >= 10 && UserDataManager.Instance.userData.premium < 10)
        {
            if (FacebookManager.Instance != null)
            {
                FacebookManager.Instance.LogLowPremiumBalance(UserDataManager.Instance.userData.premium);
            }
        }
        // Stakes tagged exactly "online_stakes" skip the item-purchase event but still record the
        // premium sink below.
        if (itemType != "online_stakes")
        {
            TTAnalyticsManager.Instance.TrackItemPurchase (itemId, itemType, amount);
        }
        TTAnalyticsManager.Instance.TrackResourceEvent("sink", "premium", amount, itemType, itemId);
    }

    public void AddPremium(int amount, string itemType = "", string itemId = "")
    {
        UserDataManager.Instance.userData.premium += Mathf.Abs(amount);
        UpdateHud();

        TTAnalyticsManager.Instance.TrackResourceEvent("source", "premium", amount, itemType, itemId);

        // Only IAP grants count toward the lifetime purchased total, and the amount is added as
        // passed, without Abs.
        if (itemType == ResourceManager.Category.IAP)
        {
            UserDataManager.Instance.userData.totalPremiumPurchased += amount;
        }
    }

    public void DeductCash(int amount, string itemType = "", string itemId = "")
    {
        DeductCash((uint)amount, itemType, itemId);
    }

    public void DeductCash(uint amount, string itemType = "", string itemId = "")
    {
        UserDataManager.Instance.userData.cash -= amount;
        UpdateHud();

        if (itemType != "online_stakes")
        {
            // The third argument is zero and the cash amount goes in the fourth, unlike
            // DeductPremium, which passes its amount third.
            TTAnalyticsManager.Instance.TrackItemPurchase (itemId, itemType, 0, (int)amount);
        }
        TTAnalyticsManager.Instance.TrackResourceEvent("sink", "cash", (int)amount, itemType, itemId);
    }

    public void AddCash(int amount, string itemType = "", string itemId = "")
    {
        AddCash((uint)amount, itemType, itemId);
    }

    public void AddCash(uint amount, string itemType = "", string itemId = "")
    {
        bool willClamp = false;
        // Comparing the headroom with the amount avoids computing cash + amount, which could wrap.
        // With cash 100 below the maximum and amount 250, headroom 100 < 250, so cash is set to
        // the maximum and a popup shows.
        if (TTUtils.MaxUINT() - UserDataManager.Instance.userData.cash < amount)
        {
            willClamp = true;
        }

        if (willClamp)
        {
            ScreenManager.Instance.CreateMiniPopup(iLoc.T("Wow. Max bucks exceeded. Clamped to " + TTUtils.MaxUINT().ToString("#,0")), new PopupButton("OKAY"));
            UserDataManager.Instance.userData.cash = TTUtils.MaxUINT();
        }
        else
        {
            UserDataManager.Instance.userData.cash += amount;
        }
        UpdateHud();

        // Analytics receives the requested amount, not the smaller increase left after clamping.
        TTAnalyticsManager.Instance.TrackResourceEvent("source", "cash", (int)amount, itemType, itemId);

        if (itemType == ResourceManager.Category.IAP)
        {
            UserDataManager.Instance.userData.totalCashPurchased += (int)amount;
        }
        else if (itemType == ResourceManager.Category.RaceWin || itemType == ResourceManager.Category.RaceBonus)
        {
            // Cash from race wins and race bonuses is also credited to the active horse's winnings
            // stat; IAP cash is not.
            UserHorseManager.GetActiveHorse().AddToWinningsStat((int)amount);
        }
    }

    public void DeductEnergy(int amount, string itemType = "", string itemId = "")
    {
        // The spend sound plays before the change, even when energy is already zero.
        AudioManager.instance.PlayEnergySpend();
        int nextValue = UserDataManager.Instance.userData.energy;
        nextValue -= Mathf.Abs(amount);

        // Result is clamped to 0..MAX_ENERGY: energy 3 minus 5 gives -2 and is stored as 0.
        UserDataManager.Instance.userData.energy = Mathf.Clamp(nextValue, 0, MAX_ENERGY);
        UpdateHud();

        TTAnalyticsManager.Instance.TrackResourceEvent("sink", "energy", amount, itemType, itemId);

        // Reschedule the energy resting when it's deducted
        if ( UserDataManager.Instance.userData.energy < MAX_ENERGY )
        {
            // The delay scales with the missing points: energy 7 gives a deficit of 3, so the
            // delay is three times the per-point span, which the log reports in seconds.
            int energyDeficit = MAX_ENERGY - UserDataManager.Instance.userData.energy;
            int secondsPerPoint = Helpers.SecondSpans.MINUTE * TTRuntime.Instance.Variables.minBetweenEnergyRecharge;
            int delay = secondsPerPoint * energyDeficit;
            Logger.Info("Energy is less than " + MAX_ENERGY + ", scheduling the rested local notif in " + delay + " seconds", "cyan");
            LocalNotifications.Schedule (iLoc.T( "notifRested" ), delay, NotificationType.ENERGY_RECHARGE);
        }
    }

    public void AddEnergy(int amount, string itemType = "", string itemId = "")
    {
        int nextValue = UserDataManager.Instance.userData.energy;
        nextValue += Mathf.Abs(amount);

        // Energy above the cap is discarded: 8 plus 5 stores 10, yet analytics still records 5.
        UserDataManager.Instance.userData.energy = Mathf.Clamp(nextValue, 0, MAX_ENERGY);
        UpdateHud();

        TTAnalyticsManager.Instance.TrackResourceEvent("source", "energy", amount, itemType, itemId);
    }

    public void RefillEnergy(string itemType = "", string itemId = "")
    {
        // Unlike AddEnergy, a refill restarts the rest timer, and analytics reports MAX_ENERGY no
        // matter how many points were actually missing.
        UserDataManager.Instance.userData.energy = MAX_ENERGY;
        // also set the rest timer cause we refilled
        UserDataManager.Instance.userData.lastEnergyFill = TTDateTime.Now;
        UpdateHud();
        TTAnalyticsManager.Instance.TrackResourceEvent("source", "energy", MAX_ENERGY, itemType, itemId);
    }

    public void DeductCrowns(int amount, string itemType = "", string itemId = "")
    {
        // Crowns are kept within 0..MysteryBoxManager.MAX_CROWNS; the crown methods do not refresh
        // the HUD.
        UserDataManager.Instance.userData.raceCrowns -= Mathf.Abs(amount);
        UserDataManager.Instance.userData.raceCrowns = Mathf.Clamp(UserDataManager.Instance.userData.raceCrowns, 0, MysteryBoxManager.MAX_CROWNS);
        TTAnalyticsManager.Instance.TrackResourceEvent("sink", "crowns", amount, itemType, itemId);
    }

    public void AddCrowns(int amount, string itemType = "", string itemId = "")
    {
        UserDataManager.Instance.userData.raceCrowns += Mathf.Abs(amount);
        UserDataManager.Instance.userData.raceCrowns = Mathf.Clamp(UserDataManager.Instance.userData.raceCrowns, 0, MysteryBoxManager.MAX_CROWNS);
        TTAnalyticsManager.Instance.TrackResourceEvent("source", "crowns", amount, itemType, itemId);
    }

    public void ConsumeMysteryBox(MysteryBox mysteryBox)
    {

        // Only cash and premium rewards are granted here, each through the Add methods with the
        // box id; rewards of any other type pass through untouched.
        foreach(CollectibleReward reward in mysteryBox.CollectibleRewards)
        {
            if(reward.Item.ItemType == CollectibleType.Cash)
            {
                AddCash(reward.Amount, ResourceManager.Category.MysteryBox, mysteryBox.Id);
            }
            if(reward.Item.ItemType == CollectibleType.Premium)
            {
                AddPremium(reward.Amount, ResourceManager.Category.MysteryBox, mysteryBox.Id);
            }
        }

        if (mysteryBox.IsCrownBox)
        {
            // Only crown boxes stamp the claim date.
            UserDataManager.Instance.userData.lastCrownBoxClaimDate = TTDateTime.Now;
        }

        TTAnalyticsManager.Instance.TrackMysteryBoxOpen(mysteryBox);
    }

    public void ConfirmPurchase(TTStoreItem item)
    {
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayButtonSound();
        }

        _itemToPurchase = item;
        // The button targets this GameObject and names TryPurchase as a string, so renaming that
        // method means changing this string too.
        PopupButton button = new PopupButton("YES", gameObject, "TryPurchase");
        ScreenManager.Instance.CreateMiniPopup(iLoc.T( "lblPurchase" ) + " " + iLoc.T( item.title ) + "?", button);
    }

    private void TryPurchase()
    {
        TTIAPManager.Instance.AttemptPurchase(_itemToPurchase, OnPurchaseSuccess, OnPurchaseFailure);
    }

    private void OnPurchaseSuccess(TTStoreItem storeItem)
    {
        // A null item grants nothing and raises no event.
        if (storeItem != null)
        {
            // Update the purchase max value
            UserDataManager.Instance.SetIAPSpendMaxIfHighest(storeItem.costUsd);

            PopupButton okButton = new PopupButton("OK", gameObject, null);
            LocalizedString successString = iLoc.T( "lblPurchaseSuccessful" ) + " ";

            // Branches are checked in order and only the first match runs. An item with premium,
            // cash and energy takes this branch and its energy is not granted; premium 50 with
            // energy 5 and no cash takes the next one. The horse texture branch is reached only
            // when premium, cash and energy are all zero or less.
            if (storeItem.premium > 0 && storeItem.cash > 0)
            {
                // premium then cash
                AddPremium(storeItem.premium, ResourceManager.Category.IAP, storeItem.productId);
                AddCash(storeItem.cash, ResourceManager.Category.IAP, storeItem.productId);

                // The reward popup shows cash and premium together under the success label.
                ScreenManager.Instance.CreateRewardPopup(storeItem.cash, storeItem.premium, "lblPurchaseSuccessful");
            }
            else if(storeItem.premium > 0 && storeItem.energy > 0)
            {
                // premium then energy
                AddPremium(storeItem.premium, ResourceManager.Category.IAP, storeItem.productId);
                AddEnergy(storeItem.energy, ResourceManager.Category.IAP, storeItem.productId);

                successString += iLoc.T( "popupEnergyShoesAdded", new iLocHash(
                    "amountenergy", storeItem.energy.ToString("#,##0"),
                    "amountpremium", storeItem.premium.ToString("#,##0")
                ));
                ScreenManager.Instance.CreateMiniPopup(successString, okButton);
            }
            else if (storeItem.premium > 0)
            {
                // If only premium.
                AddPremium(storeItem.premium, ResourceManager.Category.IAP, storeItem.productId);

                // storeItem.cash is passed although this branch runs only when it is zero or less.
                ScreenManager.Instance.CreateRewardPopup(storeItem.cash, storeItem.premium, "lblPurchaseSuccessful");
            }
            else if (storeItem.cash > 0)
            {
                // if only cash
                AddCash(storeItem.cash, ResourceManager.Category.IAP, storeItem.productId);

                ScreenManager.Instance.CreateRewardPopup(storeItem.cash, storeItem.premium, "lblPurchaseSuccessful");
            }
            else if (storeItem.energy > 0)
            {
                // if only energy
                AddEnergy(storeItem.energy, ResourceManager.Category.IAP, storeItem.productId);

                // The localized text takes the energy amount formatted with thousands separators.
                successString += iLoc.T( "popupEnergyAdded", new iLocHash("amount", storeItem.energy.ToString("#,##0")));
                ScreenManager.Instance.CreateMiniPopup(successString, okButton);
            }
            else if (storeItem.category == "horse_texture")
            {
               UserDataManager.Instance.userData.AddPurchasedHorseTexture(storeItem.productId);
            }

            // Listeners hear of the purchase only after every grant above has been applied, then
            // the HUD refreshes and the data is marked dirty so it will be saved.
            RaisePurchaseFinished(storeItem, true);
            HUDScript.Instance.DoHUDUpdate( );

            PersistentData.SetDirty(true);
        }
    }

    private void OnPurchaseFailure(string reason)
    {
        PopupButton okButton = new PopupButton("OK", gameObject, null);

        // The reason text is appended directly after the localized failure message.
        ScreenManager.Instance.CreateMiniPopup(iLoc.T( "popupPurchaseFailed" ) + reason, okButton);
        RaisePurchaseFinished(null, false);
    }

    // Update our currency HUD.
    private void UpdateHud()
    {
        // Resource changes still apply when no HUD exists; only the refresh is skipped.
        if (HUDScript.Instance != null)
        {
            HUDScript.Instance.DoHUDUpdate( );
        }
    }
}
