/*
 * Drives the ship builder screen, which offers three horses from the tier above the active horse
 * and then buys the chosen one. Awake fills the buttons and subscribes to the static selection and
 * HUD back events, and OnDestroy removes both. A selection switches to the confirmation panel and
 * stores the horse. OnConfirmSelect opens a yes/no popup whose button calls AttemptPurchase by
 * name. AttemptPurchase charges cash or premium and, on success, breeds the new horse and moves on
 * to foal training.
 */
using UnityEngine;
using DG.Tweening;

/// Script that powers the Ship Builder screen
public class ShipBuilderScreenScript : MonoBehaviour {
	[Header("Selection")]
	public GameObject 				ShipSelectContainer;
	public ShipBuilderButtonComponent 		ButtonOne;
	public ShipBuilderButtonComponent 		ButtonTwo;
	public ShipBuilderButtonComponent 		ButtonThree;

    [Header("Confirmation")]
	public GameObject 				ConfirmationContainer;
	public UILabel 					TitleLabel;
	public UILabel					SubtitleLabel;
	public UILabel					Attr1Label;
	public UILabel					Attr2Label;
	public UILabel					Attr3Label;
	public UILabel					Attr4Label;
	public UILabel					CashCostLabel;
	public UILabel					PremiumCostLabel;
	public UILabel Subtitle;
	
	private Horse					_selectedHorse;
	
	/// <summary>
	/// Evaluated when the script is constructed, so it captures the screen name ScreenManager
	/// reports at that moment; OnBackButton hands it back to ResetLastScreen.
	/// </summary>
	private string					_lastScreen 			= ScreenManager.Instance.GetLastScreenName();
	
	private void Awake()
	{		
		ShipSelectContainer.SetActive(true);
		ConfirmationContainer.SetActive(false);
		
		// Add listeners
		ShipBuilderButtonComponent.OnSelected += OnShipSelected;
		
		// Keys are the next tier number joined to a bloodline suffix, so an active horse at tier 2
		// gives 3Standard, 3Premium and 3Hybrid.
		ButtonOne.SetData(HorseTypeManager.Instance.GetHorseFromKey((UserHorseManager.GetActiveHorse().tier+1).ToString()+"Standard"));
		ButtonTwo.SetData(HorseTypeManager.Instance.GetHorseFromKey((UserHorseManager.GetActiveHorse().tier+1).ToString()+"Premium"));
		ButtonThree.SetData(HorseTypeManager.Instance.GetHorseFromKey((UserHorseManager.GetActiveHorse().tier+1).ToString()+"Hybrid"));
		HUDScript.OnBack += OnBackButton;
	}
	
	void Start()
	{
		
		// Set the kind of breeding camera
		BarnHelpers.Instance.EnableBreedingCamera();
		
		Subtitle.text = iLoc.T((LocalizationKey)("lblSelectBloodline")) + " - " + iLoc.T((LocalizationKey)("tier")).ToUpper() + " " +  (UserHorseManager.GetActiveHorse().tier+1);
	}
	
	void OnBackButton()
	{
		// Going back from the confirmation panel returns to the selection panel and restores the
		// last screen name that OnShipSelected replaced.
		ScreenManager.Instance.ResetLastScreen(_lastScreen);
		
		ShipSelectContainer.SetActive(true);
		ConfirmationContainer.SetActive(false);
	}
	
	private void OnDestroy()
	{
		// Both events are static, so without these removals they would keep calling handlers on a
		// destroyed screen.
		ShipBuilderButtonComponent.OnSelected -= OnShipSelected;
		HUDScript.OnBack -= OnBackButton;
	}
	
	// When a selection button is clicked, init the confirm screen and switch screens
	private void OnShipSelected(ShipBuilderButtonComponent component)
	{
		Logger.Debug("Clicked " + component.TheShipType.ToString());
		
		// Play click sound
		AudioManager.instance.PlayButtonSound();
		
		ScreenManager.Instance.ResetLastScreen(Screens.SCREEN_SHIPBUILDER);
		
		ShipSelectContainer.SetActive(false);
		
		// Set the confirmation screen with the corrent data
		TitleLabel.text = component.TitleLabel.text;
		SubtitleLabel.text = component.SubtitleLabel.text;

		// If costcurrency is neither value, both cost labels keep their previous visibility and
		// text.
		if (component.MyHorse.costcurrency == "premium")
		{
			PremiumCostLabel.gameObject.SetActive(true);
			PremiumCostLabel.text = component.MyHorse.cost.ToString("#,0");
			CashCostLabel.gameObject.SetActive(false);
		}
		else if (component.MyHorse.costcurrency == "cash")
		{
			PremiumCostLabel.gameObject.SetActive(false);
			CashCostLabel.text = component.MyHorse.cost.ToString("#,0");
			CashCostLabel.gameObject.SetActive(true);
		}
		ConfirmationContainer.SetActive(true);
		
		_selectedHorse = component.MyHorse;
		
		// The minimum attributes are set to the current ones, and the tier to one above the active
		// horse, before OnSuccessfulPurchase passes this horse to GetNewBredHorse.
		_selectedHorse.minAttr1 = _selectedHorse.attr1;
		_selectedHorse.minAttr2 = _selectedHorse.attr2;
		_selectedHorse.minAttr3 = _selectedHorse.attr3;
		_selectedHorse.minAttr4 = _selectedHorse.attr4;
		
		_selectedHorse.tier = UserHorseManager.GetActiveHorse().tier +1;
		
		// Each attribute label counts up from 0 to its value; the last argument rises from 1 to 4
		// down the four labels.
		ScreenManager.Instance.AnimateText(Attr1Label, (uint)0, (uint)_selectedHorse.attr1, 1f, 1f );
		ScreenManager.Instance.AnimateText(Attr2Label, (uint)0, (uint)_selectedHorse.attr2, 1f, 2f );
		ScreenManager.Instance.AnimateText(Attr3Label, (uint)0, (uint)_selectedHorse.attr3, 1f, 3f );
		ScreenManager.Instance.AnimateText(Attr4Label, (uint)0, (uint)_selectedHorse.attr4, 1f, 4f );
	}
	
	// Called when confirm select is clicked
	public void OnConfirmSelect()
	{
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
			
			

		// The button names AttemptPurchase as a string on this object, so renaming that method
		// means changing this literal too.
		PopupButton button = new PopupButton((LocalizationKey)"YES",this.gameObject, "AttemptPurchase",new Color());
		ScreenManager.Instance.CreateMiniPopup(iLoc.T((LocalizationKey)"popupHorseSelectConfirm"),button);
	}
	
	public void AttemptPurchase()
	{
		// Attempt to purchase the item
		bool success = false;
		if (_selectedHorse.costcurrency == "cash")
		{
			// Cash is cast to long for the comparison. A balance below the cost shows the shop
			// popup and deducts nothing; for example, 5,000 cash against an 8,000 cost.
			if ((long)UserDataManager.Instance.userData.cash >= _selectedHorse.cost)
			{
				ResourceManager.Instance.DeductCash(_selectedHorse.cost, ResourceManager.Category.Breeding, string.Empty);
				success = true;
			}
			else
			{
				CreateInsufficientCashPopup();
			}
		}
		else if (_selectedHorse.costcurrency == "premium")
		{
			if (UserDataManager.Instance.userData.premium >= _selectedHorse.cost)
			{
				ResourceManager.Instance.DeductPremium(_selectedHorse.cost, ResourceManager.Category.Breeding, string.Empty);
				success = true;
			}
			else
			{
				CreateInsufficientPremiumPopup();
			}
		}
		else
		{
			// An unknown currency logs an error and leaves success false, so nothing is charged
			// and the screen stays put.
			Logger.Error("Error, no purchase type (cash or premium)");
		}
		
		
		// Move onto the next screen!
		if (success)
		{
			HUDScript.Instance.DoHUDUpdate();
			OnSuccessfulPurchase();
		}
		
		Logger.Debug("ATTEMPT PURCHASE");
	}
	
	private void CreateInsufficientCashPopup()
	{
		// GoToCashShop and GoToPremiumShop are named here and below by string, so renames must
		// update these literals.
		PopupButton button = new PopupButton((LocalizationKey)"GO TO SHOP",this.gameObject, "GoToCashShop",new Color());
		ScreenManager.Instance.CreatePopup(iLoc.T((LocalizationKey)"upgradeNotEnoughCash"), iLoc.T((LocalizationKey)"breedingNotEnoughBucks"), true, button);
	}
	
	private void CreateInsufficientPremiumPopup()
	{
		PopupButton button = new PopupButton((LocalizationKey)"GO TO SHOP",this.gameObject, "GoToPremiumShop",new Color());
		ScreenManager.Instance.CreatePopup(iLoc.T((LocalizationKey)"upgradeNeedHorseshoes"), iLoc.T((LocalizationKey)"breedingNotEnoughShoes"), true, button);
	}
	public void GoToCashShop()
	{
		ScreenManager.Instance.ShowBuyCashScreen();
		
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
	}
	
	public void GoToPremiumShop()
	{
		ScreenManager.Instance.ShowBuyPremiumScreen();
		
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		
	}
	
	/// <summary>
	/// Breeds the new horse from the confirmed choice and the active horse, and stores it as the
	/// next-tier horse. It then records the main menu as the last screen and opens foal training.
	/// </summary>
	public void OnSuccessfulPurchase()
	{
		// Generate the new horse
		Horse newHorse = HorseTypeManager.Instance.GetNewBredHorse(_selectedHorse, UserHorseManager.GetActiveHorse());
		
		// Set the user's data
		UserHorseManager.SetNextTierHorse(newHorse);
		AudioManager.instance.PlayButtonSound();
	
		// Go to the foal training screen
		
		ScreenManager.Instance.ResetLastScreen(Screens.SCREEN_MAINMENU);
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_FOALTRAINING, "TWEEN_NONE", true);
		
		BarnHelpers.Instance.IsBreedingActive = false;
	}
}
