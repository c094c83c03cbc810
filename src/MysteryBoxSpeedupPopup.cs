/*
 * Popup that shows the countdown until the crown mystery box becomes available and offers a
 * rewarded ad that cuts an hour off the wait. When the wait ends it switches to either a claim
 * button or the remaining-crowns view. Update calls OnTick once per second, and OnTick compares
 * the manager's remaining seconds with the previous state to drive the display. Closing slides the
 * popup down before ClosePopup runs.
 */
using UnityEngine;
using DG.Tweening;

public class MysteryBoxSpeedupPopup : TTPopupBase
{
	public GameObject WatchAdButton;
	public GameObject ClaimButton;

	[Header( "Countdown things" )]
	public GameObject	CountdownObjects;
	public WaitTimer	WaitTimerClock;
	public UISprite		CountdownBarSprite;
	public UILabel		CountdownLabel;
	
	[Header( "Crowns Remaining" )]
	public GameObject CrownsRemainingObjects;
	public SegmentBar MysteryBoxBar;
    public UILabel CrownsRemainLabel;

	/// <summary>
	/// Starting at 1 makes the first Update tick at once, so the popup is filled in without a
	/// one-second blank.
	/// </summary>
	private float		_elapsed = 1.0f;
	/// <summary>
	/// Width of the countdown bar when a full day remains.
	/// </summary>
	private float		_origCountdownBarWidth = 948;

	private bool		_isCountingDown = true;
	/// <summary>
	/// Starts true, so a timer already finished when the popup opens still runs the completion
	/// branch on the first tick. It is never set back to true, so that branch runs at most once per
	/// popup.
	/// </summary>
	private bool		_wasCountingDown = true;

	void Awake() 
	{	
		PopupInit();
		WaitTimerClock.PlayStaticTimer();
		CountdownObjects.SetActive( false );
		WatchAdButton.SetActive( false );
		ClaimButton.SetActive( false );

        MysteryBoxBar.SetActiveSegments(UserDataManager.Instance.userData.raceCrowns, false);
        // With MAX_CROWNS 5 and 3 crowns earned, this shows 2.
        CrownsRemainLabel.text = (MysteryBoxManager.MAX_CROWNS - UserDataManager.Instance.userData.raceCrowns).ToString();
        CrownsRemainingObjects.SetActive(false);
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		if( _elapsed >= 1.0f ) {
			_elapsed = 0f;
			OnTick();
		}
	}

	private void OnTick()
	{
		int secsLeft = MysteryBoxManager.Instance.GetSecondsUntilCrownBoxAvailable();

		if( secsLeft > 0 )
			_isCountingDown = true;
		else
			_isCountingDown = false;
		
		if( _wasCountingDown && !_isCountingDown ) {
			_wasCountingDown = false;
			
			WatchAdButton.SetActive( false );
			CountdownLabel.text = iLoc.T("COMPLETE");
			CountdownObjects.SetActive( false );

			// Enough crowns allow claiming. Otherwise the remaining-crowns bar is shown instead.
			if (UserDataManager.Instance.userData.raceCrowns >= MysteryBoxManager.MAX_CROWNS)
			{
				ClaimButton.SetActive( true );
			}
			else
			{
				ClaimButton.SetActive( false );
                CrownsRemainingObjects.SetActive(true);
			}
		
		}
		else if( _isCountingDown ) {
			CountdownObjects.SetActive( true );
			CountdownLabel.text = iLoc.T( "availableIn", new iLocHash( "time", UIUtils.GetTimeStringFromSecs( secsLeft ) ) );
			// The bar shrinks linearly with the time left: 12 hours of a one-day span gives 948/2
			// = 474.
			CountdownBarSprite.width = Mathf.FloorToInt( TTUtils.MapRange( secsLeft, 0, Helpers.SecondSpans.ONE_DAY, 0, _origCountdownBarWidth ));
			ClaimButton.SetActive( false );

			//After we add crowns during memorial day, we switched to have the big reward at the end
			if( TTRuntime.Instance.Variables.enableAdsForMysteryBox ) {
				WatchAdButton.SetActive( true );
			}
			else {
				WatchAdButton.SetActive( false );
			}
		}
	}

	public void OnWatchAdPressed()
	{
		// The ad result arrives in OnAdCompleted.
		AdManager.Instance.ShowVideoAd( "MysteryBoxSpeedup", 1 , 0, OnAdCompleted );
	}

	public void OnBoxClaimPressed()
	{
		MysteryBox box = MysteryBoxManager.Instance.GetBoxFromClass( MysteryBoxManager.Instance.GetHudMysteryBoxLevel() );
		box.IsCrownBox = true; // this let's us call the correct popup/ending function

		ScreenManager.Instance.CreateMysteryBoxPopup(box);
	}

	public void OnAdCompleted( bool success )
	{
		if( success ) {
			PopupButton hurrayButton = new PopupButton(LocalizationKey.OKAY, gameObject, string.Empty);
			ScreenManager.Instance.CreateMiniPopup( iLoc.T( "crateTimeReducedOneHour" ), hurrayButton );

			// Only a successful ad reduces the timer, and the next tick shows the shorter
			// countdown.
			MysteryBoxManager.Instance.ReduceMysteryBoxTimer( Helpers.SecondSpans.HOUR );

			TTAnalyticsManager.Instance.TrackCustomEvent( "mysterybox-speedup", 1 );
		}
	}

	private void OnCloseClicked()
	{
		if( AudioManager.instance != null )
			AudioManager.instance.PlayButtonSound();

		HidePopup();
	}
	
	private void HidePopup()
	{
		// Slides the popup 700 units down over 0.5s and only closes it once the tween completes.
		transform.DOLocalMoveY( -700, 0.5f, false ).SetEase( Ease.OutExpo ).OnComplete( OnPopupHidden );
	}

	private void OnPopupHidden()
	{
		ClosePopup();
	}
}
