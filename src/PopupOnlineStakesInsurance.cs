/*
 * Offers a video ad in exchange for the online stakes at risk, showing the amount next to a
 * pulsing cash icon. A successful ad opens a reward popup for that amount and closes this one.
 * Closing by hand runs the caller's close callback once the scale-out finishes.
 */
using UnityEngine;
using DG.Tweening;

public class PopupOnlineStakesInsurance : TTPopupBase 
{
	public UILabel CashLabel;
	public UISprite CashSprite;
	public UILabel BodyLabel;
	public GameObject Scrim;
	public GameObject PopupContainer;

	// Watch for an ad.
	public GameObject WatchAdButton;

	// Custom callbacks.
	private System.Action _watchAdSuccessCallback;
	private System.Action _closeCallback;

	// The amount of stakes we have at risk.
	private int _amountBet;

	private void Awake()
	{
		base.PopupInit(true);

		this.gameObject.SetActive(true);
		PopupContainer.transform.localScale = Vector3.zero;
	}
	
	public void InitializeNewPopup(int amountBet, System.Action onAdWatchSuccess, System.Action onClose)
	{
		_amountBet = amountBet;
		_watchAdSuccessCallback = onAdWatchSuccess;
		_closeCallback = onClose;

		// The format "#,0" groups thousands and drops decimals, so 12500 shows as 12,500 in a
		// culture that uses commas.
		CashLabel.text = amountBet.ToString("#,0");
		// A loop count of -1 repeats forever, swinging the icon between its current scale and 1.15
		// every 1.25 seconds.
		CashSprite.transform.DOScale(new Vector3(1.15f, 1.15f, 1.15f), 1.25f).SetLoops(-1, LoopType.Yoyo);

		PopupContainer.transform.DOScale(1.0f, 0.3f).SetDelay(0.01f).SetEase(Ease.OutBack);
	}

	public void OnWatchAdClicked ()
	{
		AudioManager.instance.PlayButtonSound ();

		AdManager.Instance.ShowVideoAd ("OnlineStakes", 0, 0, OnAdWatchSuccess);
	}

	public void OnAdWatchSuccess (bool wasSuccess)
	{
		if (wasSuccess)
		{
			ScreenManager.Instance.CreateRewardPopup(_amountBet, 0, "SUCCESS", _watchAdSuccessCallback);
			// This path calls ClosePopup directly, so the close callback is not invoked; the
			// success callback goes to the reward popup instead.
			ClosePopup();
		}
		else
		{
			// if the adwatch failed, don't give cash
			// hide the watch button ad
			BodyLabel.text = iLoc.T("popupTooManyAds");
			WatchAdButton.SetActive(false);
		}
	}

	public void OnCloseClicked()
	{
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		PopupContainer.transform.DOScale(0.0f, 0.3f).SetEase(Ease.OutExpo).OnComplete(OnHide);
	}

	private void OnHide()
	{
		if (_closeCallback != null)
			_closeCallback();

		ClosePopup();
	}
}
