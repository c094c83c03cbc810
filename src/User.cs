/*
 * Holds the player's profile, currencies, progress flags and counters, and copies them to and from
 * a UserRecord inside a MainRecord for storage. Nearly every setter calls HandleUpdate, which
 * marks PersistentData dirty, and a few of them force a sync; getters read fields directly.
 * WriteRecord builds a fresh UserRecord from the current fields, and ReadRecord restores saved
 * values over the constructor defaults. A special race offer window is read from TTRuntime
 * variables and cached, and it also decides whether elapsedGameTime accepts new values.
 */
using System;
using System.Collections.Generic;

using PhotoFinish.Storage;
using UnityEngine;

/// <summary>
/// Fields are private and are changed through property setters so each change passes through
/// HandleUpdate; ReadRecord assigns fields directly and marks nothing dirty.
/// </summary>
public class User : RecordWriter
{
	#region Data Members

	/// <summary>
	/// Starts as a fixed string from the constructor, which ReadRecord passes as the fallback to
	/// GetValueOrDefault.
	/// </summary>
	private string _deviceId;
	private string _facebookId;
	private int _age;
	private string _firstName;
	private string _lastName;
	private string _nickName;
	private string _email;
	private string _gender;
	/// <summary>
	/// Cash is unsigned, unlike the other currency fields, so it cannot hold a negative balance.
	/// </summary>
	private uint _cash;
	private int _premium;
    private int _energy;
	private int _xp;
	private int _totalCashPurchased;
	private int _totalPremiumPurchased;
	private int _highestIAPSpend;
	private int _totalIAPSpend;
	private TTDateTime _installDate;
	private TTDateTime _lastBonusDate;
	private int _totalMissions;
	private string _parseObjectId;
	/// <summary>
	/// Jockey parts are each kept as a single string and default to empty rather than null.
	/// </summary>
	private string _ownedJockeyParts;
	private string _equippedJockeyParts;
	private int _ftuePhaseIndex;
	private bool _gotFreeFacebookStuff;
	private bool _learnedStartMechanic;
	private bool _learnedWhipMechanic;
	private string _rateVersion;
	private TTDateTime _lastEnergyFill;
	private bool _firstTimeEnergyGrant;
	private bool _isFirstTimeEnergyBundleAvailable;
	private bool _isFirstTimeOfferAvailable;
	private int _latestTargetedOfferTier;
    /// <summary>
    /// Offer window bounds are null until first read by specialRaceOfferSecondsRemaining and are
    /// reset to null by RefreshSpecialRaceTime; WriteRecord does not save them.
    /// </summary>
    private TTDateTime _cachedRaceEndTime = null;
    private TTDateTime _cachedRaceStartTime = null;
	/// <summary>
	/// Holds the value of _elapsedGameTime from the last time its setter marked data dirty; the
	/// 30-second check in that setter compares against it, and it is not saved.
	/// </summary>
	private float _lastElapsedGameTimeSave;
	private float _elapsedGameTime;
	private bool _isNewUser;
	private float _dynamicDifficultyFudge;
    private int _dailyBonusNotifIndex;
    private int _raceCrowns;
	private TTDateTime _lastCrownBoxClaimDate;
    private bool _hasDeniedAndroidPermissions;
	/// <summary>
	/// Holds unique texture names; AddPurchasedHorseTexture and ReadRecord both skip duplicates.
	/// </summary>
	private List<string> _purchasedHorseTextures;
    private bool _hasSeenChampionshipModeBootPopup;
    private int _consecutiveDaysPlayed;
    private int _adsWatchedToday;
		private string _profilePicUrl;
    private int _wagerAttempts;
    private int _winStreak;

	#endregion
	#region Constructor

	/// <summary>
	/// Sets the values a brand-new player starts with. ReadRecord later overwrites them, and fields
	/// read through GetValueOrDefault pass these defaults as the fallback. facebookId, the name
	/// fields, email, gender, parseObjectId and rateVersion are left null.
	/// </summary>
	public User()
	{
		_deviceId = "legacyUnused";
		_age = 0;
		_cash = 0;
		// New players start with 10 premium and 10 energy but no cash or XP.
		_premium = 10;
		_energy = 10;
		_xp = 0;
		_totalCashPurchased = 0;
		_totalPremiumPurchased = 0;
		_highestIAPSpend = 0;
		_totalIAPSpend = 0;
		// The install, bonus and energy-fill dates start at the moment of construction.
		_installDate = TTDateTime.Now;
		_lastBonusDate = TTDateTime.Now;
		_totalMissions = 0;
		_ownedJockeyParts = String.Empty;
		_equippedJockeyParts = String.Empty;
		_ftuePhaseIndex = 0;
		_gotFreeFacebookStuff = false;
		_learnedStartMechanic = false;
		_learnedWhipMechanic = false;
		_lastEnergyFill = TTDateTime.Now;
		_elapsedGameTime = 0;
		_firstTimeEnergyGrant = false;
		_isFirstTimeOfferAvailable = true;
		_isFirstTimeEnergyBundleAvailable = true;
		// A new User starts flagged as new, with both first-time availability flags true and
		// firstTimeEnergyGrant false.
		_isNewUser = true;
        _hasDeniedAndroidPermissions = false;
		_latestTargetedOfferTier = 0;
        _dynamicDifficultyFudge = -10f;
        _dailyBonusNotifIndex = 0;
        _raceCrowns = 0;
		// The crown box claim date starts at TTDateTime.Yesterday rather than now.
		_lastCrownBoxClaimDate = TTDateTime.Yesterday;
        _purchasedHorseTextures = new List<string>();
        _consecutiveDaysPlayed = 0;
        _adsWatchedToday = 0;
				_profilePicUrl = String.Empty;
        _wagerAttempts = 0;

		// Skip ftue if the player just upgraded from an older version
		if (PlayerPrefs.HasKey(PlayerPrefKeys.SkipFTUE))
		{
			_ftuePhaseIndex = 1000;
		}
	}

	#endregion
	#region Properties

    public string deviceId
	{
		get { return _deviceId; }
		// Every setter of this form calls HandleUpdate before the field changes, so saved data is
		// marked dirty even when the new value equals the old one.
		set 
		{
			HandleUpdate();

			_deviceId = value;
		}
	}

	public string facebookId
	{
		get { return _facebookId; }
		set
		{
			HandleUpdate();
			
			_facebookId = value;
		}
	}

	public int age
	{
		get { return _age; }
		set 
		{
			HandleUpdate();

			_age = value;
		}
	}

	public string firstName
	{
		get { return _firstName; }
		set
		{
			HandleUpdate();

			_firstName = value;
		}
	}
	
	public string lastName
	{
		get { return _lastName; }
		set
		{
			HandleUpdate();

			_lastName = value;
		}
	}
	
	/// <summary>
	/// When no nickname is stored, a fallback is built on each read and is never stored. It is the
	/// first name plus a space and the first letter of the last name, or just the first name, or a
	/// generated guest name when there is no first name. For example, first name "Jo" and last name
	/// "Park" give "Jo P".
	/// </summary>
	public string nickName
	{
		get 
        { 
            if (String.IsNullOrEmpty(_nickName))
            {
                if (!String.IsNullOrEmpty(_firstName))
                {
                    if (!String.IsNullOrEmpty(_lastName))
                    {
                        return _firstName + " " + _lastName.Substring(0, 1);
                    }
                    else
                    {
                        return _firstName;
                    }
                }
                else
                {
                    // The guest name is not stored, so this call runs on every read while both the
                    // nickname and the first name stay empty.
                    return UIUtils.GenerateGuestUsername();
                }
            }
            else
            {
                return _nickName;
            }
        }
		set
		{
			HandleUpdate();
			
			_nickName = value;
		}
	}
	
	public string email
	{
		get { return _email; }
		set
		{
			HandleUpdate();
			
			_email = value;
		}
	}
	
	public string gender
	{
		get { return _gender; }
		set
		{
			HandleUpdate();
			
			_gender = value;
		}
	}

	public uint cash 
	{
		get { return _cash; }
		set 
		{
			HandleUpdate();

			_cash = value;
		}
	}

	public int premium
	{
		get { return _premium; }
		set 
		{
			HandleUpdate();

			_premium = value;
		}
	}
	
	public int energy
	{
		get { return _energy; }
		set 
		{
			HandleUpdate();

			_energy = value;
		}
	}

	public int xp
	{
		get { return _xp; }
		set
		{
			HandleUpdate();

			_xp = value;
		}
	}

	public int totalCashPurchased
	{
		get { return _totalCashPurchased; }
		set 
		{
			HandleUpdate();

			_totalCashPurchased = value;
		}
	}

	public int totalPremiumPurchased
	{
		get { return _totalPremiumPurchased; }
		set 
		{
			HandleUpdate();

			_totalPremiumPurchased = value; 
		}
	}

	public int highestIAPSpend
	{
		get { return _highestIAPSpend; }
		set 
		{
			HandleUpdate();

			_highestIAPSpend = value;
		}
	}

	public int totalIAPSpend
	{
		get { return _totalIAPSpend; }
		set
		{
			HandleUpdate();
			
			_totalIAPSpend = value;
		}
	}

	public TTDateTime installDate
	{
		get { return _installDate; }
		set 
		{
			HandleUpdate();

			_installDate = value;
		}
	}

	public TTDateTime lastBonusDate
	{
		get { return _lastBonusDate; }
		set 
		{
			HandleUpdate();

			_lastBonusDate = value;
		}
	}

	public int totalMissions
	{
		get { return _totalMissions; }
		set 
		{
			HandleUpdate();

			_totalMissions = value;
		}
	}

	public string parseObjectId
	{
		get { return _parseObjectId; }
		set 
		{
			HandleUpdate();

			_parseObjectId = value;
		}
	}

	public string ownedJockeyParts
	{
		get { return _ownedJockeyParts; }
		set 
		{
			HandleUpdate();

			_ownedJockeyParts = value;
		}
	}

	public string equippedJockeyParts
	{
		get { return _equippedJockeyParts; }
		set 
		{
			HandleUpdate();

			_equippedJockeyParts = value;
		}
	}

	public int ftuePhaseIndex
	{
		get { return _ftuePhaseIndex; }
		set
		{
			// Always sync FTUE records
			HandleUpdate(forceSync: true);
			
			_ftuePhaseIndex = value;
		}
	}
	
	public bool gotFreeFacebookStuff
	{
		get { return _gotFreeFacebookStuff; }
		set
		{
			HandleUpdate();
			
			_gotFreeFacebookStuff = value;
		}
	}

	public bool learnedStartMechanic
	{
		get { return _learnedStartMechanic; }
		set
		{
			HandleUpdate();

			_learnedStartMechanic = value;
		}
	}

	public bool learnedWhipMechanic
	{
		get { return _learnedWhipMechanic; }
		set
		{
			HandleUpdate();

			_learnedWhipMechanic = value;
		}
	}

	public string rateVersion
	{
		get { return _rateVersion; }
		set
		{
			HandleUpdate();

			_rateVersion = value;
		}
	}

	public TTDateTime lastEnergyFill
	{
		get { return _lastEnergyFill; }
		set
		{
			HandleUpdate();

			_lastEnergyFill = value;
		}
	}

	public bool firstTimeEnergyGrant
	{
		get { return _firstTimeEnergyGrant; }
		set
		{
			HandleUpdate();

			_firstTimeEnergyGrant = value;
		}
	}

	public bool isFirstTimeEnergyBundleAvailable
	{
		get { return _isFirstTimeEnergyBundleAvailable; }
		set
		{
			HandleUpdate();

			_isFirstTimeEnergyBundleAvailable = value;
		}
	}

	public bool isFirstTimeOfferAvailable
	{
		get { return _isFirstTimeOfferAvailable; }
		set
		{
			HandleUpdate();

            _isFirstTimeOfferAvailable = value;
		}
	}

	public int latestTargetedOfferTier
	{
		get { return _latestTargetedOfferTier; }
		set
		{
			// Always sync offer records
			HandleUpdate(forceSync: true);
			
			_latestTargetedOfferTier = value;
		}
	}

    /// <summary>
    /// Clears both cached window bounds so the next read of specialRaceOfferSecondsRemaining
    /// fetches them again from TTRuntime; it marks nothing dirty.
    /// </summary>
    public void RefreshSpecialRaceTime()
    {
        _cachedRaceEndTime = null;
        _cachedRaceStartTime = null;
    }

    /// <summary>
    /// Returns the whole seconds until the offer ends, or -1 when TTRuntime is missing or not
    /// ready, the start time has not passed, or the end time has passed. For example, 90.6 seconds
    /// left gives 91, because Convert.ToInt32 rounds to the nearest integer.
    /// </summary>
    public int specialRaceOfferSecondsRemaining
    {
        get
        {
            int time = -1;

            if (TTRuntime.Instance != null && TTRuntime.Instance.IsReady)
            {
                // Each bound is fetched once and then cached; the fixed TTDateTime built here is
                // only the fallback passed to GetRuntimeDateTime.
                if (_cachedRaceEndTime == null)
                {
                    TTDateTime endDefault = new TTDateTime(2016, 06, 13);
                    _cachedRaceEndTime = TTRuntime.Instance.GetRuntimeDateTime(TTRuntime.Instance.Variables.raceDealEndDate, endDefault);
                }
                if (_cachedRaceStartTime == null)
                {
                    TTDateTime startDefault = new TTDateTime(2016, 06, 9);
                    _cachedRaceStartTime = TTRuntime.Instance.GetRuntimeDateTime(TTRuntime.Instance.Variables.raceDealStartDate, startDefault);
                }
                // Both checks are strict. At exactly the start time the offer has not started, and
                // at exactly the end time delta is zero, so -1 is returned.
                bool started = TTDateTime.Now > _cachedRaceStartTime;
                TimeSpan delta = _cachedRaceEndTime - TTDateTime.Now;
                if (delta.TotalSeconds > 0 && started)
                {
                    time = System.Convert.ToInt32(delta.TotalSeconds);
                }
            }

            return time;
        }
    }

	/// <summary>
	/// Assignments are dropped while the offer reports 0 or more seconds left, so the stored time
	/// does not advance during an offer.
	/// </summary>
	public float elapsedGameTime
	{
		get { return _elapsedGameTime; }
		set
		{
            if (specialRaceOfferSecondsRemaining < 0)
            {
                // The check compares the stored value from before this assignment with the last
                // marked value. For example, a last mark of 60 and a stored 91 give a gap of 31,
                // so data is marked dirty and the mark moves to 91 before the new value is stored.
                // A gap of 29 stores the value without marking anything.
                if (_elapsedGameTime - _lastElapsedGameTimeSave >= 30.0f)
                {
                    // Prevent spamming disk writes.
                    // Some accuracy may be lost when app is closed.
                    _lastElapsedGameTimeSave = _elapsedGameTime;
                    HandleUpdate();
                }

                _elapsedGameTime = value;
            }
		}
	}

	public bool isNewUser
	{
		get { return _isNewUser; }
		set
		{
			HandleUpdate();

			_isNewUser = value;
		}
	}
	
	public float dynamicDifficultyFudge
	{
		get { return _dynamicDifficultyFudge; }
		set
		{
			HandleUpdate();
			
			_dynamicDifficultyFudge = value;
		}
	}

    public int dailyBonusNotifIndex
    {
        get { return _dailyBonusNotifIndex; }
        set
        {
            HandleUpdate();

            _dailyBonusNotifIndex = value;
        }
    }

    public int raceCrowns
    {
        get { return _raceCrowns; }
        set
        {
            HandleUpdate();
    
            _raceCrowns = value;
        }
    }

	public TTDateTime lastCrownBoxClaimDate
	{
		get { return _lastCrownBoxClaimDate; }
		set
		{
			HandleUpdate();

			_lastCrownBoxClaimDate = value;
		}
	}

    public bool hasDeniedAndroidPermissions
    {
        get { return _hasDeniedAndroidPermissions; }
        set
        {
            HandleUpdate();

            _hasDeniedAndroidPermissions = value;
        }
    }

    /// <summary>
    /// Ignores duplicates, so HandleUpdate runs only when a new name is actually added. Unlike the
    /// setters, this method marks data dirty after the change.
    /// </summary>
    public void AddPurchasedHorseTexture(string texName)
    {
        if (!_purchasedHorseTextures.Contains(texName))
        {
            _purchasedHorseTextures.Add(texName);
            HandleUpdate();
        }
    }

    /// <summary>
    /// Returns the live list, not a copy; adding to it directly skips both the duplicate check and
    /// HandleUpdate.
    /// </summary>
    public List<string> purchasedHorseTextures
    {
        get { return _purchasedHorseTextures; }
    }

    public bool hasSeenChampionshipModeBootPopup
    {
        get { return _hasSeenChampionshipModeBootPopup; }
        set
        {
            HandleUpdate();
            
            _hasSeenChampionshipModeBootPopup = value;
        }
    }

    public int consecutiveDaysPlayed
    {
        get { return _consecutiveDaysPlayed; }
        set
        {
            HandleUpdate();
            
            _consecutiveDaysPlayed = value;
        }
    }

    public int adsWatchedToday
    {
        get { return _adsWatchedToday; }
        set
        {
            HandleUpdate();
            
            _adsWatchedToday = value;
        }
    }

		public string profilePicUrl
    {
        get { return _profilePicUrl; }
        set
        {
            HandleUpdate();
            
            _profilePicUrl = value;
        }
    }

    public int wagerAttempts
    {
        get { return _wagerAttempts; }
        set
        {
            // Wager attempts force a sync on every change, as the FTUE phase and offer tier
            // setters do.
            HandleUpdate(forceSync: true);

            _wagerAttempts = value;
        }
    }

    public int winStreak
    {
        get { return _winStreak; }
        set
        {
            HandleUpdate();

            _winStreak = value;
        }
    }

	#endregion
	#region IRecordWriter Methods
	
	/// <summary>
	/// Builds a new UserRecord from the saved fields and stores it in mainRecord.user. Dates go
	/// through RecordUtils.Serialize. The cached offer times and _lastElapsedGameTimeSave are not
	/// written.
	/// </summary>
	public void WriteRecord(MainRecord mainRecord)
	{
		UserRecord userRecord = new UserRecord();

		userRecord.deviceId = _deviceId;
		userRecord.facebookId = _facebookId;
		userRecord.age = _age;
		userRecord.firstName = _firstName;
		userRecord.lastName = _lastName;
		userRecord.nickName = _nickName;
		userRecord.email = _email;
		userRecord.gender = _gender;
		userRecord.cash = _cash;
		userRecord.premium = _premium;
        userRecord.energy = _energy;
		userRecord.xp = _xp;
		userRecord.totalCashPurchased = _totalCashPurchased;
		userRecord.totalPremiumPurchased = _totalPremiumPurchased;
		userRecord.highestIAPSpend = _highestIAPSpend;
		userRecord.totalIAPSpend = _totalIAPSpend;
		userRecord.installDate = RecordUtils.Serialize(_installDate);
		userRecord.lastBonusDate = RecordUtils.Serialize(_lastBonusDate);
		userRecord.totalMissions = _totalMissions;
		userRecord.parseObjectId = _parseObjectId;
		userRecord.ownedJockeyParts = _ownedJockeyParts;
		userRecord.equippedJockeyParts = _equippedJockeyParts;
		userRecord.ftuePhaseIndex = _ftuePhaseIndex;
		userRecord.gotFreeFacebookStuff = _gotFreeFacebookStuff;
		userRecord.learnedStartMechanic = _learnedStartMechanic;
		userRecord.learnedWhipMechanic = _learnedWhipMechanic;
		userRecord.rateVersion = _rateVersion;
		userRecord.lastEnergyFill = RecordUtils.Serialize(_lastEnergyFill);
		userRecord.elapsedGameTime = _elapsedGameTime;
		userRecord.firstTimeEnergyGrant = _firstTimeEnergyGrant;
		userRecord.isFirstTimeOfferAvailable = _isFirstTimeOfferAvailable;
		userRecord.isFirstTimeEnergyBundleAvailable = _isFirstTimeEnergyBundleAvailable;
		userRecord.isNewUser = _isNewUser;
        userRecord.hasDeniedAndroidPermissions = _hasDeniedAndroidPermissions;
		userRecord.latestTargetedOfferTier = _latestTargetedOfferTier;
		userRecord.dynamicDifficultyFudge = _dynamicDifficultyFudge;
        userRecord.dailyBonusNotifIndex = _dailyBonusNotifIndex;
        userRecord.raceCrowns = _raceCrowns;
		userRecord.lastCrownBoxClaimDate = RecordUtils.Serialize(_lastCrownBoxClaimDate);
        // The record receives the same List instance as this object, so later additions here also
        // appear in that record.
        userRecord.purchasedHorseTextures = _purchasedHorseTextures;
        userRecord.hasSeenChampionshipModeBootPopup = _hasSeenChampionshipModeBootPopup;
        userRecord.consecutiveDaysPlayed = _consecutiveDaysPlayed;
        userRecord.adsWatchedToday = _adsWatchedToday;
        userRecord.wagerAttempts = _wagerAttempts;
        userRecord.winStreak = _winStreak;
        userRecord.profilePicUrl = _profilePicUrl;
		// This assignment replaces any user section already held by mainRecord.
		mainRecord.user = userRecord;
	}
	
	/// <summary>
	/// Leaves every field untouched when the record has no user section. Otherwise, fields read
	/// through GetValueOrDefault pass their current value as the fallback. facebookId, the name
	/// fields, email, gender, parseObjectId, rateVersion and profilePicUrl take the record's value
	/// as is.
	/// </summary>
	public void ReadRecord(MainRecord mainRecord)
	{
		UserRecord userRecord = mainRecord.user;

		if (userRecord == null)
			return;

		_deviceId = RecordUtils.GetValueOrDefault(userRecord.deviceId, _deviceId);
		_facebookId = userRecord.facebookId;
		_age = RecordUtils.GetValueOrDefault(userRecord.age, _age);
		_firstName = userRecord.firstName;
		_lastName = userRecord.lastName;
		_nickName = userRecord.nickName;
		_email = userRecord.email;
		_gender = userRecord.gender;
		_cash = RecordUtils.GetValueOrDefault(userRecord.cash, _cash);
		_premium = RecordUtils.GetValueOrDefault(userRecord.premium, _premium);
        _energy = RecordUtils.GetValueOrDefault(userRecord.energy, _energy);
		_xp = RecordUtils.GetValueOrDefault(userRecord.xp, _xp);
		_totalCashPurchased = RecordUtils.GetValueOrDefault(userRecord.totalCashPurchased, _totalCashPurchased);
		_totalPremiumPurchased = RecordUtils.GetValueOrDefault(userRecord.totalPremiumPurchased, _totalPremiumPurchased);
		_highestIAPSpend = RecordUtils.GetValueOrDefault(userRecord.highestIAPSpend, _highestIAPSpend);
		_totalIAPSpend = RecordUtils.GetValueOrDefault(userRecord.totalIAPSpend, _totalIAPSpend);
		_installDate = RecordUtils.GetValueOrDefault(userRecord.installDate, _installDate);
		_lastBonusDate = RecordUtils.GetValueOrDefault(userRecord.lastBonusDate, _lastBonusDate);
		_totalMissions = RecordUtils.GetValueOrDefault(userRecord.totalMissions, _totalMissions);
		_parseObjectId = userRecord.parseObjectId;
		_ownedJockeyParts = RecordUtils.GetValueOrDefault(userRecord.ownedJockeyParts, _ownedJockeyParts);
		_equippedJockeyParts = RecordUtils.GetValueOrDefault(userRecord.equippedJockeyParts, _equippedJockeyParts);
		_ftuePhaseIndex = RecordUtils.GetValueOrDefault(userRecord.ftuePhaseIndex, _ftuePhaseIndex);
		_gotFreeFacebookStuff = RecordUtils.GetValueOrDefault(userRecord.gotFreeFacebookStuff, _gotFreeFacebookStuff);
		_learnedStartMechanic = RecordUtils.GetValueOrDefault(userRecord.learnedStartMechanic, _learnedStartMechanic);
		_learnedWhipMechanic = RecordUtils.GetValueOrDefault(userRecord.learnedWhipMechanic, _learnedWhipMechanic);
		_rateVersion = userRecord.rateVersion;
		_lastEnergyFill = RecordUtils.GetValueOrDefault(userRecord.lastEnergyFill, _lastEnergyFill);
		_elapsedGameTime = RecordUtils.GetValueOrDefault(userRecord.elapsedGameTime, _elapsedGameTime);
		_firstTimeEnergyGrant = RecordUtils.GetValueOrDefault(userRecord.firstTimeEnergyGrant, _firstTimeEnergyGrant);
		_isFirstTimeOfferAvailable = RecordUtils.GetValueOrDefault(userRecord.isFirstTimeOfferAvailable, _isFirstTimeOfferAvailable);
		_isFirstTimeEnergyBundleAvailable = RecordUtils.GetValueOrDefault(userRecord.isFirstTimeEnergyBundleAvailable, _isFirstTimeEnergyBundleAvailable);
		_latestTargetedOfferTier = RecordUtils.GetValueOrDefault(userRecord.latestTargetedOfferTier, _latestTargetedOfferTier);
		_isNewUser = RecordUtils.GetValueOrDefault(userRecord.isNewUser, _isNewUser);
        _hasDeniedAndroidPermissions = RecordUtils.GetValueOrDefault(userRecord.hasDeniedAndroidPermissions, _hasDeniedAndroidPermissions);
        _dynamicDifficultyFudge = RecordUtils.GetValueOrDefault(userRecord.dynamicDifficultyFudge, _dynamicDifficultyFudge);
        _dailyBonusNotifIndex = RecordUtils.GetValueOrDefault(userRecord.dailyBonusNotifIndex, _dailyBonusNotifIndex);
        _raceCrowns = RecordUtils.GetValueOrDefault(userRecord.raceCrowns, _raceCrowns);
		_lastCrownBoxClaimDate = RecordUtils.GetValueOrDefault(userRecord.lastCrownBoxClaimDate, _lastCrownBoxClaimDate);
        _hasSeenChampionshipModeBootPopup = RecordUtils.GetValueOrDefault(userRecord.hasSeenChampionshipModeBootPopup, _hasSeenChampionshipModeBootPopup);
        _consecutiveDaysPlayed = RecordUtils.GetValueOrDefault(userRecord.consecutiveDaysPlayed, _consecutiveDaysPlayed);
        _adsWatchedToday = RecordUtils.GetValueOrDefault(userRecord.adsWatchedToday, _adsWatchedToday);
        _wagerAttempts = RecordUtils.GetValueOrDefault(userRecord.wagerAttempts, _wagerAttempts);
        _winStreak = RecordUtils.GetValueOrDefault(userRecord.winStreak, _winStreak);
				// profilePicUrl is taken directly, so the empty default from the constructor is
				// replaced by whatever the record holds.
				_profilePicUrl= userRecord.profilePicUrl;

        // Rebuilds the texture list instead of reusing the record's list. It drops duplicates, so
        // a name saved twice becomes one entry, and it leaves the list empty when the record has
        // none.
        _purchasedHorseTextures = new List<string>();
        if (userRecord.purchasedHorseTextures != null)
        {
            foreach (var purchasedTexture in userRecord.purchasedHorseTextures)
            {
                if (!_purchasedHorseTextures.Contains(purchasedTexture))
                {
                    _purchasedHorseTextures.Add(purchasedTexture);
                }
            }
        }
	}

	#endregion
	#region Private Methods

	/// <summary>
	/// This is the only place where changes reach PersistentData. forceSync is true only from the
	/// ftuePhaseIndex, latestTargetedOfferTier and wagerAttempts setters.
	/// </summary>
	private void HandleUpdate(bool forceSync = false)
	{
		PersistentData.SetDirty(forceSync);
	}	

	#endregion
}
