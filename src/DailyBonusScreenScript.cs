/*
 * Runs the daily bonus horse race popup. Start counts the visit, resets daily counters and
 * subscribes to the horses' finish event. Initialize then shows the pre-race panel, or first
 * rewinds the horses when this is a replay. A start button picks the user's horse and starts all
 * six. Each finish event labels a horse's place and pays the prize when the user's horse crosses.
 * After the sixth finish the post-race panel, replay cost and weekly day strip appear. A mystery
 * box can be awarded by tapping it or on closing.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class DailyBonusScreenScript : TTPopupBase
{
	public AnimatedDailyBonusHorse Horse1;

	public AnimatedDailyBonusHorse Horse2;

	public AnimatedDailyBonusHorse Horse3;

	public AnimatedDailyBonusHorse Horse4;

	public AnimatedDailyBonusHorse Horse5;

	public AnimatedDailyBonusHorse Horse6;

	public UILabel RaceWin1;

	public UILabel RaceWin2;

	public UILabel RaceWin3;

	public UILabel RaceWin4;

	public GameObject PopupContainer;

	public GameObject PreRaceContainer;

	public GameObject DuringRaceContainer;

	public GameObject PostRaceContainer;

	public GameObject ContinueButton;

	public GameObject WinHighlight;

	public GameObject PlayAgainButton;

	public UILabel PlayAgainCostLabel;

	public UILabel AmountWonLabel;

	public UILabel PlaceLabel;

	public GameObject HorseShoesWonObject;

	private UISprite _prizeIconSprite;

	[Header("Progressive components")]
	public DailyBonusDayComponent DayOneComponent;

	public GameObject BoxIcon;

	public GameObject BoxGlow;

	private DailyBonusDayComponent[] _dailyBonusComponents;

	private bool _hasEarnedMysteryBox;

	public UISprite SelectedHorseOutline;

	private int _curFinishIdx;

	private int _userHorseSelection;

	private int _numAttempts;

	/// <summary>
	/// PopupInit runs in Awake so the popup base is set up before Start touches any containers.
	/// </summary>
	private void Awake()
	{
		PopupInit(false);
	}

	private void Start()
	{
		HUDScript.Instance.HideHUD();
		// The event is static, so OnDestroy must unsubscribe or a destroyed screen would still
		// receive finish events.
		AnimatedDailyBonusHorse.OnFinishLineCrossed += HandleOnFinishLineCrossed;
		// This runs every time the screen starts, so each opening of the popup adds one
		// consecutive day.
		UserDataManager.Instance.userData.consecutiveDaysPlayed++;
		UserDataManager.Instance.userData.adsWatchedToday = 0;
		PlayerPrefs.SetInt(PlayerPrefKeys.NumWagerBuybacksToday, 0);
		if (HorseShoesWonObject != null)
		{
			_prizeIconSprite = HorseShoesWonObject.GetComponent<UISprite>();
		}
		Initialize();
	}

	/// <summary>
	/// Resets per-race state and is also the replay path from OnPlayAgainPressed, so it must not
	/// reset _numAttempts.
	/// </summary>
	public void Initialize()
	{
		// Finish places count from 1; HandleOnFinishLineCrossed increments this once per horse
		// until it reaches 7.
		_curFinishIdx = 1;
		// -1 matches no horse index, so no prize is paid until FlashHorse records a pick.
		_userHorseSelection = -1;
		ContinueButton.SetActive(false);
		DuringRaceContainer.SetActive(false);
		WinHighlight.SetActive(false);
		PostRaceContainer.SetActive(false);
		SelectedHorseOutline.gameObject.SetActive(false);
		DayOneComponent.gameObject.SetActive(false);
		// These labels only show text; the amounts actually paid are hard-coded separately in
		// HandleUserHorseFinish and must be changed together.
		RaceWin1.text = GetRewardStringForPlace(1);
		RaceWin2.text = GetRewardStringForPlace(2);
		RaceWin3.text = GetRewardStringForPlace(3);
		RaceWin4.text = GetRewardStringForPlace(4);
		// On a replay the horses are tweened back to the start line at x = -323 over 3.85 to 4.25
		// seconds.
		if (_numAttempts > 0)
		{
			AudioManager.instance.PlayDailyBonusRewind();
			Horse1.transform.DOLocalMoveX(-323f, 4.25f).SetEase(Ease.Linear);
			Horse2.transform.DOLocalMoveX(-323f, 3.85f).SetEase(Ease.OutSine);
			Horse3.transform.DOLocalMoveX(-323f, 4f).SetEase(Ease.InSine);
			Horse4.transform.DOLocalMoveX(-323f, 4.1f).SetEase(Ease.OutSine);
			Horse5.transform.DOLocalMoveX(-323f, 4f).SetEase(Ease.InOutSine);
			Horse6.transform.DOLocalMoveX(-323f, 4.16f).SetEase(Ease.OutSine);
			Horse1.transform.localEulerAngles = new Vector3(0f, 0f, 8f);
			Horse2.transform.localEulerAngles = new Vector3(0f, 0f, 8f);
			Horse3.transform.localEulerAngles = new Vector3(0f, 0f, 8f);
			Horse4.transform.localEulerAngles = new Vector3(0f, 0f, 8f);
			Horse5.transform.localEulerAngles = new Vector3(0f, 0f, 8f);
			Horse6.transform.localEulerAngles = new Vector3(0f, 0f, 8f);
			Horse1.MyPlaceLabel.SetActive(false);
			Horse2.MyPlaceLabel.SetActive(false);
			Horse3.MyPlaceLabel.SetActive(false);
			Horse4.MyPlaceLabel.SetActive(false);
			Horse5.MyPlaceLabel.SetActive(false);
			Horse6.MyPlaceLabel.SetActive(false);
			// The 4.25 s delay equals the longest rewind tween (Horse1), so the pre-race panel
			// appears only once every horse is back.
			Invoke("ShowPreRaceContainer", 4.25f);
		}
		else
		{
			ShowPreRaceContainer();
		}
	}

	private void ShowPreRaceContainer()
	{
		AudioManager.instance.StopBackgroundMusic();
		AudioManager.instance.PlayBugleSound();
		PreRaceContainer.SetActive(true);
	}

	private void HandleOnFinishLineCrossed(GameObject placeLabel, int horseIndex)
	{
		// Only the first finisher cuts the gallop sounds and plays the zoom sound.
		if (_curFinishIdx == 1)
		{
			AudioManager.instance.StopAllSoundEffects();
			AudioManager.instance.PlayZoomSound();
		}
		placeLabel.SetActive(true);
		placeLabel.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 10, 1f);
		placeLabel.transform.FindChild("Label").GetComponent<UILabel>().text = GetPlaceFromNumber(_curFinishIdx);
		// horseIndex is compared with the 1 to 6 value set by FlashHorse.
		if (horseIndex == _userHorseSelection)
		{
			HandleUserHorseFinish(_curFinishIdx);
		}
		_curFinishIdx++;
		// With six horses the index passes 6 only after the last finisher; e.g. after the sixth
		// crossing it becomes 7 and the race ends.
		if (_curFinishIdx == 7)
		{
			ContinueButton.SetActive(true);
			// The replay cost grows with attempts: after the first race it is 3, after the second
			// 6.
			PlayAgainCostLabel.text = (_numAttempts * 3).ToString();
			PlayAgainButton.SetActive(true);
			PostRaceContainer.SetActive(true);
			ShowProgressiveContainer();
			AudioManager.instance.PlayWinStinger();
			AudioManager.instance.PlayBackgroundMusic();
		}
	}

	/// <summary>
	/// The seven day components are built once by cloning DayOneComponent six times. They are
	/// re-laid out on every call.
	/// </summary>
	private void ShowProgressiveContainer()
	{
		if (_dailyBonusComponents == null)
		{
			_dailyBonusComponents = new DailyBonusDayComponent[7];
			_dailyBonusComponents[0] = DayOneComponent;
			for (int i = 1; i <= 6; i++)
			{
				GameObject dayClone = UnityEngine.Object.Instantiate(DayOneComponent.gameObject);
				dayClone.transform.SetParent(DayOneComponent.transform.parent);
				TTUtils.ResetToZero(dayClone.transform);
				dayClone.SetActive(false);
				_dailyBonusComponents[i] = dayClone.GetComponent<DailyBonusDayComponent>();
			}
		}
		int consecutiveDaysPlayed = UserDataManager.Instance.userData.consecutiveDaysPlayed;
		// Zero-based week number; e.g. days 1 to 7 give week 0 and day 8 gives week 1.
		int week = (consecutiveDaysPlayed - 1) / 7;
		if (_dailyBonusComponents != null)
		{
			float startX = -380f;
			float spacing = 90f;
			for (int j = 1; j <= 7; j++)
			{
				DailyBonusDayComponent dayC = _dailyBonusComponents[j - 1];
				TTUtils.ResetToZero(dayC.transform);
				TTUtils.SetLocalPosX(dayC.transform, startX);
				dayC.gameObject.SetActive(true);
				dayC.Initialize(j, week);
				dayC.gameObject.SetActive(false);
				// Each day slides to -380 + 90 × (day − 1), so day 7 ends at 160. Delays are
				// staggered by day/25 s, e.g. 0.04 s for day 1 and 0.28 s for day 7. Each day
				// stays hidden until its tween starts.
				dayC.transform.DOLocalMoveX(startX + spacing * (j - 1), 0.1f).SetDelay(j / 25f).OnStart(delegate
				{
					dayC.gameObject.SetActive(true);
				});
			}
		}
		// The box is earned only on a multiple-of-7 day (7, 14, …) and only on the first race of
		// the visit.
		if (consecutiveDaysPlayed > 1 && consecutiveDaysPlayed % 7 == 0 && _numAttempts == 1)
		{
			BoxIcon.transform.DOLocalRotate(new Vector3(0f, 0f, 5f), 0.3f).SetLoops(-1, LoopType.Yoyo);
			_hasEarnedMysteryBox = true;
		}
		else
		{
			BoxIcon.transform.DOScale(Vector3.one * 1.2f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
			BoxGlow.transform.DOScale(Vector3.one * 1.45f, 0.7f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
		}
	}

	public void OnMysteryBoxSelect()
	{
		// Does nothing unless the box was earned, so a non-earned box tap has no effect.
		if (_hasEarnedMysteryBox)
		{
			UIUtils.PunchScale(BoxIcon, default(Vector3), 0.3f);
			AudioManager.instance.PlayButtonSound();
			AwardMysteryBox();
		}
	}

	/// <summary>
	/// Places 4 and above share the lowest prize; zero or negative places return an empty string.
	/// </summary>
	private string GetRewardStringForPlace(int place)
	{
		string text = string.Empty;
		switch (place)
		{
		case 1:
			text = "10 " + iLoc.T("HORSESHOES");
			break;
		case 2:
			text = "50,000 " + iLoc.T("CASH");
			break;
		case 3:
			text = "20,000 " + iLoc.T("CASH");
			break;
		default:
			if (place >= 4)
			{
				text = "5,000 " + iLoc.T("CASH");
			}
			break;
		}
		return text;
	}

	private void AwardMysteryBox()
	{
		// The flag is cleared first, so tapping the box and later closing the popup cannot award
		// it twice.
		_hasEarnedMysteryBox = false;
		BoxIcon.transform.DOKill();
		BoxGlow.transform.DOKill();
		MysteryBox progressiveBonusBoxForUser = MysteryBoxManager.Instance.GetProgressiveBonusBoxForUser();
		ScreenManager.Instance.CreateMysteryBoxPopup(progressiveBonusBoxForUser);
	}

	private void OnDestroy()
	{
		AnimatedDailyBonusHorse.OnFinishLineCrossed -= HandleOnFinishLineCrossed;
	}

	private void HandleUserHorseFinish(int place)
	{
		// The place text is built from localisation keys such as "place2" plus "place!".
		PlaceLabel.text = iLoc.T("place" + place) + " " + iLoc.T("place!");
		WinHighlight.SetActive(true);
		AmountWonLabel.text = GetRewardStringForPlace(place);
		if (place == 1)
		{
			RaceWin1.transform.parent.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 10, 1f);
			WinHighlight.transform.DOLocalMoveY(RaceWin1.transform.localPosition.y, 0.25f);
			SetPrizeIcon("Gold01");
			ResourceManager.Instance.AddPremium(10, ResourceManager.Category.DailyBonus, "Place:" + place);
		}
		else if (place == 2)
		{
			RaceWin2.transform.parent.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 10, 1f);
			WinHighlight.transform.DOLocalMoveY(RaceWin2.transform.localPosition.y, 0.25f);
			SetPrizeIcon("Cash03");
			ResourceManager.Instance.AddCash(50000, ResourceManager.Category.DailyBonus, "Place:" + place);
		}
		else if (place == 3)
		{
			RaceWin3.transform.parent.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 10, 1f);
			WinHighlight.transform.DOLocalMoveY(RaceWin3.transform.localPosition.y, 0.25f);
			SetPrizeIcon("Cash02");
            ResourceManager.Instance.AddCash(20000, ResourceManager.Category.DailyBonus, "Place:" + place);
		}
		else if (place >= 4)
		{
			RaceWin4.transform.parent.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 10, 1f);
			WinHighlight.transform.DOLocalMoveY(RaceWin4.transform.localPosition.y, 0.25f);
            SetPrizeIcon("Cash01");
			ResourceManager.Instance.AddCash(5000, ResourceManager.Category.DailyBonus, "Place:" + place);
		}
		HUDScript.Instance.DoHUDUpdate();
	}

	/// <summary>
	/// After MakePixelPerfect sizes the sprite to its source, the size is halved; e.g. 80×60
	/// becomes 40×30.
	/// </summary>
	private void SetPrizeIcon(string spriteName)
	{
		if (_prizeIconSprite != null)
		{
			_prizeIconSprite.spriteName = spriteName;
			_prizeIconSprite.MakePixelPerfect();
			_prizeIconSprite.width /= 2;
			_prizeIconSprite.height /= 2;
		}
	}

	public void OnPlayAgainPressed()
	{
		int cost = _numAttempts * 3;
		// If the player has enough horseshoes, the cost is deducted and Initialize replays with
		// the rewind. Otherwise a popup is shown whose button calls GoToPremiumShop on this object
		// by method name.
		if (UserDataManager.Instance.userData.premium >= cost)
		{
			ResourceManager.Instance.DeductPremium(cost, ResourceManager.Category.DailyBonus, "dailybonusreplay");
			Initialize();
		}
		else
		{
			PopupButton cancelButton = new PopupButton("GO TO SHOP", base.gameObject, "GoToPremiumShop");
			ScreenManager.Instance.CreateFTUEPopup(iLoc.T("upgradeNeedHorseshoes"), iLoc.T("upgradeNeedHorseshoesForDailyBonus"), cancelButton, true, false);
		}
	}

	public void GoToPremiumShop()
	{
		ScreenManager.Instance.ShowBuyPremiumScreen();
	}

	private void OnStartRaceButtonClicked(GameObject btn)
	{
		AudioManager.instance.PlayButtonSound();
		AudioManager.instance.PlayGateOpenSound();
		AudioManager.instance.PlayGallopSound();
		// Only the first race of a visit stamps the bonus date and schedules a notification one
		// day ahead. Replays skip both.
		if (_numAttempts == 0)
		{
			UserDataManager.Instance.userData.lastBonusDate = TTDateTime.Now;
			LocalNotifications.Schedule(iLoc.T("notifDailyBonus"), Helpers.SecondSpans.ONE_DAY, NotificationType.DAILY_BONUS);
		}
		_numAttempts++;
		PreRaceContainer.SetActive(false);
		DuringRaceContainer.SetActive(true);
		// The clicked button's name decides the user's horse. An unrecognised name leaves the
		// selection at -1, so no prize is paid.
		FlashHorse(btn.name);
		// Each horse gets its own random value between 9 and 11, so the finish order changes every
		// race.
		Horse1.StartRace(UnityEngine.Random.Range(9f, 11f));
		Horse2.StartRace(UnityEngine.Random.Range(9f, 11f));
		Horse3.StartRace(UnityEngine.Random.Range(9f, 11f));
		Horse4.StartRace(UnityEngine.Random.Range(9f, 11f));
		Horse5.StartRace(UnityEngine.Random.Range(9f, 11f));
		Horse6.StartRace(UnityEngine.Random.Range(9f, 11f));
	}

	private void FlashHorse(string horseName)
	{
		UISprite horseSprite = null;
		switch (horseName)
		{
		case "Button01":
			horseSprite = Horse1.GetComponent<UISprite>();
			_userHorseSelection = 1;
			break;
		case "Button02":
			horseSprite = Horse2.GetComponent<UISprite>();
			_userHorseSelection = 2;
			break;
		case "Button03":
			horseSprite = Horse3.GetComponent<UISprite>();
			_userHorseSelection = 3;
			break;
		case "Button04":
			horseSprite = Horse4.GetComponent<UISprite>();
			_userHorseSelection = 4;
			break;
		case "Button05":
			horseSprite = Horse5.GetComponent<UISprite>();
			_userHorseSelection = 5;
			break;
		case "Button06":
			horseSprite = Horse6.GetComponent<UISprite>();
			_userHorseSelection = 6;
			break;
		}
		if (horseSprite != null)
		{
			SelectedHorseOutline.gameObject.SetActive(true);
			// The outline is re-parented to the chosen horse so it moves with it. Its depth is one
			// above the horse so it draws on top.
			SelectedHorseOutline.gameObject.transform.parent = horseSprite.transform;
			SelectedHorseOutline.transform.localPosition = Vector3.zero;
			SelectedHorseOutline.depth = horseSprite.depth + 1;
			StartCoroutine(DoSpriteFlash(SelectedHorseOutline));
		}
	}

	/// <summary>
	/// Blinks for up to 40 cycles of 0.5 s, about 20 s. It stops early once the sprite has been
	/// destroyed.
	/// </summary>
	private IEnumerator DoSpriteFlash(UISprite sprite)
	{
		for (int i = 0; i < 40; i++)
		{
			if (sprite != null)
			{
				sprite.color = Color.clear;
				yield return new WaitForSeconds(0.25f);
				sprite.color = Color.white;
				yield return new WaitForSeconds(0.25f);
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// Produces 1st, 2nd and 3rd; any other number gets "th", e.g. 4th to 6th.
	/// </summary>
	private string GetPlaceFromNumber(int number)
	{
		string result = number + "th";
		switch (number)
		{
		case 1:
			result = number + "st";
			break;
		case 2:
			result = number + "nd";
			break;
		case 3:
			result = number + "rd";
			break;
		}
		return result;
	}

	public void OnContinuePressed(GameObject btn)
	{
		AudioManager.instance.PlayButtonSound();
		btn.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 10, 1f);
		// The 0.3 s delay matches the button punch tween so it finishes before the popup shrinks.
		Invoke("HideContainer", 0.3f);
	}

	public void HideContainer()
	{
		HUDScript.Instance.ShowHUD();
		PopupContainer.transform.DOScale(0f, 0.25f).OnComplete(ClosePopup);
		AudioManager.instance.StopAllSoundEffects();
		// An earned but untapped box is awarded on close so it is not lost.
		if (_hasEarnedMysteryBox)
		{
			AwardMysteryBox();
		}
	}
}
