/*
 * Runs the upgrade screen, where the player picks one of seven equipment categories for the
 * current region's horse, sees the next upgrade's price or a live countdown, and buys it with
 * cash, premium currency or a timed delivery. A selection passes through UpgradeSelect, then
 * UpdateUpgradeDetails, then DoUpgradeUIUpdate, which hides every purchase widget, shows the ones
 * that fit the state, raises OnUpgradeSelected and switches the barn camera. Purchases go through
 * confirmation popups whose buttons name a method on this object to call back
 * (AttemptUpgradeNoForce, AttemptImmediateDelivery, StartPremiumPurchase, StartSpeedupPurchase).
 * Those callbacks re-read the next upgrade from _lastCategoryClicked, so that field must still
 * point at the category the popup was opened for. DoUpgrade either applies the stats at once or
 * starts a timed upgrade; the countdown coroutine runs while _shouldShowCountdown is true, and the
 * timed-upgrade finish event is subscribed in Start and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradesScreenScript : MonoBehaviour
{
	/// <summary>
	/// u is the upgrade being shown, or null when the category is at max level; buttonId is
	/// "Upgrade01" to "Upgrade07", or an empty string in the max-level case.
	/// </summary>
	public delegate void UpgradeSelectedHandler( Upgrade u, string buttonId );
	/// <summary>
	/// The event is static, so subscribers are shared by every instance. It fires on every refresh
	/// of the details panel, not only on a click.
	/// </summary>
	public static event UpgradeSelectedHandler OnUpgradeSelected;

	/// <summary>
	/// The null check lets the screen refresh when nothing has subscribed; invoking a null event
	/// would throw.
	/// </summary>
	private void RaiseUpgradeSelected( Upgrade u, string buttonId )
	{
		if ( OnUpgradeSelected != null )
		{
			OnUpgradeSelected( u, buttonId );
		}
	}

    void Start()
	{
        // The initial category is chosen before the finish handler is subscribed. The deep link or
        // last requirement it reads is consumed here.
        FlipToBestPurchase();
		// This is paired with the removal in OnDestroy. Without it, the static event would keep
		// calling into a destroyed screen.
		TimedUpgradeManager.OnTimedUpgradeFinished += HandleOnTimedUpgradeFinished;
		
		// hide the dialog background overlay
		ScreenManager.Instance.SetBackgroundVisibility( false );
		
		// show the barn scene since this is an in-game (overlay) screen
		BarnHelpers.Instance.EnableMainCamera();

		// Show a warning if the active horse isn't eligible for this upgrade.
		if( UserDataManager.Instance != null && UserHorseManager.GetActiveHorse().tier < RegionDataManager.Instance.CUR_REGION )
		{
			TierWarningContainer.SetActive( true );
		}
		else
		{
			TierWarningContainer.SetActive( false );
		}
	}

	private void OnDestroy()
	{
		TimedUpgradeManager.OnTimedUpgradeFinished -= HandleOnTimedUpgradeFinished;
		// Turns off the per-category cameras that UpdateUpgradeDetails switches on while the
		// screen is open.
		BarnHelpers.Instance.DisableUpgradeCameras();
	}

	/// <summary>
	/// Moves the scroll view straight to drag position (0,0).
	/// </summary>
	private void CenterScrollView()
	{
		UpgradeScrollView.SetDragAmount(0, 0, false);
	}
	
    /// <summary>
    /// Labels and buttons filled in by DoUpgradeUIUpdate, by the countdown coroutine and by the
    /// finish handler.
    /// </summary>
    public UILabel title;
    public UILabel level;
    public UILabel CashCost;
    public UILabel PremiumCost;
    /// <summary>
    /// Refreshed every second by ShowUpgradeCountdown with the premium price of the remaining time.
    /// </summary>
    public UILabel SpeedupCost;
    public UILabel SpeedupStatus;
    /// <summary>
    /// Shows either the delivery length in minutes or an m:ss countdown, depending on the upgrade
    /// state.
    /// </summary>
    public UILabel WaitLength;
    public GameObject CashButton;
    public GameObject PremiumButton;
    public GameObject SpeedupButton;
    public GameObject SpeedupDisplayContainer;
    public GameObject Selected;

    public Texture2D texUpgrade01;
    public Texture2D texUpgrade02;
    public Texture2D texUpgrade03;
    public Texture2D texUpgrade04;
    public Texture2D texUpgrade05;
    public Texture2D texUpgrade06;
    public Texture2D texUpgrade07;
	
	/// <summary>
	/// These names follow the same "Upgrade01" to "Upgrade07" pattern that GetButtonUpgradeId and
	/// GetCategoryFromButtonId map to and from category ids.
	/// </summary>
	public UpgradeButton Upgrade01;
	public UpgradeButton Upgrade02;
	public UpgradeButton Upgrade03;
	public UpgradeButton Upgrade04;
	public UpgradeButton Upgrade05;
	public UpgradeButton Upgrade06;
	public UpgradeButton Upgrade07;

    //
    // P R I V A T E   V A R S

    private string _lastCategoryClicked = _idHarness; // Default to first button (aka harness)
    /// <summary>
    /// Category ids are the strings "1" to "7". They are const so they can serve as switch labels,
    /// and the same strings are passed to UpgradeManager and arrive from the timed-upgrade finish
    /// event.
    /// </summary>
    private const string _idHarness = "1";
    private const string _idBridle = "2";
    private const string _idSaddle = "3";
    private const string _idStirrup = "4";
    private const string _idWhip = "5";
    private const string _idShoe = "6";
    private const string _idBit = "7";

    /// <summary>
    /// The remaining time of the shown in-progress upgrade. StartSpeedupPurchase prices the
    /// speed-up from it, so it holds whatever DoUpgradeUIUpdate or the last countdown tick
    /// computed.
    /// </summary>
    private TimeSpan _countdownSpan;
    private TTDateTime _upgradeFinishTime;
    /// <summary>
    /// This flag is both the countdown loop's condition and the guard that stops a second coroutine
    /// from starting. It is cleared when a non-running category is shown, after a speed-up, on the
    /// finish event, or when the timer reaches zero.
    /// </summary>
    private bool _shouldShowCountdown;
	
	public UIScrollView UpgradeScrollView;

	public GameObject TierWarningContainer;
	/// <summary>
	/// Shown by DoUpgradeUIUpdate for levels above 5 while the region's championship is locked.
	/// </summary>
	public GameObject LockedContainer;

	/// <summary>
	/// A pending deep link takes priority over the last unmet requirement. Each is one-shot and is
	/// cleared after use, so reopening the screen falls back to the default choice.
	/// </summary>
	public void FlipToBestPurchase()
	{
        if (Helpers.instance._upgradeDeepLink != string.Empty)
        {
            switch (Helpers.instance._upgradeDeepLink)
            {
                case "Harness":
                    UpgradeSelect(_idHarness);
                    break;

                case "Bridle":
                    UpgradeSelect(_idBridle);
                    break;

                case "Saddle":
                    UpgradeSelect(_idSaddle);
                    break;

                case "Stirrup":
                    UpgradeSelect(_idStirrup);
                    break;

                case "Whip":
                    UpgradeSelect(_idWhip);
                    break;

                case "Shoes":
                    UpgradeSelect(_idShoe);
                    break;

                case "Bit":
                    UpgradeSelect(_idBit);
                    break;

                // An unknown deep-link name selects nothing, but the link is still cleared below.
                default:
                    break;
            }

            Helpers.instance._upgradeDeepLink = string.Empty;
        }
        else
        {
            string requirement = Helpers.instance._lastRequirement;

            // Maps the race stat the player lacked to a category. For example, "Acceleration"
            // selects the saddle (id "3").
            switch( requirement )
            {
                case "Speed":

                    // If the harness's next level is 6, the bridle is picked instead; for any
                    // other harness level the harness stays selected.
                    if( GetNextUpgradeLevel(_idHarness) == 6 )
                    {
                        UpgradeSelect(_idBridle);
                    }
                    else
                    {
                        UpgradeSelect(_idHarness);
                    }

                    break;

                case "Acceleration":
                    UpgradeSelect(_idSaddle);
                    break;

                case "Stamina":
                    UpgradeSelect(_idWhip);
                    break;

                case "Finish":
                    UpgradeSelect(_idShoe);
                    break;

                // Any other requirement, including an empty one, is handled exactly like "Speed".
                default:
                    if (GetNextUpgradeLevel(_idHarness) == 6)
                    {
                        UpgradeSelect(_idBridle);
                    }
                    else
                    {
                        UpgradeSelect(_idHarness);
                    }
                    break;
            }

            Helpers.instance._lastRequirement = string.Empty;
        }
	}

	/// <summary>
	/// Refreshes the HUD, which is skipped when no HUD instance exists, so currency totals reflect
	/// any spending.
	/// </summary>
	void DoUIUpdate()
	{
        if( HUDScript.Instance != null )
        {
		    HUDScript.Instance.DoHUDUpdate();
        }
	}

    /// <summary>
    /// Handles three states in turn: an upgrade in progress, an upgrade ready to buy, and a null
    /// data meaning max level. Every widget is hidden first so nothing from the previously shown
    /// category stays visible.
    /// </summary>
    private void DoUpgradeUIUpdate( string upgradeCategory, Upgrade data )
    {
        SpeedupButton.SetActive( false );
        CashButton.SetActive( false );
        PremiumButton.SetActive( false );
        SpeedupDisplayContainer.SetActive( false );
		LockedContainer.SetActive( false );

        // This is null for an unrecognised category, after an error has been logged.
        var upgradeId = GetButtonUpgradeId( upgradeCategory );

        // Because data is checked first, a maxed category never queries the in-progress state.
        if( data != null && UpgradeManager.IsUpgradeInProgress( RegionDataManager.Instance.CUR_REGION, upgradeCategory ) )
        {
			RaiseUpgradeSelected( data, upgradeId );
        	
			SpeedupDisplayContainer.SetActive( true );
			SpeedupButton.SetActive( true );
			
			_upgradeFinishTime = UpgradeManager.GetCompletionTime( RegionDataManager.Instance.CUR_REGION, upgradeCategory );
			SpeedupStatus.text = iLoc.T("REMAINING");
			
			// Only the first display of a running upgrade computes the span, checks the targeted
			// offer and starts the coroutine. Reselecting it while the timer runs reuses the
			// existing coroutine.
			if (!_shouldShowCountdown)
			{
				_countdownSpan = _upgradeFinishTime - TTDateTime.Now;
				// This must follow the span assignment, because the offer check prices the
				// remaining time from _countdownSpan.
				CheckForTargetedOffer();

                _shouldShowCountdown = true;
                StartCoroutine( ShowUpgradeCountdown() );
            }
			
			title.text = iLoc.T( data.name );
			level.text = iLoc.T( "Level" ) + " " + data.level;
        }
        else if( data != null )
        {
            // Showing a purchasable category ends any running countdown loop at its next tick.
            _shouldShowCountdown = false;
			RaiseUpgradeSelected(data, upgradeId);

			CashButton.SetActive (true);
            // The "#,###" format adds thousands separators, so 12500 shows as "12,500". A cost of
            // 0 produces an empty string.
            CashCost.text = data.cost_cash.ToString("#,###");
            // The premium button appears only when the upgrade has a positive premium price.
            if( data.cost_premium > 0 )
            {
                PremiumButton.SetActive(true);
                PremiumCost.text = data.cost_premium.ToString("#,###");
            }

            // Timed upgrades show their delivery length. For example, an import_time of 30 gives
            // "30 " followed by the localized "MIN".
            if( data.import_time > 0 )
            {
                SpeedupDisplayContainer.SetActive( true );
                WaitLength.text = data.import_time + " " + (string)iLoc.T( "MIN" );
                SpeedupStatus.text = iLoc.T( "DELIVERY TIME" );
            }
			title.text = iLoc.T( data.name );
			level.text = iLoc.T( "Level" ) + " " + data.level;
			// The lock overlay can only appear for levels 6 and up. Since it was hidden at the
			// top, it stays hidden otherwise.
			if ( data.level > 5 )
			{
				LockedContainer.SetActive( !RegionDataManager.Instance.IsChampionshipUnlockedInRegion() );
			}
		}
		else
		{
            // Max-level state: the panel shows the last upgrade's name, and subscribers receive
            // null with an empty button id.
            _shouldShowCountdown = false;
			CashButton.SetActive (false);
			PremiumButton.SetActive (false);
			Upgrade dataMax = GetLastUpgrade(upgradeCategory);
			title.text = iLoc.T(dataMax.name);
			level.text = iLoc.T("Max Level");
			CashCost.text = string.Empty;

			RaiseUpgradeSelected(null, string.Empty);
		}
    }

    #region Event Handlers

    /// <summary>
    /// With the default empty argument, this just refreshes the current category. Otherwise it
    /// first switches to the given category.
    /// </summary>
    public void UpgradeSelect( string forcedUpgrade="" )
    {
        if( forcedUpgrade != string.Empty )
        {
            _lastCategoryClicked = forcedUpgrade;
        }

        UpdateUpgradeDetails( _lastCategoryClicked );
        DoUIUpdate();
    }
	
	/// <summary>
	/// Converts the clicked button's "UpgradeNN" id back into a category id before refreshing.
	/// </summary>
	public void OnUpgradeClick( UpgradeButton button )
	{
		if (AudioManager.instance != null)
			AudioManager.instance.PlayButtonSound();
		
		_lastCategoryClicked = GetCategoryFromButtonId( button.UpgradeId );
		
		UpgradeSelect();
	}
	
	/// <summary>
	/// Public so it can be called by name through Invoke after a purchase.
	/// </summary>
	public void RefreshSelectedUpgrade()
	{
		UpgradeSelect();
	}
	
	/// <summary>
	/// The details are refreshed first, then the camera for the category is enabled. An id outside
	/// "1" to "7" changes no camera.
	/// </summary>
	void UpdateUpgradeDetails( string category )
	{
		DoUpgradeUIUpdate( category, GetNextUpgrade( category ) );
        switch( category )
        {
            case _idHarness:
                BarnHelpers.Instance.EnableUpgradeCamera( BarnHelpers.UpgradeCam.Harness );
                break;
            case _idBridle:
                BarnHelpers.Instance.EnableUpgradeCamera( BarnHelpers.UpgradeCam.Bridle );
                break;
            case _idSaddle:
                BarnHelpers.Instance.EnableUpgradeCamera( BarnHelpers.UpgradeCam.Saddle );
                break;
            case _idStirrup:
                BarnHelpers.Instance.EnableUpgradeCamera( BarnHelpers.UpgradeCam.Stirrup );
                break;
            case _idWhip:
                BarnHelpers.Instance.EnableUpgradeCamera( BarnHelpers.UpgradeCam.Whip );
                break;
            case _idShoe:
                BarnHelpers.Instance.EnableUpgradeCamera( BarnHelpers.UpgradeCam.Shoes );
                break;
            case _idBit:
                BarnHelpers.Instance.EnableUpgradeCamera( BarnHelpers.UpgradeCam.Bit );
                break;
        }
	}
		
	/// <summary>
	/// Timed upgrades either show a busy popup or offer a choice between delivering now and
	/// waiting. An untimed upgrade, or none, gets a simple confirmation that leads to
	/// AttemptUpgradeNoForce.
	/// </summary>
	public void OnCashButtonClicked()
	{
		AudioManager.instance.PlayButtonSound();
		
		var upgrade = GetNextUpgrade (_lastCategoryClicked);
		
		if( upgrade != null && upgrade.import_time > 0 )
		{
			var upgradesInProgress = TimedUpgradeManager.Instance.AreAnyUpgradesInProgress();
			var oneUpgradeAtATime = TTRuntime.Instance.Variables.oneUpgradeAtATime;
			// Two blocking rules apply: a runtime flag allowing only one upgrade at a time, and a
			// rule that levels above 5 cannot start while any upgrade is running.
			if( upgradesInProgress && oneUpgradeAtATime )
			{
				var okayButton = new PopupButton( "OKAY", gameObject );
				ScreenManager.Instance.CreatePopup( iLoc.T( "HORSE IS BUSY" )
				                                  , iLoc.T( "horseUpgradeInProgress" )
				                                  , true
				                                  , okayButton );
			}
			else if( upgradesInProgress && upgrade.level > 5 )
			{
				var okayButton = new PopupButton( "OKAY", gameObject );
				ScreenManager.Instance.CreatePopup( iLoc.T( "HORSE IS BUSY" )
				                                  , iLoc.T( "horseChampionshipUpgradeInProgress" )
				                                  , true
				                                  , okayButton );
			}
			else
			{
				// The deliver-now price comes from the delivery length as TimeSpan(0, minutes, 0);
				// an import_time of 30 becomes a 30-minute span.
				var premiumCost = TTIAPManager.GetPremiumCostFromTimeSpan( new TimeSpan(0, upgrade.import_time, 0) );
				// The third argument names the method to call on this gameObject when the button
				// is pressed.
				var handleNow = new PopupButton( "DELIVERNOW"
				                               , gameObject
				                               , "AttemptImmediateDelivery" );
				var handleLater = new PopupButton( "PURCHASEANDWAIT"
				                                 , gameObject
				                                 , "AttemptUpgradeNoForce" );
				ScreenManager.Instance.CreatePopup( iLoc.T( "UPGRADE TIME" )
				                                  , iLoc.T( "upgradeTimedPrompt"
				                                  ,new iLocHash( "minutes", upgrade.import_time.ToString()
						                                 	   , "cost", premiumCost.ToString() ) )
				                                  , true
				                                  , handleNow
				                                  , handleLater );
			}
		}
		else
		{
			var yesButton = new PopupButton( "YES", gameObject, "AttemptUpgradeNoForce" );
			ScreenManager.Instance.CreateMiniPopup( iLoc.T( "popupUpgradePurchaseConfirm" ), yesButton );
		}
	}

	public void AttemptUpgradeNoForce()
	{
		AttemptUpgrade( false );
	}

	/// <summary>
	/// Needs enough cash for the upgrade's price before trying the premium speed-up. The cash is
	/// only deducted, through the callback, after DoUpgrade succeeds.
	/// </summary>
	public void AttemptImmediateDelivery()
	{
		var upgrade = GetNextUpgrade( _lastCategoryClicked );
		if( upgrade != null )
		{
			if( upgrade.cost_cash <= UserDataManager.Instance.userData.cash )
			{
				var premiumCost = TTIAPManager.GetPremiumCostFromTimeSpan( new TimeSpan(0, upgrade.import_time, 0) );

				var onSpeedupSuccess = new LocalizedString( iLoc.T( "upgradeCompletedImmediately", new iLocHash( "upgrade", iLoc.T( upgrade.name ) ) ) );
				var speedupFailure = iLoc.T( "upgradeNeedHorseshoesToSpeedUp" );

				// The cost and id are copied into locals so the callback closure uses the values
				// from this moment.
				var upgradeCashCost = upgrade.cost_cash;
				var upgradeId = upgrade.name + upgrade.level;

				TrySpeedUpPurchase( premiumCost,
				                    onSpeedupSuccess, 
				                    speedupFailure, 
				                    () =>
				                    {
				                        ResourceManager.Instance.DeductCash( upgradeCashCost, ResourceManager.Category.Upgrade, upgradeId );
				                    } );
			}
			else
			{
				var goToShopButton = new PopupButton( "GO TO SHOP", gameObject, "GoToShop" );
				ScreenManager.Instance.CreatePopup( iLoc.T( "upgradeNotEnoughCash" )
				                                  , iLoc.T( "upgradeNeedCashToPurchase" )
				                                  , true
				                                  , goToShopButton );
			}
		}
	}

	/// <summary>
	/// forceFinish true makes DoUpgrade apply the stats at once. On success the callback runs, a
	/// popup is shown, premium is deducted under SpeedUp, any timer for the category is marked
	/// finished and the countdown stops; on failure, failStr is shown.
	/// </summary>
	private void TrySpeedUpPurchase( int premiumCost, LocalizedString successStr, LocalizedString failStr, System.Action onSpeedupAttemptSuccess = null )
	{
		if( UserDataManager.Instance.userData.premium >= premiumCost  )
		{
			var upgrade = GetNextUpgrade( _lastCategoryClicked );
			if( DoUpgrade( upgrade, true ) )
			{
				if( onSpeedupAttemptSuccess != null )
				{
					onSpeedupAttemptSuccess();
				}

				var okayButton = new PopupButton( "OKAY!", gameObject );
				ScreenManager.Instance.CreateMiniPopup( successStr, okayButton );

				ResourceManager.Instance.DeductPremium( premiumCost, ResourceManager.Category.SpeedUp, upgrade.name + upgrade.level );
				
				// When this is called from the deliver-now path, no timer was started, so the
				// in-progress check skips marking it finished.
				if( UpgradeManager.IsUpgradeInProgress( RegionDataManager.Instance.CUR_REGION, upgrade.category ) )
				{
					UpgradeManager.MarkUpgradeFinished( RegionDataManager.Instance.CUR_REGION, upgrade.category );
				}
				
				_shouldShowCountdown = false;
				
				// HACK, because the subscribers get the finish notification after this event, delay for a fraction of a second.
				Invoke( "RefreshSelectedUpgrade", 0.25f );
			}
			else
			{
				var okayButton = new PopupButton( "OKAY", gameObject );
				ScreenManager.Instance.CreateMiniPopup( failStr, okayButton );
			}
		}
		else
		{
			var goToShopButton = new PopupButton( "GO TO SHOP", gameObject, "GoToPremiumShop" );
			ScreenManager.Instance.CreatePopup( iLoc.T( "upgradeNeedHorseshoes" )
			                                  , failStr
			                                  , true
			                                  , goToShopButton );
		}
	}

	/// <summary>
	/// Like TrySpeedUpPurchase, but with no callback and no timer handling, and the premium is
	/// booked under the Upgrade category.
	/// </summary>
	private void TryPremiumPurchase( int premiumCost, LocalizedString successStr, LocalizedString failStr )
	{
		if( UserDataManager.Instance.userData.premium >= premiumCost  )
		{
			var upgrade = GetNextUpgrade( _lastCategoryClicked );
			if( DoUpgrade( upgrade, true ) )
			{
				var okayButton = new PopupButton( "OKAY!", gameObject );
			 	ScreenManager.Instance.CreateMiniPopup( successStr, okayButton );

				ResourceManager.Instance.DeductPremium( premiumCost, ResourceManager.Category.Upgrade, upgrade.name + upgrade.level );

				// HACK, because the subscribers get the finish notification after this event, delay for a fraction of a second.
				Invoke( "RefreshSelectedUpgrade", 0.25f );
			}
            else
            {
				var okayButton = new PopupButton( "OKAY", gameObject );
                ScreenManager.Instance.CreateMiniPopup( failStr, okayButton );
            }
		}
		else
		{
			var goToShopButton = new PopupButton( "GO TO SHOP", gameObject, "GoToPremiumShop" );
            ScreenManager.Instance.CreatePopup( iLoc.T( "upgradeNeedHorseshoes" )
			                                  , failStr
			                                  , true
                                              , goToShopButton );
		}
	}
	
	public void GoToPremiumShop () 
	{
		ScreenManager.Instance.ShowBuyPremiumScreen();
	}

	public void OnPremiumButtonClicked()
	{
		var yesButton = new PopupButton( "YES", gameObject, "StartPremiumPurchase" );
		ScreenManager.Instance.CreateMiniPopup( iLoc.T( "popupUpgradePurchaseConfirm" ), yesButton );
	}

	/// <summary>
	/// The price is the upgrade's fixed cost_premium, not a time-based price.
	/// </summary>
	private void StartPremiumPurchase()
	{
        var upgrade = GetNextUpgrade( _lastCategoryClicked );
		if( upgrade != null )
		{
			var premiumCost = upgrade.cost_premium;
			var onPremiumSuccess = new LocalizedString( iLoc.T( "upgradeCompleted", new iLocHash( "upgrade", iLoc.T( upgrade.name ))));
			var premiumFailure = iLoc.T( "upgradeNeedHorseshoesToPurchase" );
			
			TryPremiumPurchase( premiumCost, onPremiumSuccess, premiumFailure );
		}
	}

	public void OnSpeedupButtonClicked()
	{
		var yesButton = new PopupButton( "YES", gameObject, "StartSpeedupPurchase" );
		ScreenManager.Instance.CreateMiniPopup( iLoc.T( "popupSpeedupPurchaseConfirm" ), yesButton );
	}

	/// <summary>
	/// The price is based on the remaining countdown span, so it changes as the timer runs down.
	/// </summary>
	public void StartSpeedupPurchase()
	{
		var upgrade = GetNextUpgrade( _lastCategoryClicked );
		if( upgrade != null )
		{
			var premiumCost = TTIAPManager.GetPremiumCostFromTimeSpan( _countdownSpan );
			var onSpeedupSuccess = new LocalizedString( iLoc.T( "upgradeCompletedImmediately", new iLocHash( "upgrade", iLoc.T( upgrade.name ) )));
			var speedupFailure = iLoc.T( "upgradeNeedHorseshoesToSpeedUp" );

			TrySpeedUpPurchase( premiumCost, onSpeedupSuccess, speedupFailure );
		}
	}

	/// <summary>
	/// Cash is deducted here only when DoUpgrade returns true, meaning the upgrade finished at
	/// once. The timed branch of DoUpgrade deducts its own cash and returns false, so the price is
	/// charged once.
	/// </summary>
	public void AttemptUpgrade( bool forceFinish = false )
	{
		bool withdrawSuccess = true;
		var upgrade = GetNextUpgrade(_lastCategoryClicked);
		if( upgrade != null )
		{
			if( UserDataManager.Instance.userData.cash >= upgrade.cost_cash )
			{
				if( DoUpgrade(upgrade, forceFinish) )
				{
                    ResourceManager.Instance.DeductCash( upgrade.cost_cash, ResourceManager.Category.Upgrade, upgrade.name + upgrade.level );
				}
			}
			else
			{
				// withdrawSuccess stays true when there is no next upgrade, so a maxed category
				// never triggers the shop popup.
				withdrawSuccess = false;
			}
		}
		
		DoUIUpdate();

		if( !withdrawSuccess && upgrade != null )
		{
			var goToShopButton = new PopupButton( "GO TO SHOP", gameObject, "GoToShop" );
			ScreenManager.Instance.CreatePopup( iLoc.T( "upgradeNotEnoughCash" ),
			                                  iLoc.T( "upgradeNeedCashToPurchase" ),
			                                  true,
			                                  goToShopButton );
		}
	}

	public void GoToShop()
	{
		ScreenManager.Instance.ShowBuyCashScreen();
	}

    #endregion

    /// <summary>
    /// Returns true only when the upgrade finished at once, with its stats applied and level
    /// advanced. A timed start or a null upgrade returns false.
    /// </summary>
    public bool DoUpgrade( Upgrade upgrade, bool forceFinish = false )
    {
        bool useSound = false;

        if( upgrade != null)
        {
            if( forceFinish )
            {
                UpdateStatsFromUpgrade( upgrade );

                useSound = true;
            }
            else if( upgrade.import_time > 0 )
            {
				// The delay is in seconds, so an import_time of 15 minutes schedules the
				// notification after 900 seconds.
				LocalNotifications.Schedule( iLoc.T( "localNotifUpgradeComplete", new iLocHash( "upgrade", iLoc.T( upgrade.name ) ) )
				                           , 60 * upgrade.import_time										// delayInSeconds
										   , NotificationType.UPGRADE_COMPLETE );											// notificationType

                TimedUpgradeManager.Instance.BeginUpgrade( upgrade );

                // Timed purchases pay here, at the start, rather than in AttemptUpgrade.
                ResourceManager.Instance.DeductCash( upgrade.cost_cash, ResourceManager.Category.Upgrade, upgrade.name + upgrade.level );

                useSound = false;
                AudioManager.instance.PlayHorseSnort();
				
				// HACK, because the subscribers get the finish notification after this event, delay for a fraction of a second.
				Invoke( "RefreshSelectedUpgrade", 0.25f );
            }
            else
            {
                UpdateStatsFromUpgrade( upgrade );

                useSound = true;
            }
			
			if( useSound )
			{
				// Upgrade finished immediately
				AchievementManager.Instance.SetAchievementComplete( "ach_firstupgrade" );
			
                // The level is advanced using the upgrade's own tier, while lookups on this screen
                // use the current region.
                UpgradeManager.Instance.AdvanceUpgradeLevel( upgrade.tier, upgrade.category );

                // Reselecting after the level advances makes the panel show the following level's
                // price, or max level.
                UpgradeSelect();

                StartCoroutine( DoUpgradeCompleteEffects() );
            }
        }

        return useSound;
    }

    /// <summary>
    /// Plays a sound, then punch-scales the cash button, the title and the level label 0.3 s apart.
    /// Unity's overloaded null comparison makes the checks fail once the screen or a widget has
    /// been destroyed.
    /// </summary>
    IEnumerator DoUpgradeCompleteEffects()
    {
        AudioManager.instance.PlayDingNeigh();

		yield return new WaitForSeconds( 0.3f );

		if( gameObject != null && this != null && CashButton != null  )
		{
			UIUtils.PunchScale( CashButton );
		}
		
		yield return new WaitForSeconds( 0.3f );
		
		if( gameObject != null && this != null && title.gameObject != null )
		{
			UIUtils.PunchScale( title.gameObject );
		}
		
		yield return new WaitForSeconds( 0.3f );
		
		if( gameObject != null && this != null && level.gameObject != null )
		{
			UIUtils.PunchScale( level.gameObject );
		}
    }
	
    /// <summary>
    /// Adds the four attribute boosts to the horse of the upgrade's tier. Analytics records a
    /// premium sink whenever the upgrade has a premium price, and a cash sink otherwise.
    /// </summary>
    public void UpdateStatsFromUpgrade( Upgrade upgrade )
    {
		Horse horse = UserHorseManager.GetHorseByTier( upgrade.tier );
		horse.attr1 += upgrade.boost_attr1;
		horse.attr2 += upgrade.boost_attr2;
		horse.attr3 += upgrade.boost_attr3;
		horse.attr4 += upgrade.boost_attr4;
		
		if( upgrade.cost_premium > 0 )
		{
			TTAnalyticsManager.Instance.TrackResourceEvent( "sink", "premium", upgrade.cost_premium, "Upgrade", upgrade.name + upgrade.level);
		}
		else
		{
			TTAnalyticsManager.Instance.TrackResourceEvent( "sink", "cash", upgrade.cost_cash, "Upgrade", upgrade.name + upgrade.level);
		}
    }
	
	/// <summary>
	/// Recomputes the remaining time once a second and stops when it reaches zero or the flag is
	/// cleared. For example, 125 s left gives minutes 2 and seconds 5, shown as "2:05"; 3725 s
	/// gives "62:05".
	/// </summary>
	IEnumerator ShowUpgradeCountdown()
	{
	    while( _shouldShowCountdown )
	    {
			_countdownSpan = _upgradeFinishTime - TTDateTime.Now;

			if( _countdownSpan.TotalSeconds <= 0.0 )
			{
				_shouldShowCountdown = false;
				break;
			}

	        string secStr = _countdownSpan.Seconds.ToString( "N0" );
	        int sec = _countdownSpan.Seconds;
	        // The seconds are padded to two digits, so 5 becomes "05".
	        if( sec < 10 )
	        {
	            secStr = "0" + secStr;			
	        }
			
			WaitLength.text = ((int)_countdownSpan.TotalMinutes).ToString( "N0" ) + ":" + secStr;

		 	SpeedupCost.text = TTIAPManager.GetPremiumCostFromTimeSpan( _countdownSpan ).ToString();
			
			yield return new WaitForSeconds(1);	
	    }
	}

	/// <summary>
	/// Looks up the object by name across the scene and toggles only its UIButton component, not
	/// the GameObject.
	/// </summary>
	public void EnableButton(string buttonid, bool enabled)
	{
		GameObject button = GameObject.Find(buttonid);
		UIButton theButton = button.GetComponent<UIButton>();
		theButton.enabled = enabled;
	}
	
	#region TimedUpgradeManager Events
	
	/// <summary>
	/// Switches to the finished category, stops the countdown and shows the delivered state. The
	/// popup's name comes from the horse's next-level upgrade, falling back to "Upgrade" when that
	/// lookup returns null.
	/// </summary>
	private void HandleOnTimedUpgradeFinished( int tier, string category )
	{
		_lastCategoryClicked = category;
		_shouldShowCountdown = false;
		SpeedupButton.SetActive( false );
		SpeedupStatus.text = iLoc.T("DELIVERED!");
		WaitLength.text = "0:00";
		
		string upgradeName = "Upgrade";
		
		var horse = UserHorseManager.GetHorseByTier( tier );
		var upgradeLevel = horse.GetNextUpgradeLevel( category );
		var upgrade = UpgradeManager.Instance.GetUpgrade( tier, category, upgradeLevel );
		if( upgrade != null )
		{
			upgradeName = upgrade.name;
		}
		
		// Pressing this calls GoToFinishedTimedUpgrade, which reselects the category set above.
		var equipButton = new PopupButton( "EQUIP NOW!", gameObject, "GoToFinishedTimedUpgrade" );
		ScreenManager.Instance.CreatePopup( iLoc.T( "COMPLETED" )
			                              , iLoc.T( "upgradeTimedUpgradeFinished", new iLocHash( "upgrade", iLoc.T( upgradeName ) ) )
		                                  , true
		                                  , equipButton );
	}

	private void GoToFinishedTimedUpgrade()
	{
		UpgradeSelect( _lastCategoryClicked );
	}
	
#endregion
	
#region General
	
	/// <summary>
	/// Opens the targeted offer when the speed-up price exceeds the player's premium balance and
	/// the current region is above the tier of the last targeted offer.
	/// </summary>
	private void CheckForTargetedOffer()
	{
        // Check if need to show targeted first buy popup 
		var premiumCost = TTIAPManager.GetPremiumCostFromTimeSpan( _countdownSpan );
		if( premiumCost > UserDataManager.Instance.userData.premium && 
		    RegionDataManager.Instance.CUR_REGION > UserDataManager.Instance.userData.latestTargetedOfferTier )
		{
            ScreenManager.Instance.ShowTargetedOfferScreen();
		}
	}
	
#endregion

#region Upgrade Button/Data Utility Functions
	
	/// <summary>
	/// The inverse of GetCategoryFromButtonId: "1" maps to "Upgrade01", and so on to "7". Any other
	/// value logs an error and returns null.
	/// </summary>
	private static string GetButtonUpgradeId( string upgradeCategory )
	{
		switch( upgradeCategory )
		{
		case _idHarness:	return "Upgrade01";
		case _idBridle:		return "Upgrade02";
		case _idSaddle:		return "Upgrade03";
		case _idStirrup:	return "Upgrade04";
		case _idWhip:		return "Upgrade05";
		case _idShoe:		return "Upgrade06";
		case _idBit:		return "Upgrade07";
		}

		Logger.Error( string.Format( "Requested button upgrade id for bad upgrade category: {0}", upgradeCategory ) );
		return null;
	}

	/// <summary>
	/// The inverse of GetButtonUpgradeId. An unknown button id logs an error and returns null.
	/// </summary>
	private static string GetCategoryFromButtonId( string buttonId )
	{
		switch( buttonId )
		{
		case "Upgrade01":	return _idHarness;
		case "Upgrade02":	return _idBridle;
		case "Upgrade03":	return _idSaddle;
		case "Upgrade04":	return _idStirrup;
		case "Upgrade05":	return _idWhip;
		case "Upgrade06":	return _idShoe;
		case "Upgrade07":	return _idBit;
		}

		Logger.Error( string.Format( "Requested button upgrade category for bad upgrade button id: {0}", buttonId ) );
		return null;
	}

	/// <summary>
	/// Asks for the current region's next upgrade in the category; DoUpgradeUIUpdate treats a null
	/// result as max level.
	/// </summary>
	private Upgrade GetNextUpgrade( string upgradeCategory )
	{
		return UpgradeManager.Instance.GetNextUpgrade( RegionDataManager.Instance.CUR_REGION, upgradeCategory );
	}

	/// <summary>
	/// Used to label the max-level state, using the horse's last upgrade level for the category.
	/// </summary>
	private Upgrade GetLastUpgrade( string upgradeCategory )
	{
		return UpgradeManager.Instance.GetUpgrade( RegionDataManager.Instance.CUR_REGION
		                                         , upgradeCategory
		                                         , GetLastUpgradeLevel( upgradeCategory ) );
	}

	/// <summary>
	/// Reads the level from the horse whose tier equals the current region, not from the active
	/// horse checked in Start.
	/// </summary>
	private int GetNextUpgradeLevel( string upgradeCategory )
	{
		Horse activeHorse = UserHorseManager.GetHorseByTier( RegionDataManager.Instance.CUR_REGION );
		return activeHorse.GetNextUpgradeLevel( upgradeCategory );
	}

	private int GetLastUpgradeLevel( string upgradeCategory )
	{
		Horse activeHorse = UserHorseManager.GetHorseByTier( RegionDataManager.Instance.CUR_REGION );
		return activeHorse.GetLastUpgradeLevel( upgradeCategory );
	}
#endregion
}
