// One stake choice on the online race intro (Free, Medium, Big, All-In): shows its wager and, when the
// player picks it, makes it the active mission's wager (charged when the countdown starts) and tells the
// other buttons through OnSelected. Bets the player cannot afford, and a cooling-down All-In, are refused.
using System;
using UnityEngine;

public class BettingButtonComponent : MonoBehaviour
{
	public static event Action<BettingButtonComponent> OnSelected;

	public BettingButtonLockComponent CooldownComponent;	// All-In only: covers the button while it cools down
	public UILabel BetLabel;
	public UILabel WinLabel;
	public UILabel PremiumCostLabel;
	public GameObject CappedObject;		// shown when the bet was cut to the All-In cap
	public GameObject SelectedObject;	// shown while this button is the chosen bet

	private Wager _wager;
	private bool _isSelected;

	void Awake()
	{
		OnSelected += HandleSelected;
		SetSelected(false);
	}

	void OnDestroy()
	{
		OnSelected -= HandleSelected;
	}

	public Wager GetWager()
	{
		return _wager;
	}

	public void SetData(Wager wager, bool capped)
	{
		_wager = wager;
		if (BetLabel != null)
		{
			BetLabel.text = wager.BetAmount.ToString("#,0");
		}
		if (WinLabel != null)
		{
			WinLabel.text = (wager.WinAmount + wager.BetAmount).ToString("#,0");
		}
		if (PremiumCostLabel != null)
		{
			PremiumCostLabel.gameObject.SetActive(wager.PremiumCost > 0);
			PremiumCostLabel.text = wager.PremiumCost.ToString("#,0");
		}
		if (CappedObject != null)
		{
			CappedObject.SetActive(capped);
		}
		// the odds change while opponents join; keep the chosen bet current
		if (_isSelected)
		{
			UserDataManager.Instance._activeMission.wager = _wager;
		}
	}

	public void OnComponentClicked()
	{
		if (_wager == null || IsLocked() || !CanAfford())
		{
			return;
		}
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayTickSound();
		}
		UserDataManager.Instance._activeMission.wager = _wager;
		if (OnSelected != null)
		{
			OnSelected(this);
		}
	}

	// NGUI click on the button itself
	void OnClick()
	{
		OnComponentClicked();
	}

	private bool IsLocked()
	{
		return CooldownComponent != null && CooldownComponent.gameObject.activeSelf;
	}

	private bool CanAfford()
	{
		User user = UserDataManager.Instance.userData;
		return user.cash >= _wager.BetAmount && user.premium >= _wager.PremiumCost;
	}

	private void HandleSelected(BettingButtonComponent selected)
	{
		SetSelected(selected == this);
	}

	private void SetSelected(bool selected)
	{
		_isSelected = selected;
		if (SelectedObject != null)
		{
			SelectedObject.SetActive(selected);
		}
	}
}
