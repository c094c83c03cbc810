/*
 * Runs the pre-race intro screen: it fills one result row per lane, reveals horses with odds,
 * offers bets, counts down and then hands control to the race flow. Online, Start calls
 * BeginSequence at once; offline it waits for OnRaceVsCpuClicked. BeginSequence fills the rows,
 * then runs DoCountdown and DoFakeJoins side by side. Each reveal goes through AddHorseToDisplay,
 * which re-sorts the rows, recomputes odds and reprices the wagers from the user's odds. The bet
 * chosen through the static OnSelected event, subscribed in Awake and removed in OnDestroy, drives
 * the balance animation before the race.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class OnlineRaceIntroScreenScript : MonoBehaviour 
{
	public UILabel CountdownLabel = null;
	public UILabel BigCountdownLabel = null;
	public GameObject CountdownSpinner = null;

	public GameObject	OfflineObjects = null;
	public GameObject[]	OnlineObjects = null;

	public ResultRow[] PlayerRows;
	
	public Transform UserHighlight = null;

	/// <summary>
	/// Captured in Start from the rows' starting local positions; AddHorseToDisplay fills these
	/// slots from the last index backwards.
	/// </summary>
	private List<Vector3> RowPositions;

	private List<HorseController> _cpuHorseControllers;
	private bool _isSequenceActive = false;
	private bool _isOnline = false;

	/// <summary>
	/// Reset at the start of every AddHorseToDisplay call, so the first visible horse sets both
	/// bounds.
	/// </summary>
	private float _minHorseAttribTotal = 100000.0f;
	private float _maxHorseAttribTotal = 0.0f;

	/// <summary>
	/// BeginSequence puts every horse in _invisibleHorses, and a reveal moves it here;
	/// Dictionary.Add throws if the same horse is revealed twice.
	/// </summary>
	private Dictionary<Horse, ResultRow> _visibleHorses;
	private Dictionary<Horse, ResultRow> _invisibleHorses;

	/// <summary>
	/// Indexed by the order CPU controllers are found in BeginSequence, which matches their index
	/// in _cpuHorseControllers, so DoFakeJoins can restore names with the same index.
	/// </summary>
	private string[] _origUserNames = new string[5];
	private string[] _origHorseNames = new string[5];

	[Header("Betting Buttons")]
	public GameObject WaitingContainer = null;
	public GameObject BettingButtons = null;
	public BettingButtonComponent FreeBetButton = null;
	public BettingButtonComponent MediumBetButton = null;
	public BettingButtonComponent BigBetButton = null;
	public BettingButtonComponent AllInBetButton = null;
	public UILabel UserBalance = null;
	public UILabel UserPremiumBalance = null;

	/// <summary>
	/// Set by OnBetSelected and read only by UpdateBalanceLabels.
	/// </summary>
	private BettingButtonComponent _selectedBetButton = null;

	// Use this for initialization
	void Awake () 
	{
		ScreenManager.Instance.SetBackgroundVisibility (false);
		CameraFade.StartAlphaFade (Color.black, true, 2f);

		CountdownSpinner.SetActive(false);
		OfflineObjects.SetActive(false);
		foreach( GameObject onlineObject in OnlineObjects )
		{
			onlineObject.SetActive(false);
		}

		UserBalance.text = UserDataManager.Instance.userData.cash.ToString("#,0");
		UserPremiumBalance.text = UserDataManager.Instance.userData.premium.ToString ("#,0");

		BettingButtonComponent.OnSelected += OnBetSelected;
		// Parks the betting buttons off to the side at x = 500; DoCountdown slides them to 0 and
		// back to 500.
		TTUtils.SetLocalPosX(BettingButtons.transform, 500f);

		CheckAllInBetAllowed ();
	}
	
	void CheckAllInBetAllowed()
	{
		if (TTRuntime.Instance.Variables.allInBetsAllowedVersionTwo) 
		{
			AllInBetButton.gameObject.SetActive (true);
			BettingButtonLockComponent lockComponent = AllInBetButton.CooldownComponent;
			if (lockComponent != null) 
			{
				lockComponent.Init ();
			}
		} 
		else 
		{
			AllInBetButton.gameObject.SetActive (false);
		}
	}

	void OnBetSelected(BettingButtonComponent bbc)
	{
		_selectedBetButton = bbc;
	}

	void Start()
	{
		// Positions are recorded before any row is tweened, so they keep the original slot layout.
		RowPositions = new List<Vector3>();
		foreach( ResultRow rr in PlayerRows )
		{
			RowPositions.Add(rr.transform.localPosition);
		}

		_visibleHorses = new Dictionary<Horse, ResultRow> ();
		_invisibleHorses = new Dictionary<Horse, ResultRow>();

		_isOnline = TTNetworkTester.IsOnline();

		if( _isOnline )
		{
			// Set here so OnRaceVsCpuClicked cannot start a second sequence.
			_isSequenceActive = true;
			foreach( GameObject onlineObject in OnlineObjects )
			{
				onlineObject.SetActive(true);
			}
			BeginSequence();
		}
		else
		{
			OfflineObjects.SetActive(true);
		}

		BigCountdownLabel.text = string.Empty;
	}

	/// <summary>
	/// Six ticks (secs 5 down to 0) at 1.5 s each take 9 s; the label stays blank for 5, 4 and 0
	/// and shows only 3, 2 and 1.
	/// </summary>
	IEnumerator DoBigCountdown( float initialDelay = 0 )
	{
		CountdownSpinner.SetActive( true );

		int secs = 5;
		while( secs >= 0 )
		{
			if( secs <= 0 || secs > 3 )
			{
				BigCountdownLabel.text = string.Empty;
			}
			else
			{
				BigCountdownLabel.text = iLoc.T( secs.ToString(), null );
			}
			UIUtils.PunchScale(BigCountdownLabel.gameObject, Vector3.zero, 0.3f);
			if( AudioManager.instance != null )
			{
				AudioManager.instance.PlayTickSound();
			}
			yield return new WaitForSeconds( 1.5f );
			secs--;
		}
	}

	public void OnRaceVsCpuClicked( GameObject btn )
	{
		// Guards against double clicks; BeginSequence runs after a 0.5 s delay.
		if(!_isSequenceActive)
		{
			_isSequenceActive = true;
			AudioManager.instance.PlayButtonSound();
			Invoke("BeginSequence", 0.5f);
			UIUtils.PunchScale( btn, Vector3.zero, 0.3f );
		}
	}

	/// <summary>
	/// Scores a horse as attr1 * 2 + attr2 and normalises it to 0..1 between the weakest and
	/// strongest visible horse. The odds text depends on which side of 0.85 that value falls.
	/// </summary>
	private string GetOddsStringFromHorse( Horse horse, float minTotal, float maxTotal )
	{
		float horseAttribTotal = (horse.attr1 * 2) + horse.attr2;

		// Normalize the horse's total attribs against the min/max total attribs from all our horses
		float magicNormalNumber = TTUtils.MapRange(horseAttribTotal, minTotal, maxTotal, 0, 1);
		
		// Start the odds string at 1:1. If the normalised magic number is lower than 0.85, we're creating long odds
		string odds = "1:1";
		if (magicNormalNumber < 0.85f) 
		{
			// Get a value mapped from the normalised magic number, mapped to a normal odds value (so 0 will give us 4:1, conversely 1 will give us 1:1)
			float mappedOddValue = TTUtils.MapRange( magicNormalNumber, 0, 1, 4, 1);
			
			// Let's see if we'd have decimal odds (so horses that are nowhere near the fastest will be 3.5:1, for example) so weight becomes 7:2
			float testOddValue = mappedOddValue % 1;
			// If MapRange is linear, a normalised 0.2 maps to 3.4, whose fraction 0.4 gives (3 * 2
			// + 1) = "7:2". A normalised 0.1 maps to 3.7, whose fraction 0.7 fails the test, so it
			// rounds to "4:1".
			if (testOddValue > 0.3f && testOddValue < 0.7f) 
			{
				odds = ((Mathf.FloorToInt(mappedOddValue) * 2) + 1).ToString("N0") + ":2";
			} 
			else 
			{
				odds = Mathf.RoundToInt(mappedOddValue) + ":1";
			}
		} 
		else 
		{
			// We know for a fact that horses in this range are going to be pretty fast, so generate a random value between 1 and 4
			int maxNormalNum = UnityEngine.Random.Range(1, 5);

			// Get a remapped number from 85-100
			int remappedNum = Mathf.RoundToInt(magicNormalNumber * 100.0f);
			
			// Map the above number to a range from 1 to our maxNormalNum. This will mean the slowest horse in this range will always be 1:1, but the faster end will vary
			int horseOdds = Mathf.RoundToInt( TTUtils.MapRange(remappedNum, 85, 100, 1, maxNormalNum) );
			odds = "1:" + horseOdds.ToString();
		}

		return odds;
	}

	/// <summary>
	/// laneNumber is 1-based, so lane n uses PlayerRows[n - 1]. The user's horse is revealed at
	/// once; CPU horses wait for DoFakeJoins.
	/// </summary>
	void BeginSequence()
	{
		OfflineObjects.SetActive(false);

		int cpuCounter = 0;
		_cpuHorseControllers = new List<HorseController>();
		foreach (HorseController hc in HorseManager.Instance.HorseControllers)
		{
			if( hc != null )
			{
				Horse h = hc.GetHorse ();
				
				// Add this horse and row as an invisible one
				_invisibleHorses.Add(h, PlayerRows[hc.laneNumber - 1]);

				if (hc.IS_USER_HORSE)
				{
					hc.WalkToGate();
					IntroCameraManager.Instance.LookAtHorseController( hc );

					UserHighlight.SetParent( PlayerRows[hc.laneNumber - 1].transform );
					TTUtils.ResetToZero(UserHighlight);
					UserHighlight.GetComponent<UserResultRowHighlight>().SetDepth( PlayerRows[hc.laneNumber - 1].BaseDepth );

					ResultRow rr = PlayerRows[hc.laneNumber - 1];
					rr.IsUserHorseInRow = true;

					// Show this row straight away
					AddHorseToDisplay( h, rr );
				}
				else
				{
					_origHorseNames[cpuCounter] = h.name;
					_origUserNames[cpuCounter] = h.jockeyname;

					if( _isOnline )
					{
						// Online, CPU rows show placeholder text until DoFakeJoins restores the
						// saved names.
						h.name = "SEARCHING...";
						h.jockeyname = "Finding opponent";
					}

					_cpuHorseControllers.Add( hc );
					cpuCounter++;
				}

				// Writes each row with its horse and jockey name and an empty odds field.
				PlayerRows[hc.laneNumber - 1].SetData( h, -1, h.jockeyname, "", false, 0.0f );
			}
		}

		// The two coroutines run together: DoFakeJoins reveals opponents while DoCountdown drives
		// the labels and betting timeline.
		StartCoroutine(DoCountdown());
		StartCoroutine(DoFakeJoins());
	}

	private void AddHorseToDisplay( Horse h, ResultRow horseRow )
	{
		_invisibleHorses.Remove(h);
		_visibleHorses.Add(h, horseRow);

		// SortedList keys must be unique, so each key gets a growing 0.1 salt to keep equal
		// attribute totals from colliding.
		SortedList sortedList = new SortedList(6);

		_minHorseAttribTotal = 100000.0f;
		_maxHorseAttribTotal = 0.0f;
		// Add all the currently visible horses to the list
		float sortSalt = 0.1f;
		foreach( KeyValuePair<Horse, ResultRow> kvp in _visibleHorses )
		{
			float horseAttribTotal = (kvp.Key.attr1 * 2) + kvp.Key.attr2;
			if( horseAttribTotal > _maxHorseAttribTotal )
				_maxHorseAttribTotal = horseAttribTotal;

			if( horseAttribTotal < _minHorseAttribTotal )
				_minHorseAttribTotal = horseAttribTotal;

			horseAttribTotal += sortSalt;

			sortedList.Add( horseAttribTotal, kvp.Value );
			sortSalt += 0.1f;
		}

		// Add all the invisible ones in too, with less weight so they'll be at the bottom of the sorted list
		foreach( KeyValuePair<Horse, ResultRow> kvp in _invisibleHorses )
		{
			// Hidden horses are keyed by the salt alone, so they sort below the visible horses.
			// With two visible horses, the hidden keys continue at 0.3, 0.4 and so on.
			sortedList.Add( sortSalt, kvp.Value );
			sortSalt += 0.1f;
		}

		// Get a quick pointer to the final odds string for later use. We'll only have this value
		// if were displaying the user's horse.
		string userOddsString = string.Empty;

		// Tell each row what horse its displaying
		foreach( KeyValuePair<Horse, ResultRow> kvp in _visibleHorses )
		{
			Horse rowHorse = kvp.Key;
			ResultRow rr = kvp.Value;
			// Odds are recomputed for every visible row, because each reveal can change the min
			// and max totals.
			string odds = GetOddsStringFromHorse( rowHorse, _minHorseAttribTotal, _maxHorseAttribTotal );

			rr.SetData( rowHorse, -1, rowHorse.jockeyname, odds, false, 0.0f );
			if( rr.IsUserHorseInRow )
			{
				userOddsString = odds;
			}
		}
		
		// Now that the list is sorted, reposition the rows
		int count = sortedList.Count;
		for(int i = 0; i < count; i++)
		{
			ResultRow rr = sortedList.GetByIndex(i) as ResultRow;
			// Reposition
			rr.transform.DOLocalMove( RowPositions[RowPositions.Count - 1 - i], 0.5f );
			rr.SetDepths();
		}

		// The user's horse is revealed in BeginSequence before any CPU horse, so later calls
		// reprice the wagers from the user row's odds.
		SetOddsOnBettingButtons( userOddsString );
	}

	IEnumerator DoFakeJoins()
	{
		if (_isOnline)
		{
			// Reveals five opponents from the last list index down, so RemoveAt never shifts an
			// index still in use.
			int numOpponents = 5;
			float timeRemaining = 9.0f;	// Leave a second at the end for loading the scene and that sort of thing
			float minJoinTime = 0.5f;

			int counter = numOpponents - 1;

			while (counter >= 0)
			{
				// We want to space these out a bit; if we only have enough time to add a few, add them quicker
				float flexTime = timeRemaining - (minJoinTime * counter);
				float joinTime = Random.Range (minJoinTime, Mathf.Max (minJoinTime, flexTime / 2.0f));

				Logger.Debug ("Waiting " + joinTime + " for index " + counter + " with " + timeRemaining + " seconds remaining");
				timeRemaining -= joinTime;

				yield return new WaitForSeconds (joinTime);

				HorseController hc = _cpuHorseControllers [counter];
				Horse h = hc.GetHorse ();
				h.name = _origHorseNames [counter];
				h.jockeyname = _origUserNames [counter];

				hc.WalkToGate ();

				_cpuHorseControllers.RemoveAt (counter);
				AddHorseToDisplay (h, PlayerRows [hc.laneNumber - 1]);

				counter--;
			}

			// Uses up whatever part of the 9 s budget the joins did not spend.
			yield return new WaitForSeconds (timeRemaining);
		}
		
		// Offline, every CPU horse is revealed here at once with generic names; online, this only
		// handles controllers left after the five timed joins.
		int principalCount = _cpuHorseControllers.Count - 1;
		while (principalCount >= 0)
		{
			HorseController hc = _cpuHorseControllers [principalCount];
			Horse h = hc.GetHorse ();
			h.name = "CPU Horse";
			h.jockeyname = "AI Jockey";
			
			hc.WalkToGate ();
			_cpuHorseControllers.RemoveAt (principalCount);
			AddHorseToDisplay (h, PlayerRows [hc.laneNumber - 1]);

			principalCount--;
		}
	}

	IEnumerator DoCountdown()
	{
		if (_isOnline)
		{

			CountdownLabel.text = iLoc.T ("lblSearchingForOpponents", null);
			// The int Random.Range gives a 1 to 3 second wait, followed by the fixed five 1-second
			// steps.
			yield return new WaitForSeconds (Random.Range (1, 4));

			int opponentWaitCounter = 5;
			while (opponentWaitCounter > 0)
			{
				CountdownLabel.text = iLoc.T ("lblSearchingForOpponents", null);
				yield return new WaitForSeconds (1.0f);
				opponentWaitCounter--;
			}
		}

		UIUtils.PunchScale(CountdownLabel.gameObject, Vector3.zero, 0.3f);
		
		if (_isOnline) 
		{
			CountdownLabel.text = (string)iLoc.T ("CHOOSE YOUR STAKES", null) + "!";
		}

		WaitingContainer.SetActive (false);
		// Once the slide-in finishes, SelectFirstButton clicks the free-bet button.
		BettingButtons.transform.DOLocalMoveX (0f, 0.7f).OnComplete (SelectFirstButton);

		yield return new WaitForSeconds (3f);

		// DoBigCountdown starts together with the five 1.5 s label steps below.
		StartCoroutine (DoBigCountdown ());
		CountdownLabel.text = iLoc.T ("lblRaceBegins", new iLocHash (new string[] { "seconds", "5" }));
		yield return new WaitForSeconds (1.5f);
		
		CountdownLabel.text = iLoc.T ("lblRaceBegins", new iLocHash (new string[] { "seconds", "4" }));
		yield return new WaitForSeconds (1.5f);
		
		CountdownLabel.text = iLoc.T ("lblRaceBegins", new iLocHash (new string[] { "seconds", "3" }));
		yield return new WaitForSeconds (1.5f);
		
		CountdownLabel.text = iLoc.T ("lblRaceBegins", new iLocHash (new string[] { "seconds", "2" }));
		yield return new WaitForSeconds (1.5f);
		
		CountdownLabel.text = iLoc.T ("lblRaceBegins", new iLocHash (new string[] { "seconds", "1" }));
		yield return new WaitForSeconds (1.5f);
	
		CountdownLabel.text = iLoc.T ("GET READY", null);
		// Slides the buttons back off screen, so no bet can be changed once the balance is shown.
		BettingButtons.transform.DOLocalMoveX (500f, 0.3f);

		UpdateBalanceLabels ();
		
		yield return new WaitForSeconds (2f);

		StartRace ();
	}

	/// <summary>
	/// Only animates the labels. The stake is shown as deducted when a bet is selected, its amount
	/// is positive and it does not exceed the cash balance; for example, 1000 with a 300 bet
	/// animates to 700. A free bet (amount 0) leaves both labels unchanged.
	/// </summary>
	private void UpdateBalanceLabels()
	{
		uint balance = UserDataManager.Instance.userData.cash;
		int premiumBalance = UserDataManager.Instance.userData.premium;

		UserBalance.transform.localScale = Vector3.one;
		UserPremiumBalance.transform.localScale = Vector3.one;
		UIUtils.PunchScale (UserBalance.gameObject, Vector3.zero, 0.3f);
		
		if( _selectedBetButton != null && balance >= _selectedBetButton.GetWager().BetAmount && _selectedBetButton.GetWager().BetAmount > 0 )
		{
			uint newBalance = balance - _selectedBetButton.GetWager().BetAmount;
			ScreenManager.Instance.AnimateText( UserBalance, balance, newBalance, 1.5f );
			AudioManager.instance.PlayCountupSound();
			
			int newPremBalance = premiumBalance - _selectedBetButton.GetWager().PremiumCost;
			ScreenManager.Instance.AnimateText( UserPremiumBalance, premiumBalance, newPremBalance, 1.5f );
			UIUtils.PunchScale (UserPremiumBalance.gameObject, Vector3.zero, 0.3f);
		}
	}

	private void SelectFirstButton()
	{
		FreeBetButton.OnComponentClicked();
	}

	/// <summary>
	/// Turns the user's odds into a payout multiplier, first over second: "7:2" gives 3.5 and "1:3"
	/// gives about 0.33. If either part fails to parse, the multiplier stays 1. With a mission
	/// reward of 100 and 7:2 odds, the medium bet stakes 150 to win 525 and the big bet stakes 200
	/// to win 700.
	/// </summary>
	private void SetOddsOnBettingButtons( string userOddsString )
	{
		Mission activeMission = UserDataManager.Instance._activeMission;
		string[] oddsStrings = userOddsString.Split(':');
		string firstOddString = oddsStrings[0];
		string secondOddString = oddsStrings[1];
		float firstOddValue = 1.0f;
		float secondOddValue = 1.0f;
		float oddsMultipler = 1.0f;

		bool firstOddSuccess = float.TryParse( firstOddString, out firstOddValue );
		bool secondOddSuccess = float.TryParse( secondOddString, out secondOddValue );

		if( firstOddSuccess && secondOddSuccess )
		{
			oddsMultipler = firstOddValue / secondOddValue;
		}

		int mediumBetAmount = Mathf.RoundToInt(activeMission.reward * 1.5f);
		int mediumBetWinnings = Mathf.RoundToInt(mediumBetAmount * oddsMultipler);

		int bigBetAmount = Mathf.RoundToInt(activeMission.reward * 2.0f);
		int bigBetWinnings = Mathf.RoundToInt(bigBetAmount * oddsMultipler);

		uint betAmount = UserDataManager.Instance.userData.cash;
		bool allInBetCap = false;

		// The all-in stake is the whole cash balance, capped at allInBetCap; the flag lets the
		// button show that the cap applied.
		if( betAmount > TTRuntime.Instance.Variables.allInBetCap )
		{
			betAmount = TTRuntime.Instance.Variables.allInBetCap;
			allInBetCap = true;
		}

		uint allWinnings = (uint)Mathf.RoundToInt(betAmount * oddsMultipler);

		// The free bet stakes nothing and pays the mission reward, whatever the odds.
		Wager freeWager = new Wager( 0, activeMission.reward, 0 );
		Wager mediumWager = new Wager( (uint)mediumBetAmount, (uint)mediumBetWinnings, 0 );
		Wager bigWager = new Wager( (uint)bigBetAmount, (uint)bigBetWinnings, 0 );
		Wager allInWager = new Wager( betAmount, allWinnings, TTRuntime.Instance.Variables.allInBetPremiumCost );

		FreeBetButton.SetData( freeWager, false );
		MediumBetButton.SetData( mediumWager, false );
		BigBetButton.SetData( bigWager, false );
		AllInBetButton.SetData( allInWager, allInBetCap );

	}

	void StartRace()
	{
		// Unity's overloaded null check is false for a destroyed component, so the flow state is
		// not changed from a destroyed screen.
		if( this != null )
			InGameFlowManager.Instance.SetState(InGameFlowManager.FlowState.Countdown);
	}

	void OnDestroy()
	{
		// OnSelected is static, so it would keep calling this object after destruction unless
		// unsubscribed here.
		BettingButtonComponent.OnSelected -= OnBetSelected;
	}
}
