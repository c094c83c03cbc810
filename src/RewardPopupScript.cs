/*
 * Shows a currency reward popup. InitializeNewPopup builds the body text and icon for cash,
 * premium or both, spawns doober copies under the popup, and scales the container up from the zero
 * size Awake left it at. Closing happens once: the doobers animate and the container shrinks. Only
 * after that are the doobers moved out from under the popup, the stored callback run, and the
 * popup destroyed by the base class.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RewardPopupScript : TTPopupBase
{
	public UILabel BodyLabel;
	public GameObject ButtonOne;
	public GameObject Scrim;
	public GameObject PopupContainer;
	public CurrencyRewardIcon RewardIcon;
	public GameObject Doober;
	
	private List<DooberLarge> _dooberList;
	
	private CurrencyRewardIcon.RewardType _rewardType;
	
	private bool _closeClicked;
	
	private System.Action _onCloseCallback;
	
	private int _dooberCount = 1;
	
	void Awake()
	{
		PopupInit();
		gameObject.SetActive(true);
		PopupContainer.transform.localScale = Vector3.zero;
	}
	
	public void InitializeNewPopup(int cashAmount, int premiumAmount, LocalizationKey reason, System.Action onCloseCallback = null)
	{
		// See if there's a close callback to call when the popup is closed
		if (onCloseCallback != null)
		{
			// A null argument leaves any previously stored callback in place rather than clearing
			// it.
			_onCloseCallback = onCloseCallback;
		}
		
		_closeClicked = false;
		_dooberList = new List<DooberLarge>();
		
		// See which reward we're receiving, so set the correct icon and type
		_rewardType = CurrencyRewardIcon.RewardType.HORSEBUCKS;	
		// These defaults survive when neither amount is above zero: the body holds only the
		// reason, the icon gets HORSEBUCKS with amount 1, and CreateDoobers makes 4 doobers.
		int rewardAmount = 1;
		
		LocalizedString bodyText = new LocalizedString(string.Empty);
		if (reason != string.Empty)
		{
			bodyText = iLoc.T(reason) + " ";
		}

		// If there's a bundle
		if (cashAmount > 0 && premiumAmount > 0)
		{
			bodyText += iLoc.T((LocalizationKey)"popupCashShoesAdded", new iLocHash(new string[] { "amountcash", cashAmount.ToString("#,##0"), "amountpremium", premiumAmount.ToString("#,##0") }));
			_rewardType = CurrencyRewardIcon.RewardType.BUNDLE;
			// A bundle has no single amount, so -1 goes to the icon; CreateDoobers ignores the
			// amount and makes 10 doobers for BUNDLE.
			rewardAmount = -1;
		}
		// If there's premium currency
		else if (premiumAmount > 0)
		{
			bodyText += iLoc.T((LocalizationKey)"popupShoesAdded", new iLocHash(new string[] { "amount", premiumAmount.ToString("#,##0") }));
			_rewardType = CurrencyRewardIcon.RewardType.HORSESHOES;
			rewardAmount = premiumAmount;
		}
		// Just cash
		else if (cashAmount > 0)
		{
			bodyText += iLoc.T((LocalizationKey)"popupCashAdded", new iLocHash(new string[] { "amount", cashAmount.ToString("#,##0") }));
			_rewardType = CurrencyRewardIcon.RewardType.HORSEBUCKS;
			rewardAmount = cashAmount;
		}
		
		// Set the body text and reward icon
		BodyLabel.text = bodyText.ToString();
		RewardIcon.SetRewardIcon(_rewardType, rewardAmount);
		
		// Make doobers
		CreateDoobers(_rewardType, rewardAmount);
		
		
		// Pop the container in
		PopupContainer.transform.DOScale(1f, 0.3f).SetDelay(0.01f).SetEase(Ease.OutBack).OnComplete(OnPopupShown);;
	}
	
	private void CreateDoobers(CurrencyRewardIcon.RewardType type, int amount)
	{
		// Calculate the number of doobers to create
		_dooberCount = 1;
		if (type == CurrencyRewardIcon.RewardType.HORSEBUCKS)
		{
			// Thresholds are strict: 500,000 gives 8 doobers, as does 250,000, while 100,000 gives
			// 4.
			if (amount > 500000)
			{
				_dooberCount = 16;
			}
			else if (amount > 100000)
			{
				_dooberCount = 8;
			}
			else
			{
				_dooberCount = 4;
			}
		}
		else if (type == CurrencyRewardIcon.RewardType.HORSESHOES)
		{
			// Premium follows the same pattern: 11 or more gives 16, 6 to 10 gives 8, and 5 or
			// fewer gives 4.
			if (amount > 10)
			{
				_dooberCount = 16;
			}
			else if (amount > 5)
			{
				_dooberCount = 8;
			}
			else
			{
				_dooberCount = 4;
			}
		}
		else if (type == CurrencyRewardIcon.RewardType.BUNDLE)
		{
			_dooberCount = 10;
		}
		
		// Actually create them
		for (int i = 0; i < _dooberCount; i++)
		{
			// Each copy spawns at the template doober's world position and is parented to the
			// popup; its local scale is then set to one.
			GameObject newDoobGo = GameObject.Instantiate(Doober, Doober.transform.position, Quaternion.identity);
			if (transform != null)
			{
				newDoobGo.transform.parent = transform;
			}
			newDoobGo.transform.localScale = Vector3.one;
			
			_dooberList.Add(newDoobGo.GetComponent<DooberLarge>());
		}
	}
	
	private void OnCloseClicked()
	{
		// Guards against repeat clicks during the 0.7 s delay and 0.3 s shrink, which would
		// otherwise re-animate the doobers and queue a second close.
		if (_closeClicked)
		{
			return;
		}
		_closeClicked = true;
		
		// Animate all doobers to the UI
		foreach (DooberLarge d in _dooberList)
		{
			d.Animate(_rewardType);
		}
		
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		
		PopupContainer.transform.DOScale(0f, 0.3f).SetEase(Ease.OutExpo).OnComplete(PrepareToClosePopup).SetDelay(0.7f);
	}
	
	private void PrepareToClosePopup()
	{
		// Set the doobers to not follow us when we're destroyed
		foreach (DooberLarge d in _dooberList)
		{
			// ClosePopup destroys the popup's game object along with its children, so the doobers
			// are moved to the popup's parent first to keep them alive.
			d.transform.parent = transform.parent;
		}
		
		if (_onCloseCallback != null)
		{
			_onCloseCallback();
		}
		
		ClosePopup();
	}
	
	void OnPopupShown()
	{
	}
}
