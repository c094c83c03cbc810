// The game's rewarded-video service: ShowVideoAd plays a rewarded video through DravaRioSDK's ads API
// (initialised on first use with the analytics user id; the first video waits until one is available)
// and tells the caller whether the reward was earned. The caller grants the reward.
using System;
using DravaRio;
using UnityEngine;

public class AdManager : MonoBehaviour
{
	private static AdManager _instance;

	private bool _initRequested;
	private Action<bool> _onComplete;
	private bool _showPending;
	private bool _rewarded;

	public static AdManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("AdManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<AdManager>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		DravaRioSDK.OnRewardedVideoAdAvailabilityChange += HandleAvailabilityChange;
		DravaRioSDK.OnRewaredVideoAdInitFailure += HandleInitFailure;
		DravaRioSDK.OnRewardedVideoAdReward += HandleReward;
		DravaRioSDK.OnRewardedVideoAdClosed += HandleClosed;
	}

	void OnDestroy()
	{
		DravaRioSDK.OnRewardedVideoAdAvailabilityChange -= HandleAvailabilityChange;
		DravaRioSDK.OnRewaredVideoAdInitFailure -= HandleInitFailure;
		DravaRioSDK.OnRewardedVideoAdReward -= HandleReward;
		DravaRioSDK.OnRewardedVideoAdClosed -= HandleClosed;
	}

	// hardCurrencyGained / softCurrencyGained: what the caller will grant for the video (logged only)
	public void ShowVideoAd(string placement, int hardCurrencyGained, int softCurrencyGained, Action<bool> onComplete)
	{
		Debug.Log("AdManager: rewarded video for " + placement + " (hc " + hardCurrencyGained + ", sc " + softCurrencyGained + ")");
		_onComplete = onComplete ?? (ok => { });
		_rewarded = false;
		if (_initRequested)
		{
			Show();
			return;
		}
		// first use: show once the network reports a video available (or fail if init fails)
		_initRequested = true;
		_showPending = true;
		string userId = TTAnalyticsManager.Instance != null ? TTAnalyticsManager.Instance.GetUserId() : string.Empty;
		DravaRioSDK.Instance.InitRewardedVideoAd(userId);
	}

	private void Show()
	{
		_showPending = false;
		if (!DravaRioSDK.Instance.ShowRewardedVideoAd())
		{
			Debug.LogWarning("AdManager: no rewarded video available");
			Finish(false);
		}
	}

	private void HandleAvailabilityChange(bool available)
	{
		if (available && _showPending)
		{
			Show();
		}
	}

	private void HandleInitFailure(AdsError error)
	{
		Debug.LogWarning("AdManager: rewarded video init failed " + error.ErrorCode + ": " + error.Description);
		_initRequested = false;
		if (_showPending)
		{
			_showPending = false;
			Finish(false);
		}
	}

	private void HandleReward(AdsPlacement placement)
	{
		_rewarded = true;
		Finish(true);
	}

	private void HandleClosed()
	{
		if (!_rewarded)
		{
			Finish(false);
		}
	}

	private void Finish(bool success)
	{
		Action<bool> onComplete = _onComplete;
		_onComplete = null;
		if (onComplete != null)
		{
			onComplete(success);
		}
	}
}
