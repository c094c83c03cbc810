/*
 * Shows a timed store offer. SetStoreItem fills the labels and reveals a pulsing purchase button,
 * while Update runs a 60 second countdown on a label and a shrinking bar. When time runs out,
 * OnCloseClicked opens an exit confirmation: No slides the popup away, and Yes only dismisses the
 * confirmation. A successful purchase reported through ResourceManager's static event also slides
 * the popup away, and OnPopupHidden unsubscribes before closing.
 */
using UnityEngine;
using DG.Tweening;

/// Controls screen for Targeted Product Purchase
public class TargetedOfferScreenScript : TTPopupBase
{
	[Header("Screen Components")]
	public UITexture KeyArtTexture;
	public UISprite CountdownBarSprite;
	public UILabel CountdownLabel;
	public GameObject CloseButton;
	
	[Header("Button Components")]
	public GameObject PurchaseButton;
	public UISprite HorseshoesSprite;
	public UISprite CashSprite;
	public UILabel ItemTitleLabel;
	public UILabel ItemSubtitleLabel;
	public UILabel RewardHorseshoesLabel;
	public UILabel RewardCashLabel;
	public UILabel PriceLabel;
	public LocalizedPriceLabel LocPriceLabel;
	public GameObject EnergyContainer;
	
	[Header("Confirmation Popup")]
	public GameObject ConfirmExitPopup;
	public Transform ConfirmContainer;
	
	
	private float TIMER_MAX = 60f;
	private float _elapsed;
	/// <summary>
	/// Replaced in Awake by the sprite's actual width; Update scales the bar against it.
	/// </summary>
	private float _origCountdownBarWidth = 948f;
	private bool _isCountingDown = true;
	private TTStoreItem _storeItem;
	
	
	private void Awake()
	{
		PopupInit();
		PurchaseButton.SetActive(false);
		_origCountdownBarWidth = CountdownBarSprite.width;
		ConfirmContainer.localScale = Vector3.zero;
		ConfirmExitPopup.SetActive(false);
		EnergyContainer.SetActive(false);
		CloseButton.SetActive(false);
		
		ResourceManager.OnPurchaseFinished += OnPurchaseFinished;
		
		// The close button appears one second after the popup opens; the method is named here by
		// string.
		Invoke("ShowCloseButton", 1.0f);
	}
	
	private void ShowCloseButton()
	{
		CloseButton.SetActive(true);
	}
	
	// Update is called once per frame
	void Update()
	{
		// Update timer
		if (_isCountingDown)
		{
			_elapsed += Time.deltaTime;
			
			// _elapsed resets to zero and counting continues, so the confirmation reopens every 60
			// seconds while the countdown runs. At 12.4 s elapsed the label shows 47, which is 60
			// minus 12.4, floored.
			if (_elapsed > TIMER_MAX)
			{
				// Hide!
				_elapsed = 0f;
				OnCloseClicked();
				
			}
			else
			{
				CountdownLabel.text = iLoc.T((LocalizationKey)"EXPIRES IN") + " " + (Mathf.FloorToInt(TIMER_MAX - _elapsed)) + " " + iLoc.T((LocalizationKey)"lblSeconds");
				CountdownBarSprite.width = Mathf.FloorToInt(TTUtils.MapRange(TIMER_MAX - _elapsed, 0f, TIMER_MAX, 0f, _origCountdownBarWidth));
			}
		}
	}
	
	private void Initialize()
	{
		if (_storeItem != null)
		{
			ItemTitleLabel.text = iLoc.T((LocalizationKey)_storeItem.title);
			ItemSubtitleLabel.text = iLoc.T((LocalizationKey)_storeItem.description);
			
			RewardHorseshoesLabel.text = _storeItem.premium.ToString("#,0");
			RewardCashLabel.text = _storeItem.cash.ToString("#,0");
			
			// An offer with no cash but some energy swaps the cash label for the energy container;
			// other offers show both reward labels.
			if (_storeItem.cash == 0 && _storeItem.energy > 0)
			{
				RewardCashLabel.gameObject.SetActive(false);
				EnergyContainer.SetActive(true);
			}
			
			// costUsd is divided by 100, so 499 formats as 4.99; LocPriceLabel then updates from
			// the product id.
			PriceLabel.text = ((double)_storeItem.costUsd/100).ToString("N2");
			LocPriceLabel.productId = _storeItem.productId;
			LocPriceLabel.UpdateLabel();
			
			PurchaseButton.SetActive(true);
			// Pulses between the current scale and 0.76 each second, looping indefinitely until
			// OnPurchaseClicked kills the tween.
			PurchaseButton.transform.DOScale(0.76f, 1.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		}
		else
		{
			Logger.Error("Null store item for targeted offer screen!");
		}
	}
	
	public void OnPurchaseClicked()
	{
		// Play click sound
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
			
		}
		
		// Stopping the countdown keeps the expiry confirmation from opening during the purchase; a
		// failed purchase leaves the countdown stopped.
		_isCountingDown = false;
		PurchaseButton.transform.DOKill();
		PurchaseButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		UIUtils.PunchScale(PurchaseButton);
		ResourceManager.Instance.ConfirmPurchase(_storeItem);
	}
	
	private void OnPurchaseFinished(TTStoreItem item, bool wasSuccess)
	{
		if (wasSuccess)
		{
			// Exit this screen
			HidePopup();
		}
	}
	
	public void SetStoreItem(TTStoreItem item)
	{
		_storeItem = item;
		
		Initialize();
	}
	
	private void OnCloseClicked()
	{
		// Play click sound
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
			
		}
		
		ConfirmExitPopup.SetActive(true);
		ConfirmContainer.DOScale(Vector3.one, 0.3f);
	}
	
	void OnPopupHidden()
	{
		ResourceManager.OnPurchaseFinished -= OnPurchaseFinished;
		ClosePopup();
	}
	
	void HidePopup()
	{
		// Slides the popup 700 units down over half a second; OnPopupHidden then unsubscribes and
		// closes it.
		this.transform.DOLocalMoveY(-700f, 0.5f).SetEase(Ease.OutExpo).OnComplete(OnPopupHidden);
	}
	
	public void OnConfirmNo()
	{
		// Play click sound
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
			
		}
		
		HidePopup();
	}
	
	public void OnConfirmYes()
	{
		// Play click sound
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
			
		}
		
		ConfirmContainer.DOScale(Vector3.zero, 0.2f).OnComplete(() => { ConfirmExitPopup.SetActive(false); });
	}
}
