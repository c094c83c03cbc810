/*
 * Drives a heads-up display that mirrors the player's cash, premium currency and energy from
 * UserDataManager and shows the offer buttons and energy popup. DoHUDUpdate is the central
 * refresh: it redraws the three counters by comparing each against the last value it showed, then
 * picks at most one offer button and starts that offer's countdown coroutine. HideHUD and ShowHUD
 * toggle the container through the _isHidden flag, and ShowHUD triggers a full refresh. The energy
 * popup leads either to a store purchase or to a rewarded ad, and both paths end in popups whose
 * buttons call methods on this object by name.
 */
using UnityEngine;
using System.Collections;

public class HUDScript : MonoBehaviour
{
    public delegate void ButtonHandler();

    public UILabel CashLabel;
    public UILabel PremiumLabel;
    public GameObject BackButton;
    public GameObject Container;
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static HUDScript Instance;

    public GameObject AddCashButton;
    public GameObject AddPremiumButton;

    private const float _energyMeterWidth = 78f;

    [Header("Energy / Stamina Bar")]
    public GameObject EnergyPoppit;
    public UILabel TimeUntilRecharge;
    public SegmentBar StaminaSegmentBar;
    public UISprite StaminaBar;
    public UILabel StaminaLabel;
    public GameObject FullSizeRefillButton;
    public GameObject DualEnergyRefillButtons;

    [Header("First Time Offer")]
    public GameObject FirstTimeOfferButton;
    public UILabel FirstTimeOfferTimeLabel;

    [Header("Special Race Offer")]
    public GameObject RaceOfferButton;
    public UILabel RaceOfferNameLabel;
    public UILabel RaceOfferTimeLabel;
    public SpecialEventGraphic SpecialGraphic;
    public SpecialEventGraphic SpecialGraphicShadow;

    [Header("Tapjoy Offer")]
    public GameObject TapjoyOfferButton;
    public UILabel TapJoyOfferLabel;

    [Header("Mystery Box")]
    public MysteryBoxHudComponent MysteryBoxComponent;

    private bool _isHidden = false;

    private bool _isEnergyPoppitShown = false;

    private bool _isCountingDown = false;

    /// <summary>
    /// The last values written to the labels, re-read from user data at each refresh.
    /// </summary>
    private uint _cashHudValue = 0;
    private int _premiumHudValue = 0;

    [Header("Decrease Doobers")]
    public Doober CashDecreaseDoober;
    public Doober GoldDecreaseDoober;
    public Doober EnergyDecreaseDoober;

    [Header("HudIconDooberTargets")]
    public Transform CashIcon;
    public Transform GoldIcon;
    public Transform EnergyIcon;

    [Header("Net Status")]
    public NetStatusComponent NetworkStatus;

    /// <summary>
    /// Zero means no cash has been displayed yet, so the next refresh writes the label directly
    /// instead of animating.
    /// </summary>
    private uint _oldCashAmount;

    public static event ButtonHandler OnBack;

    /// <summary>
    /// The null check lets this run when nothing has subscribed to OnBack.
    /// </summary>
    public static void RaiseBackPressed()
    {
        if (OnBack != null)
        {
             OnBack();    
        }
    }

    void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }

    }

	/// <summary>
	/// Copies the current balances and then hides the HUD. _isHidden starts false, so HideHUD
	/// really runs here and the HUD stays hidden until ShowHUD is called.
	/// </summary>
	void Start ()
	{
        _cashHudValue = UserDataManager.Instance.userData.cash;
        _premiumHudValue = UserDataManager.Instance.userData.premium;

        EnergyPoppit.SetActive(false);
        HideHUD();

        DoHUDUpdate();
	}



    public void EnableBackButton()
    {
       BackButton.SetActive(true);
    }

    public void DisableBackButton()
    {
       BackButton.SetActive(false);
    }


    private IEnumerator DoRaceOfferCountdown()
    {
        // Re-reads the remaining seconds from user data once per second rather than counting
        // locally. When they reach zero it hides the button and ends the loop.
        while (gameObject != null && this != null)
        {
            int secsRemaining = UserDataManager.Instance.userData.specialRaceOfferSecondsRemaining;
            if (secsRemaining > 0)
            {
                RaceOfferTimeLabel.text = UIUtils.GetTimeStringFromSecs(secsRemaining);
            }
            else
            {
                RaceOfferButton.SetActive(false);
                break;
            }
            yield return new WaitForSeconds(1);
            secsRemaining = UserDataManager.Instance.userData.specialRaceOfferSecondsRemaining;
        }
    }

    private IEnumerator DoSpecialOfferTimeLabelCountdown()
    {
        // Waits a second before the first label update. The loop stops when _isCountingDown is
        // cleared, which happens here once the offer duration has passed since elapsed game time
        // started.
        while (_isCountingDown && gameObject != null && this != null)
        {

            yield return new WaitForSeconds(1);
            // For example, if the duration is 3600 and elapsedGameTime is 3000, the label shows
            // the time string for 600 seconds.
            var timeTilExpires = FirstTimeOfferScreenScript.FIRSTTIME_OFFER_DURATION - UserDataManager.Instance.userData.elapsedGameTime;
            
            if (timeTilExpires > 0)
            {
                FirstTimeOfferTimeLabel.text = UIUtils.GetTimeStringFromSecs(timeTilExpires);
            }
            else
            {
                _isCountingDown = false;

                FirstTimeOfferButton.SetActive(false);
                UserDataManager.Instance.userData.isFirstTimeOfferAvailable = false;
            }
        }
    }




    private void DoMysteryBoxHudUpdate()
    {
        MysteryBoxComponent.BoxRefresh();
    }


    private void CashLabelRefresh()
    {
        _cashHudValue = UserDataManager.Instance.userData.cash;

        // Animates only when a previous value exists and it has changed. A drop plays the decrease
        // doober at the cash icon, and a rise punches the icon's scale.
        if (_oldCashAmount != 0 && _oldCashAmount != _cashHudValue)
        {
            ScreenManager.Instance.AnimateText(CashLabel, _oldCashAmount, _cashHudValue);
            if (_oldCashAmount > _cashHudValue)
            {
                CashDecreaseDoober.DecreaseDoober(Doober.DooberType.CASH, CashIcon.position);
            }
            else
            {
                UIUtils.PunchScale(CashIcon.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 2);

            }
        } //Fancy count
        else if (_oldCashAmount == 0)
        {
            // With the "#,#" custom format a value of 1234567 gives "1,234,567" in cultures with a
            // comma separator, while zero gives an empty string. DoHUDUpdate writes "0" afterwards
            // for that case.
            CashLabel.text = _cashHudValue.ToString("#,#");
        }
        else
        {
            CashLabel.text = _cashHudValue.ToString("#,#");
        }

        _oldCashAmount = _cashHudValue;
    }

    private void PremiumLabelRefresh()
    {
        _premiumHudValue = UserDataManager.Instance.userData.premium;

        // Same flow as the cash label, but -1 marks "nothing shown yet", so a balance of zero
        // still counts as a real previous value.
        if (_oldGoldAmount != -1 && _oldGoldAmount != _premiumHudValue)
        {
            ScreenManager.Instance.AnimateText(PremiumLabel, _oldGoldAmount, _premiumHudValue);
            if (_oldGoldAmount > _premiumHudValue)
            {
                GoldDecreaseDoober.DecreaseDoober(Doober.DooberType.GOLD, GoldIcon.position);
            }
            else
            {
                UIUtils.PunchScale(GoldIcon.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.3f);
            }
        } //Fancy count
        else if (_oldGoldAmount == -1)
        {
            PremiumLabel.text = _premiumHudValue.ToString("#,#");
        }
        else
        {
            PremiumLabel.text = _premiumHudValue.ToString("#,#");
        }

        _oldGoldAmount = _premiumHudValue;
    }

    /// <summary>
    /// Full pixel width of the stamina bar at 10 energy. Both the refresh and the fill animation
    /// scale to it.
    /// </summary>
    private int _staminaBarWidth = 70;
    /// <summary>
    /// -1 means no energy value has been shown yet, so the first refresh never plays the decrease
    /// doober.
    /// </summary>
    private int _oldEnergyAmount = -1;

    private void StaminaRefresh()
    {
        // The doober plays only when energy has dropped since the last refresh and the icon target
        // exists.
        if (_oldEnergyAmount != -1 && _oldEnergyAmount > UserDataManager.Instance.userData.energy && EnergyIcon != null)
        {
            EnergyDecreaseDoober.DecreaseDoober(Doober.DooberType.ENERGY, EnergyIcon.position);
        }

        StaminaLabel.text = UserDataManager.Instance.userData.energy + "/10";

        // Scales the bar by energy out of 10. For example, 4 energy gives 0.4 × 70 = 28 pixels.
        int newWidth = (int)((UserDataManager.Instance.userData.energy / 10.0f) * _staminaBarWidth);
        StaminaBar.width = newWidth;

        StaminaSegmentBar.SetActiveSegments(UserDataManager.Instance.userData.energy, true);

        _oldEnergyAmount = UserDataManager.Instance.userData.energy;

    }

    private int _oldGoldAmount = -1;

    /// <summary>
    /// Called from Start, from ShowHUD and after an energy purchase. The label refreshes run first
    /// so the "0" overrides below replace the empty text the "#,#" format produces for zero.
    /// </summary>
    public void DoHUDUpdate()
    {
        CashLabelRefresh();
        PremiumLabelRefresh();
        StaminaRefresh();
        DoMysteryBoxHudUpdate();

        if (UserDataManager.Instance.userData.cash == 0)
        {
            CashLabel.text = "0";
        }

        if (UserDataManager.Instance.userData.premium == 0)
        {
            PremiumLabel.text = "0";
        }

        // Energy of 0 or 1 tints the bar red, and anything higher tints it green.
        if (UserDataManager.Instance.userData.energy <= 1)
        {
            StaminaBar.color = new Color(0.7f, 0, 0);
        }
        else
        {
            StaminaBar.color = new Color(0, 0.9f, 0);
        }

        if (UserDataManager.Instance != null && UserDataManager.Instance.userData.energy > ResourceManager.MAX_ENERGY)
        {
            UserDataManager.Instance.userData.energy = ResourceManager.MAX_ENERGY;
        }

        // All three offer buttons are hidden first, so only the branch chosen below can turn one
        // back on.
        FirstTimeOfferButton.SetActive(false);
        RaceOfferButton.SetActive(false);
        TapjoyOfferButton.SetActive(false);

        //Check if there is a race special offer
        if (UserDataManager.Instance.userData.specialRaceOfferSecondsRemaining > 0)
        {
            if (Container.activeSelf)
            {
                RaceOfferButton.SetActive(true);

                string raceID = TTRuntime.Instance.Variables.raceDealRaceId;
                string raceName = TTRuntime.Instance.Variables.raceDealRaceName;
                RaceOfferNameLabel.text = raceName + " SALE!";
                SpecialGraphic.UpdateGraphic(raceID);
                SpecialGraphicShadow.UpdateGraphic(raceID);

                StartCoroutine(DoRaceOfferCountdown());
            }
        }


        //first time offer if it's >= 00:00 but < first time offer expires
        else if (UserDataManager.Instance.userData.isFirstTimeOfferAvailable)
        {
            // An offer whose duration has already passed is marked unavailable in user data.
            // Otherwise the countdown starts and the button is shown.
            if (UserDataManager.Instance.userData.elapsedGameTime > FirstTimeOfferScreenScript.FIRSTTIME_OFFER_DURATION)
            {
                FirstTimeOfferButton.SetActive(false);
                UserDataManager.Instance.userData.isFirstTimeOfferAvailable = false;
            }
            else
            {
                _isCountingDown = true;
                StartCoroutine(DoSpecialOfferTimeLabelCountdown());

                FirstTimeOfferButton.SetActive(true);
            }
        }

        ScreenManager.RaiseScreenChange();
    }

    /// <summary>
    /// Hides the add-cash button while the store screen is open. SetAddButtonVisibility, called
    /// from ShowHUD, turns it back on.
    /// </summary>
    public void OnAddButtonPress()
    {
        if (AudioManager.instance != null) AudioManager.instance.PlayButtonSound();
        AddCashButton.SetActive(false);
        ScreenManager.Instance.ShowBuyCashScreen();
    }

    public void OnAddPremiumButtonPress()
    {
        if (AudioManager.instance != null) AudioManager.instance.PlayButtonSound();
        AddPremiumButton.SetActive(false);
        ScreenManager.Instance.ShowBuyPremiumScreen();
    }

    public void OnFirstTimeOfferPress()
    {
        if (AudioManager.instance != null) AudioManager.instance.PlayButtonSound();
        FirstTimeOfferButton.SetActive(false);
        ScreenManager.Instance.ShowFirstTimeOfferScreen();
    }

    public void OnTimedSpecialOfferPress()
    {
        if (AudioManager.instance != null) AudioManager.instance.PlayButtonSound();
        ScreenManager.Instance.ShowBuyCashScreen();
    }

    public void OnTapJoyOfferPress()
    {
        if (AudioManager.instance != null) AudioManager.instance.PlayButtonSound();
        ScreenManager.Instance.ShowTimedSpecialOfferScreen();
    }


    /// <summary>
    /// Sets both add buttons to the same state and skips any that are not assigned.
    /// </summary>
    public void SetAddButtonVisibility(bool vis = true)
    {
        if (AddCashButton != null)
        {
            AddCashButton.SetActive(vis);
        }

        if (AddPremiumButton != null)
        {
            AddPremiumButton.SetActive(vis);
        }
    }

    /// <summary>
    /// Navigates back in ScreenManager first, then notifies OnBack subscribers.
    /// </summary>
    public void OnBackButtonPress()
    {
       if (AudioManager.instance != null) AudioManager.instance.PlayButtonSound();
        
       ScreenManager.Instance.GoBack();

       RaiseBackPressed();

    }
	
	//debug
	public void DebugAddFunds()
	{
	}
	
	/// <summary>
	/// The _isHidden guard makes repeated calls do nothing.
	/// </summary>
	public void HideHUD()
	{
		if(!_isHidden)
		{
			_isHidden = true;

			// Hide mystery box
			MysteryBoxComponent.SetIsVisible(false);
            NetworkStatus.SetVisibility(false);
            Container.SetActive(false);
		}
	}

	/// <summary>
	/// Only a hidden HUD is reset and refreshed. The add buttons are made visible on every call,
	/// including when the HUD is already shown.
	/// </summary>
	public void ShowHUD()
	{
		if(_isHidden)
		{
			_isHidden = false;

			// Show mystery box
			MysteryBoxComponent.SetIsVisible(true);
            NetworkStatus.SetVisibility(true);
            Container.SetActive(true);

            // Resets the decrease doobers before the refresh, which may start new ones.
            CashDecreaseDoober.Reset();
            GoldDecreaseDoober.Reset();
            EnergyDecreaseDoober.Reset();

            DoHUDUpdate();
		}

		//allow the add cash button to determine if it is visible.
		SetAddButtonVisibility();
	}


    /// <summary>
    /// The popup's button calls AnimateEnergyRefill on this object by its method name, so renaming
    /// that method breaks the button. The energy is granted right away, and the bar only animates
    /// once the player presses the button.
    /// </summary>
    public void ShowFirstTimeEnergyRefill()
    {
        PopupButton button = new PopupButton("THANKS!", gameObject, "AnimateEnergyRefill");
        ScreenManager.Instance.CreateFTUEPopup("tutFirstOutOfEnergyTitle", "tutFirstOutOfEnergyBody", button, hideOthers:false);
        
        ResourceManager.Instance.RefillEnergy(ResourceManager.Category.Gift,
                                              PlayerPrefKeys.FirstTimeEnergyGrant);

        UserDataManager.Instance.userData.firstTimeEnergyGrant = true;
    }

    public void AnimateEnergyRefill()
    {
        StartCoroutine(AnimateStaminaBar());
    }

    /// <summary>
    /// Steps the bar one pixel at a time toward the width for the current energy. Each step waits
    /// at least one frame, so the speed depends on frame rate.
    /// </summary>
    private IEnumerator AnimateStaminaBar()
    {
        StaminaLabel.text = UserDataManager.Instance.userData.energy + "/10";
        int targetWidth = ((int)((UserDataManager.Instance.userData.energy / 10.0f) * _staminaBarWidth));

        yield return new WaitForSeconds(0.25f);

        int oldWidth = StaminaBar.width;
        if (oldWidth > targetWidth)
        {
            while (StaminaBar.width > targetWidth && gameObject != null && this != null)
            {
                StaminaBar.width--;
                yield return new WaitForSeconds(0.01f);
            }
            // Whichever way the bar moved, it ends at the full 70-pixel width.
            StaminaBar.width = _staminaBarWidth;
        }
        else
        {
            while (StaminaBar.width < targetWidth && gameObject != null && this != null)
            {
                StaminaBar.width++;
                yield return new WaitForSeconds(0.01f);
            }
            StaminaBar.width = _staminaBarWidth;
        }
        
    }



    public void ShowEnergyPoppit()
    {
        // Opens only while energy is below the maximum and the popup is not already open. The flag
        // stops a second label coroutine from starting.
        if (UserDataManager.Instance.userData.energy < ResourceManager.MAX_ENERGY && _isEnergyPoppitShown == false)
        {
            _isEnergyPoppitShown = true;
            EnergyPoppit.SetActive(true);
            UIUtils.PunchScale(EnergyPoppit, new Vector3());

            // The remote setting chooses between the pair of buttons (refill or watch an ad) and
            // the single full-size refill button.
            if (TTRuntime.Instance.Variables.enableAdsForEnergy)
            {
                DualEnergyRefillButtons.SetActive(true);
                FullSizeRefillButton.SetActive(false);
            }
            else
            {
                DualEnergyRefillButtons.SetActive(false);
                FullSizeRefillButton.SetActive(true);
            }
            
            StartCoroutine(UpdateEnergyPoppitLabel());
            if (AudioManager.instance != null) AudioManager.instance.PlayButtonSound();
        }
    }

    private IEnumerator UpdateEnergyPoppitLabel()
    {
        // Updates the recharge countdown every second. Once energy is full it calls
        // HideEnergyPoppit, which clears the flag and ends this loop.
        while (_isEnergyPoppitShown)
        {
            TimeUntilRecharge.text = iLoc.T("EnergyRefillIn", new iLocHash(new string[] { "time", TimedEnergyManager.Instance.GetTimeStringUntilNextRecharge() }));
            yield return new WaitForSeconds(1);

            if (UserDataManager.Instance.userData.energy >= ResourceManager.MAX_ENERGY)
            {
                HideEnergyPoppit();
            }
        }

    }


    /* Instantly refill for premium cash */
    public void OnEnergyRefillPressed()
    {
        if (AudioManager.instance != null) AudioManager.instance.PlayButtonSound();
        // The "YES!" button calls OnRefillEnergy on this object by its method name.
        PopupButton button = new PopupButton("YES!", gameObject, "OnRefillEnergy");
        ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupRefillPrompt", null), button);
    
    }

    /// <summary>
    /// Buys the first store item in the "energy" category. The purchase result arrives later
    /// through one of the two callbacks.
    /// </summary>
    void OnRefillEnergy()
    {
        TTStoreItem storeItem = TTStoreItemManager.Instance.GetFirstStoreItemOfCategory("energy");
        TTIAPManager.Instance.AttemptPurchase(storeItem,
                                              OnEnergyRefillSuccess, 
                                              OnEnergyRefillFailure);
    }

    private void OnEnergyRefillSuccess(TTStoreItem storeItem)
    {
        PopupButton button = new PopupButton("OK", gameObject);
        ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupEnergyRefilled", null), button);

        // The refill is applied only after a successful purchase, and the HUD is then redrawn
        // through the static instance.
        ResourceManager.Instance.RefillEnergy(ResourceManager.Category.IAP, "energyRefill");

        Instance.DoHUDUpdate();
    }

    private void OnEnergyRefillFailure(string reason)
    {
        PopupButton button = new PopupButton("OK", gameObject);
        // The failure reason is appended directly after the localized message.
        ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupEnergyRefillFail", null) + reason, button);
    }


    /* Watch rewarded video for energy */
    public void OnWatchAdPressed()
    {
        // OnVideoComplete receives whether the rewarded ad finished.
        AdManager.Instance.ShowVideoAd("HUD-Energy", 1, 0, OnVideoComplete);
    }

    public void OnVideoComplete(bool success)
    {
        PopupButton button = new PopupButton("OKAY", gameObject, string.Empty);
        LocalizedString ls = iLoc.T("popupEarnedOneEnergy", null);

        if (success)
        {
            // A finished ad adds one energy. Any other result shows the refill-failure message
            // with a connection note.
            ResourceManager.Instance.AddEnergy(1, ResourceManager.Category.ADS, "HUD");
            ls = iLoc.T("popupEarnedOneEnergy", null);
        }
        else
        {
            ls = iLoc.T("popupEnergyRefillFail", null) + " Connection error to ad manager.";
        }

        ScreenManager.Instance.CreateMiniPopup(ls, button);
    }

    public void HideEnergyPoppit()
    {
        // Clearing the flag also stops UpdateEnergyPoppitLabel after its current wait.
        _isEnergyPoppitShown = false;
        EnergyPoppit.SetActive(false);
    }

    /// <summary>
    /// Escape acts as the back button only outside a race, while the back button is visible and the
    /// HUD is shown.
    /// </summary>
    void Update()
    {
        //all the checks to make sure we're in game view
        if (Input.GetKeyDown(KeyCode.Escape) &&
            !Helpers.instance.IsInRace &&
            BackButton.activeSelf &&
            !_isHidden)
        {
                OnBackButtonPress();
        }
    }
}
