/*
 * Runs the online stakes leaderboard screen. Start builds a fixed pool of row objects, and
 * ResetScreen asks LeaderboardInterface for the live and previous-period boards. The
 * ListOfLeaderboards callback stores both dictionaries and selects the League toggle. Toggles,
 * arrows and the view button all lead into SetActiveLeaderboard, which picks the board for the
 * current type index and period; RefreshUI then redraws prizes, headers, rows and the pinned
 * own-score row. Update ticks a once-per-second countdown for the live board and starts profile
 * picture downloads one coroutine at a time. Rows ask for those pictures through the static
 * LeaderboardRow.OnPictureRequested event.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class OnlineStakesLeaderboardScreenScript : MonoBehaviour
{
	private const int RowHeight = 85;

	public GameObject Row;
	public UISprite RegionColorDummy;
	private List<LeaderboardRow> _rows;
	private int _LeaderboardListIndex, _currentLeaderboardTypeIndex;
	/// <summary>
	/// Size of the row pool; entries past this count are never shown in the list.
	/// </summary>
	private int _rowCount = 50;
	private bool _isCurrentPeriod = true;

	private Dictionary<LeaderboardInterface.LeaderboardType, LeaderboardInterface.Leaderboard> _liveLeaderboards;
	private Dictionary<LeaderboardInterface.LeaderboardType, LeaderboardInterface.Leaderboard> _previousLeaderboards;

	/// <summary>
	/// Index order is League, Region, Global. Awake fills LeaderboardToggles and TypeButtonLabels
	/// in the same order, so one index selects the type, its toggle and its label together.
	/// </summary>
	private LeaderboardInterface.LeaderboardType[] _leaderboardTypes = new LeaderboardInterface.LeaderboardType[3];
	/// <summary>
	/// Board currently on screen. It stays null until the first selection and is set back to null
	/// when the live countdown reaches zero, which Update checks.
	/// </summary>
	private LeaderboardInterface.Leaderboard ldrBoard;
	public Transform RowMount;
	public UIScrollView ScrollView;
	public UILabel TimerLabel, ViewButtonLabel, PagingHeaderLabel, ColumnRankHeader, LeagueButtonLabel, RegionNameLabel, GlobalButtonLabel;
	private UILabel[] TypeButtonLabels;
	private Vector3 _pagingHeaderNormalPosition = new Vector3(244, -32, 0);
	private Vector3 _pagingHaderRegionPosition = new Vector3(244, -23, 0);
	private Color32 _regionColor;
	public UILabel SeasonTitle;
	private int _youIndex;
	private bool _youAreInLeaderboard = false;
	private TimeSpan _countdownSpan;
	public GameObject Scrim, Spinner, ButtonScrim;
	public UILabel ScrimMessage;
	public RewardLineItem FirstPlace, SecondPlace, ThirdPlace;
	public UISprite PrizeTransition;
	private Vector3 _prizeTransitionHomePosition;
	private int _PrizeTransitionWidth;
	public UISprite LeagueButton, RegionButton, GLobalButton;
	public UISprite[] LeaderboardToggles;
	public UISprite Hand, CheckComplete;
	public WaitTimer WaitTimerClock;
	private List<ProfilePicQueue> _queuedDownloads;
	private bool _downloadInProgress;
	/// <summary>
	/// Set true by every ResetScreen so that only the first SetActiveLeaderboard after a load may
	/// jump to the Region board.
	/// </summary>
	private bool _firstLoad = true;

	void Awake()
	{
		_leaderboardTypes[0] = LeaderboardInterface.LeaderboardType.League;
		_leaderboardTypes[1] = LeaderboardInterface.LeaderboardType.Region;
		_leaderboardTypes[2] = LeaderboardInterface.LeaderboardType.Global;

		LeaderboardToggles = new UISprite[3];
		LeaderboardToggles[0] = LeagueButton;
		LeaderboardToggles[1] = RegionButton;
		LeaderboardToggles[2] = GLobalButton;

		TypeButtonLabels = new UILabel[3];
		TypeButtonLabels[0] = LeagueButtonLabel;
		TypeButtonLabels[1] = RegionNameLabel;
		TypeButtonLabels[2] = GlobalButtonLabel;

		_queuedDownloads = new List<ProfilePicQueue>();
		// The event is static, so this subscription must be removed in OnDestroy, or the event
		// keeps calling a destroyed screen.
		LeaderboardRow.OnPictureRequested += OnPictureRequested;
	}

	void OnDestroy()
	{
		LeaderboardRow.OnPictureRequested -= OnPictureRequested;
	}

	void Start()
	{
		ScreenManager.Instance.ResetLastScreen(Screens.SCREEN_MAINMENU);
		SetPanelDepth();
		PrizeTransition.gameObject.SetActive(true);
		// The prize strip is 200 wider than the NGUI screen, so sliding it right by its own width
		// moves it fully off screen. RefreshUI snaps it back to the home position stored next.
		_PrizeTransitionWidth = ((int)ScreenManager.Instance.GetNGUIScreenSize().x) + 200;
		PrizeTransition.width = _PrizeTransitionWidth;
		_prizeTransitionHomePosition = PrizeTransition.transform.localPosition;
		// RegionColorDummy only supplies the highlight color; it is read once and then hidden.
		_regionColor = RegionColorDummy.color;
		RegionColorDummy.gameObject.SetActive(false);
		CreateEmptyRows();

		ResetScreen(false);
	}

	void ResetScreen(bool force = false)
	{
		_firstLoad = true;
		ButtonScrim.SetActive(true);
		SeasonTitle.text = "-";
		PagingHeaderLabel.transform.localPosition = _pagingHeaderNormalPosition;
		PagingHeaderLabel.text = string.Empty;
		RegionNameLabel.text = iLoc.T("REGION");
		CheckComplete.gameObject.SetActive(false);
		Hand.gameObject.SetActive(false);
		WaitTimerClock.PlayTimerImmediate();

		FirstPlace.SetBlank();
		SecondPlace.SetBlank();
		ThirdPlace.SetBlank();
		// -5 is outside the toggle range, so every toggle is lowered and greyed but the range
		// guard in SetSelectedToggle loads no board until the callback arrives.
		SetSelectedToggle(-5);
		ViewButtonLabel.text = iLoc.T("Show Results");
		ShowScrim(iLoc.T("retreivingLeaderboards"), true);
		// force is true only when called through ForceResetScreen from the season-ended popup.
		LeaderboardInterface.GetLeaderboards(ListOfLeaderboards, force);
	}

	void SetActiveLeaderboard()
	{
		Dictionary<LeaderboardInterface.LeaderboardType, LeaderboardInterface.Leaderboard> activeLeaderboard;
		// The period flag picks the dictionary; the Hand icon marks the live view and
		// CheckComplete marks results.
		if (_isCurrentPeriod)
		{
			activeLeaderboard = _liveLeaderboards;
			CheckComplete.gameObject.SetActive(false);
			Hand.gameObject.SetActive(true);
		}
		else
		{
			activeLeaderboard = _previousLeaderboards;
			CheckComplete.gameObject.SetActive(true);
			Hand.gameObject.SetActive(false);
		}

		LeaderboardInterface.LeaderboardType type = _leaderboardTypes[_currentLeaderboardTypeIndex];

		if (activeLeaderboard.ContainsKey(type))
		{
			ldrBoard = activeLeaderboard[type];
		}
		else
		{
			// nobody posted to a board of this type in the period: show it empty, dated like the period's other boards
			ldrBoard = new LeaderboardInterface.Leaderboard { type = type };
			// Each board in the dictionary overwrites season and expiration in turn, so the last
			// one enumerated wins. With an empty dictionary both keep their defaults.
			foreach (LeaderboardInterface.Leaderboard other in activeLeaderboard.Values)
			{
				ldrBoard.season = other.season;
				ldrBoard.periodExpiration = other.periodExpiration;
			}
		}

		// when your default leaderboard has no entries, snap to regional board
		if (ldrBoard.entries.Count == 0 && _firstLoad)
		{
			// The flag is cleared before the nested SetSelectedToggle(1), which re-enters this
			// method. Otherwise an empty Region board would keep re-selecting itself. After the
			// nested call returns, ldrBoard already holds the Region board, so the RefreshUI below
			// redraws it a second time.
			_firstLoad = false;
			SetSelectedToggle(1);
		}

		_firstLoad = false;
		RefreshUI();
	}

	private void CreateEmptyRows()
	{
		_rows = new List<LeaderboardRow>();
		var i = 0;
		for(int n = 0; n < _rowCount; n++)
		{
			// Each clone is parented under RowMount. Scale is reset to one because assigning
			// transform.parent keeps the world scale.
			GameObject newRow = Instantiate(Row, Row.transform.position, Quaternion.identity);
			newRow.transform.parent = RowMount;
			newRow.transform.localScale = Vector3.one;
			LeaderboardRow script = newRow.GetComponent<LeaderboardRow>();
			// Rank -1 with "--" marks a placeholder row until RefreshUI fills it.
			script.SetData(-1, "--", -1, -1, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			_rows.Add(script);
			i++;
		}
		// Scrolling back to the top is deferred 0.1 s through Invoke instead of being run right
		// away.
		Invoke ("ResetScrollViewToTop", 0.1f);
	}

	private void PostScore(List<LeaderboardInterface.Leaderboard> scores)
	{
		LeaderboardInterface.GetLeaderboards(ListOfLeaderboards);
		ShowScrim(iLoc.T("retreivingLeaderboards"), false);
	}

	void ListOfLeaderboards(Dictionary<LeaderboardInterface.LeaderboardType, LeaderboardInterface.Leaderboard> liveLeaderboards, Dictionary<LeaderboardInterface.LeaderboardType, LeaderboardInterface.Leaderboard> previousLeaderboards)
	{
		// sometimes this returns after the game object is destroyed
		if (this == null || gameObject == null) return;
		_liveLeaderboards = liveLeaderboards;
		_previousLeaderboards = previousLeaderboards;
		HideScrim();
		ButtonScrim.SetActive (false);
		// Selects League and loads it while _firstLoad is still true, so an empty League board
		// switches to Region.
		SetSelectedToggle(0);

		// The live dictionary must contain a Region entry here, since the indexer throws
		// KeyNotFoundException when the key is missing.
		LeaderboardInterface.Leaderboard regionalLeaderboard = _liveLeaderboards[LeaderboardInterface.LeaderboardType.Region];
		RegionNameLabel.text = iLoc.T("" + regionalLeaderboard.region).ToUpper();
	}

	private void ClearRows()
	{
		foreach (LeaderboardRow row in _rows)
		{
			row.SetData(-1, "-", -1, -1, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}

	/// <summary>
	/// Rebuilds the whole view from ldrBoard. It blanks the rows, header and prizes first, so
	/// nothing from the previous board survives.
	/// </summary>
	private void RefreshUI()
	{
		HideScrim();
		_youAreInLeaderboard = false;
		ClearRows();
		PagingHeaderLabel.transform.localPosition = _pagingHeaderNormalPosition;
		PagingHeaderLabel.text = string.Empty;
		PrizeTransition.gameObject.SetActive(true);
		PrizeTransition.transform.DOKill(false);
		PrizeTransition.transform.localPosition = _prizeTransitionHomePosition;
		SeasonTitle.text = " - ";

		FirstPlace.SetBlank();
		SecondPlace.SetBlank();
		ThirdPlace.SetBlank();

		SeasonTitle.text = iLoc.T("SEASON") + " " + ldrBoard.season;
		if (_isCurrentPeriod)
		{
			PagingHeaderLabel.text = iLoc.T("" + _leaderboardTypes[_currentLeaderboardTypeIndex]).ToUpper() + " - " + iLoc.T("LIVE");
			SeasonTitle.text += " - " + iLoc.T("Live");
		}
		else
		{
			PagingHeaderLabel.text = iLoc.T("" + _leaderboardTypes[_currentLeaderboardTypeIndex]).ToUpper() + " - " + iLoc.T("RESULTS");
		}

		PrizeTransition.transform.DOLocalMoveX(PrizeTransition.transform.localPosition.x + _PrizeTransitionWidth, 0.33f).SetDelay(0.2f).SetEase(Ease.InSine);
		FirstPlace.SetData((int)ldrBoard.firstPrize.cash, (int)ldrBoard.firstPrize.premium, "place1");
		SecondPlace.SetData((int)ldrBoard.secondPrize.cash, (int)ldrBoard.secondPrize.premium, "place2");
		ThirdPlace.SetData((int)ldrBoard.thirdPrize.cash, (int)ldrBoard.thirdPrize.premium, "place3");

		// Only an empty League board gets this explanatory scrim; empty Region or Global boards
		// show blank rows unless the results checks below apply.
		if (ldrBoard.type == LeaderboardInterface.LeaderboardType.League && ldrBoard.entries.Count == 0)
		{
			string msg = string.Empty;
			if (_isCurrentPeriod)
			{
				msg = iLoc.T("lblNoOnlineStakesThisSeason");
			}
			else
			{
				msg = iLoc.T("lblNoOnlineStakesLastSeason");
			}
			ShowScrim(msg);
		}

		if (ldrBoard.type == LeaderboardInterface.LeaderboardType.Region)
		{
			PagingHeaderLabel.transform.localPosition = _pagingHaderRegionPosition;
			RegionNameLabel.text = iLoc.T("" + ldrBoard.region).ToUpper();
		}

		// i counts every entry, but only the first _rowCount (50) are written. An entry ranked
		// 60th still counts toward i but is never drawn.
		int i = 0;
		foreach (LeaderboardInterface.LeaderboardEntry entry in ldrBoard.entries)
		{
			if (i < _rowCount)
			{
				_rows[i].SetData(entry.rank, entry.metadata.nickName, entry.metadata.tier, entry.score, entry.metadata.teamColor, entry.metadata.teamTexture, entry.metadata.shellColor, entry.metadata.shellTexture, entry.metadata.trimColor, entry.metadata.trimTexture, entry.metadata.oarColor, entry.metadata.oarTexture, entry.countryCode, entry.metadata.profilePicUrl);
				if (entry.isOwnEntry)
				{
					_youAreInLeaderboard = true;
					_rows[i].SetIsYou(_regionColor);
					// The Row template object itself, not one of the pooled clones, is filled as
					// the pinned own-score row. It gets false as the second SetIsYou argument,
					// while the in-list row uses the default.
					LeaderboardRow youRow = Row.GetComponent<LeaderboardRow>();
					youRow.SetData(entry.rank, entry.metadata.nickName, entry.metadata.tier, entry.score, entry.metadata.teamColor, entry.metadata.teamTexture, entry.metadata.shellColor, entry.metadata.shellTexture, entry.metadata.trimColor, entry.metadata.trimTexture, entry.metadata.oarColor, entry.metadata.oarTexture, entry.countryCode, entry.metadata.profilePicUrl);
					youRow.SetIsYou(_regionColor, false);
				}
			}
			i++;
		}

		// In the results view the scrim says "finalizing" while prizes are unpaid and entries
		// exist, and "no scores" when there are no entries. When prizes are awarded it stays
		// hidden.
		if (!_isCurrentPeriod)
		{
			TimerLabel.text = iLoc.T("COMPLETED");
			if (!ldrBoard.prizesAwarded && ldrBoard.entries.Count > 0) // for example, zero participants, you could have no score
			{
				string msg2 = iLoc.T("lblFinalizingCheckBack");
				ShowScrim(msg2, false);
			}
			else if (ldrBoard.entries.Count <= 0)
			{
				string msg3 = iLoc.T("No scores were posted.");
				ShowScrim(msg3, false);
			}
		}
		// When your entry is not among the shown rows, the pinned row is built from the local
		// profile and active horse, with rank -1 and the board's ownScore.
		if (!_youAreInLeaderboard)
		{
			LeaderboardRow youRow = Row.GetComponent<LeaderboardRow>();
			Horse horse = UserHorseManager.GetActiveHorse();
			youRow.SetData(-1, UserDataManager.Instance.userData.nickName, RegionDataManager.Instance.GetMaxRegionUnlocked(), ldrBoard.ownScore, TTUtils.ColorToRGBAString(horse.teamcolor), horse.teamtexture, TTUtils.ColorToRGBAString(horse.shellcolor), horse.shelltexture, TTUtils.ColorToRGBAString(horse.trimcolor), horse.trimtexture, TTUtils.ColorToRGBAString(horse.oarcolor), horse.oartexture, TTNativeUtils.Instance.GetLocaleInfo().Region, UserDataManager.Instance.userData.profilePicUrl);
			youRow.SetIsYou(_regionColor, false);
		}

		Invoke("ResetScrollViewToTop", 0.1f);
	}

	/// <summary>
	/// Covers the list with a message; the spinner shows only while waiting for data.
	/// </summary>
	private void ShowScrim(string message = "", bool showSpinner = false)
	{
		Scrim.SetActive(true);
		ScrimMessage.text = message;
		this.Spinner.SetActive(showSpinner);
	}

	private void HideScrim()
	{
		Scrim.SetActive(false);
		ScrimMessage.text = string.Empty;
	}

	/// <summary>
	/// Puts the scroll view's panel one depth below this screen's panel. If either panel is
	/// missing, depths stay unchanged.
	/// </summary>
	private void SetPanelDepth()
	{
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		if(panel == null)
		{
			return;
		}
		UIPanel scrollView = ScrollView.GetComponent<UIPanel>();
		if(scrollView == null)
		{
			return;
		}
		scrollView.depth = panel.depth - 1;
	}

	/// <summary>
	/// Wraps 2 back to 0, so the arrows cycle League, Region, Global.
	/// </summary>
	private void OnNextArrowClicked()
	{
		_currentLeaderboardTypeIndex++;
		if (_currentLeaderboardTypeIndex > _leaderboardTypes.Length - 1)
		{
			_currentLeaderboardTypeIndex = 0;
		}
		SetActiveLeaderboard();
	}

	private void OnPrevArrowClicked()
	{
		_currentLeaderboardTypeIndex--;
		if (_currentLeaderboardTypeIndex < 0)
		{
			_currentLeaderboardTypeIndex = _leaderboardTypes.Length - 1;
		}
		SetActiveLeaderboard();
	}

	/// <summary>
	/// Flips between live and previous period while keeping the same board type.
	/// </summary>
	private void OnViewButtonClicked()
	{
		AudioManager.instance.PlayButtonSound();
		_isCurrentPeriod = !_isCurrentPeriod;
		if (_isCurrentPeriod)
		{
			ViewButtonLabel.text = iLoc.T("Show Results");
		}
		else
		{
			ViewButtonLabel.text = iLoc.T("Show Live");
		}
		SetActiveLeaderboard();
	}

	/// <summary>
	/// Clicking the already selected toggle skips the reload but still plays the tick.
	/// </summary>
	private void OnLeagueButtonClicked()
	{
		if (_currentLeaderboardTypeIndex != 0)
		{
			SetSelectedToggle(0);
		}
		AudioManager.instance.PlayTickSound();
	}

	private void OnRegionButtonClicked()
	{
		if (_currentLeaderboardTypeIndex != 1)
		{
			SetSelectedToggle(1);
		}
		AudioManager.instance.PlayTickSound();
	}

	private void OnGlobalButtonClicked()
	{
		if (_currentLeaderboardTypeIndex != 2)
		{
			SetSelectedToggle(2);
		}
		AudioManager.instance.PlayTickSound();
	}

	/// <summary>
	/// Every toggle is greyed and animated over 0.25 s: the selected one rises to -26 with its
	/// label at -12, the rest drop to -40 and -20. Only a valid index is then tinted with the
	/// region color and loaded.
	/// </summary>
	private void SetSelectedToggle(int selected = 0)
	{
		float upPosition = -26f;
		float downPosition = -40f;

		float time = .25f;
		int i = 0;
		foreach (UISprite toggle in LeaderboardToggles)
		{
			toggle.color = Color.gray;

			if (i == selected)
			{
				toggle.transform.DOLocalMoveY(upPosition, time);
				TypeButtonLabels[i].transform.DOLocalMoveY(-12, time);
			}
			else
			{
				toggle.transform.DOLocalMoveY(downPosition, time);
				TypeButtonLabels[i].transform.DOLocalMoveY(-20, time);
			}
			i++;
		}

		if (selected >= 0 && selected <= LeaderboardToggles.Length - 1 && LeaderboardToggles[selected] != null)
		{
			LeaderboardToggles[selected].color = _regionColor;
			_currentLeaderboardTypeIndex = selected;
			SetActiveLeaderboard();
		}
	}

	private void OnGoRaceClicked()
	{
		if (AudioManager.instance != null) AudioManager.instance.PlayButtonSound();
		ScreenManager.Instance.SetBackgroundVisibility(true);
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_ONLINESTAKES, ScreenTweens.TWEEN_UP);
	}

	private void CenterOnMe()
	{
		// The drag amount is the row's fraction of the pool, for example index 25 of 50 gives 0.5,
		// halfway down.
		float yDragAmount = _youIndex / (float)_rowCount;
		ScrollView.SetDragAmount(0, yDragAmount, false);
	}

	private void ResetScrollViewToTop()
	{
		ScrollView.SetDragAmount(0, 0, false);
	}

	/// <summary>
	/// Starting at 1.0 makes the first Update after a board loads write the countdown right away
	/// instead of a second later.
	/// </summary>
	private float _elapsed = 1.0f;
	bool _doesTimerNeedUpdate = true;
	private void Update()
	{
		if (ldrBoard != null)
		{
			// Re-armed every frame while a board exists, so that once ldrBoard turns null the
			// label is set to "--" exactly once.
			_doesTimerNeedUpdate = true;

			if (_isCurrentPeriod)
			{
	
				_elapsed += Time.deltaTime;
				if (_elapsed >= 1.0f)
				{
					_elapsed = 0.0f;
					TimerLabel.text = iLoc.T("ENDS IN") + " ";
					// Remaining time is the board's expiration minus TTDateTime.Now, shown as a
					// long time string.
					_countdownSpan = ldrBoard.periodExpiration - TTDateTime.Now;
					TimerLabel.text += UIUtils.GetLongerTimeStringFromSecs(_countdownSpan.TotalSeconds);

					if (_countdownSpan.TotalSeconds <= 0)
					{
						ShowExpirationPopup();
						// Clearing ldrBoard stops the countdown, so the popup is shown only once
						// per expiry.
						ldrBoard = null;
					}
				}
			}
		}
		else if (_doesTimerNeedUpdate)
		{
			TimerLabel.text = "--";
			_doesTimerNeedUpdate = false;
		}
		// queued profile pic downloads
		if (_queuedDownloads != null && _queuedDownloads.Count > 0 && _downloadInProgress == false)
		{
			// Downloads run first in, first out. DownloadProfilePic sets _downloadInProgress
			// before its first yield, so no second download starts on a later frame until this one
			// ends.
			ProfilePicQueue queue = _queuedDownloads[0];
			_queuedDownloads.RemoveAt(0);
			StartCoroutine(DownloadProfilePic(queue));
		}
	}

	void ForceResetScreen()
	{
		ResetScreen(true);
	}

	private void ShowExpirationPopup()
	{
		PopupButton pb = new PopupButton("GO TO NEXT SEASON", gameObject, "ForceResetScreen");
		ScreenManager.Instance.CreateMiniPopup(iLoc.T("lblSeasonEndedOnPopup"), pb);
	}

	/// <summary>
	/// On a cache hit the callback runs at once; on a miss the request is queued for Update to
	/// download.
	/// </summary>
	private void OnPictureRequested(string url, Action<string, Texture2D> onRequestComplete)
	{
		if (Helpers.instance.ProfilePictureCache.ContainsKey(url))
		{
			Texture2D cachedTexture = Helpers.instance.ProfilePictureCache[url] as Texture2D;
			Logger.Info("Using cached " + url, "orange");
			onRequestComplete(url, cachedTexture);
		}
		else
		{
			ProfilePicQueue queue = new ProfilePicQueue(url, onRequestComplete);
			if (!_queuedDownloads.Contains(queue))
			{
				_queuedDownloads.Add(queue);
			}
		}
	}

	private IEnumerator DownloadProfilePic(ProfilePicQueue queue)
	{
		_downloadInProgress = true;
		yield return new WaitForSeconds(0.1f);
		WWW www = new WWW(queue.url);
		yield return www;

		if (gameObject != null && this != null)
		{
			if (queue.onComplete != null)
			{
				if (www.texture  != null)
				{
					Helpers.instance.AddTextureToPictureCache(queue.url, www.texture);
					queue.onComplete(queue.url, www.texture);
				}
			}
		}
		Logger.Info("Downloaded and cached " + queue.url, "orange");
		_downloadInProgress = false;
	}
}

/// <summary>
/// Pairs a picture URL with the callback that receives the downloaded texture.
/// </summary>
public class ProfilePicQueue
{
	public ProfilePicQueue(string theUrl, Action<string, Texture2D> theFunction)
	{
		url = theUrl;
		onComplete = theFunction;
	}
	public string url;
	public Action<string, Texture2D> onComplete;
}
