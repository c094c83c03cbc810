/*
 * Keeps one racer's saved profile: names, four attributes plus a fifth, livery colours and
 * textures, tier, life stage, dates, training flags, per-category upgrade indexes and a nested
 * Stats tally of results. A new instance gets random names and plain defaults.
 * InitializeFromRecord then overlays stored values, and GenerateRecord copies them back into a
 * HorseRecord. Public setters call HandleUpdate, which marks PersistentData dirty only while the
 * horse is managed. The isManaged flag is mirrored into Stats so its setters behave the same.
 * Maximum attribute values are derived from the minimums plus form or upgrade boosts that
 * UpgradeManager supplies for the horse's tier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Horse {
	
	private string _name;
	private string _jockeyname;
	private float _attr1;
	private float _attr2;
	private float _attr3;
	private float _attr4;
	private float _attr5;
	private float _minAttr1;
	private float _minAttr2;
	private float _minAttr3;
	private float _minAttr4;
	private int _number;
	/// <summary>
	/// Colours are held as strings from TTUtils.ColorToRGBAString so they copy straight into
	/// HorseRecord. The Color properties convert on every get and set.
	/// </summary>
	private string _teamcolor;
	private string _teamtexture;
	private string _shellcolor;
	private string _shelltexture;
	private string _trimcolor;
	private string _trimtexture;
	private string _oarcolor;
	private string _oartexture;
	private string _breed;
	private int _maxForm;
	private int _tier;
	/// <summary>
	/// Chooses the branch taken by ComputeMaxAttributeValues and decides whether
	/// EnsureUpgradeBasedMinimumAttributes does anything.
	/// </summary>
	private LifeStage _lifeStage;
	private TTDateTime _bornDate;
	private TTDateTime _adultDate;
	private bool _completedSecretTrainingOne;
	private bool _completedSecretTrainingTwo;
	private int _totalTrainingSessions;
	/// <summary>
	/// While false, setters change values without marking persistent data dirty. New horses start
	/// unmanaged.
	/// </summary>
	private bool _isManaged;

	/// <summary>
	/// Derived by ComputeMaxAttributeValues and not written to HorseRecord, so they are rebuilt
	/// after construction, loading and tier correction. The minAttr setters do not refresh them.
	/// </summary>
	public float maxAttr1;
	public float maxAttr2;
	public float maxAttr3;
	public float maxAttr4;
	public int cost;
	public string costcurrency;
	/// <summary>
	/// Per-race results. The constructor sets finishPos to 1, finishDist to 0 and finishTime to -1;
	/// none of them go into HorseRecord.
	/// </summary>
	public int finishPos;
	public float finishDist;
	public float finishTime;

	public bool didInstantFinishFoal;

	// dictionary that keeps track of the indexes of upgrade for EVERY category
	// (instead of just the one in play)

	private Dictionary <string, int> _upgradeLevelIndexes = new Dictionary <string, int>();

	/// <summary>
	/// Its isManaged flag is kept equal to the horse's by the stats and isManaged setters.
	/// </summary>
	private Stats _stats = new Stats();

	/// <summary>
	/// Needs UpgradeManager.Instance and TextAssetManager.Instance, since the upgrade list and name
	/// generation read them. Every attribute and its minimum start at 100, and attr5 starts at 0.
	/// </summary>
	public Horse(int tier = 1) {
		_isManaged = false;
		_name = GenerateHorseName ();
		_minAttr1 = _attr1 = 100;
		_minAttr2 = _attr2 = 100;
		_minAttr3 = _attr3 = 100;
		_minAttr4 = _attr4 = 100;
		_attr5 = 0;
		_number = 1;
		_jockeyname = GenerateJockeyName ();

		_shellcolor = TTUtils.ColorToRGBAString(Color.blue);
		_shelltexture = "Shell_Plain";
		_trimcolor = TTUtils.ColorToRGBAString(Color.white);
		_trimtexture = "Trim_Plain";
		_teamcolor = TTUtils.ColorToRGBAString(Color.white);
		_teamtexture = "Team_Plain";
		_oarcolor = TTUtils.ColorToRGBAString(Color.white);
		_oartexture = "Oars_Plain";

		_tier = tier;

		// New horses start adult
		_lifeStage = LifeStage.ADULT;

		// set to default
		_breed = "standard";
		// Only foals use this: ComputeMaxAttributeValues adds it to each minimum, so 100 plus 10
		// gives 110.
		_maxForm = 10;
		
		// Each upgrade category of the given tier starts at index 1, so GetNextUpgradeLevel
		// returns 1 and GetLastUpgradeLevel returns 0 until an upgrade is bought. A category not
		// in the list has no key, and looking it up throws KeyNotFoundException.
		foreach (String category in UpgradeManager.Instance.GetUpgradesList(tier)) {
			_upgradeLevelIndexes[category] = 1;
		}

		// default stat values
		finishPos = 1;
		finishDist = 0f;
		finishTime = -1f;

		// Must run after tier, life stage and minimums are set, because the maxima are built from
		// them.
		ComputeMaxAttributeValues ();
	}

	// Accessors
	public string name { get {return _name;} set {_name = value; HandleUpdate();} }
	public string jockeyname { get {return _jockeyname;} set {_jockeyname = value; HandleUpdate();} }
	/// <summary>
	/// Each setter stores the value and then calls HandleUpdate, so every change to a managed horse
	/// marks persistent data dirty.
	/// </summary>
	public float attr1 { get {return _attr1;} set {_attr1 = value; HandleUpdate();} }
	public float attr2 { get {return _attr2;} set {_attr2 = value; HandleUpdate();} }
	public float attr3 { get {return _attr3;} set {_attr3 = value; HandleUpdate();} }
	public float attr4 { get {return _attr4;} set {_attr4 = value; HandleUpdate();} }
	public float attr5 { get {return _attr5;} set {_attr5 = value; HandleUpdate();} }
	public float minAttr1 { get {return _minAttr1;} set {_minAttr1 = value; HandleUpdate();} }
	public float minAttr2 { get {return _minAttr2;} set {_minAttr2 = value; HandleUpdate();} }
	public float minAttr3 { get {return _minAttr3;} set {_minAttr3 = value; HandleUpdate();} }
	public float minAttr4 { get {return _minAttr4;} set {_minAttr4 = value; HandleUpdate();} }
	public int number { get {return _number;} set {_number = value; HandleUpdate();} }
	public Color teamcolor { get {return TTUtils.StringToColor(_teamcolor);} set {_teamcolor = TTUtils.ColorToRGBAString(value); HandleUpdate();} }
	public string teamtexture { get {return _teamtexture;} set {_teamtexture = value; HandleUpdate();} }
	public Color shellcolor { get {return TTUtils.StringToColor(_shellcolor);} set {_shellcolor = TTUtils.ColorToRGBAString(value); HandleUpdate();} }
	public string shelltexture { get {return _shelltexture;} set {_shelltexture = value; HandleUpdate();} }
	public Color trimcolor { get {return TTUtils.StringToColor(_trimcolor);} set {_trimcolor = TTUtils.ColorToRGBAString(value); HandleUpdate();} }
	public string trimtexture { get {return _trimtexture;} set {_trimtexture = value; HandleUpdate();} }
	public Color oarcolor { get {return TTUtils.StringToColor(_oarcolor);} set {_oarcolor = TTUtils.ColorToRGBAString(value); HandleUpdate();} }
	public string oartexture { get {return _oartexture;} set {_oartexture = value; HandleUpdate();} }
	public string breed { get {return _breed;} set {_breed = value; HandleUpdate();} }
	public int maxForm { get {return _maxForm;} set {_maxForm = value; HandleUpdate();} }
	public int tier { get {return _tier;} set {_tier = value; HandleUpdate();} }
	public LifeStage lifeStage { get {return _lifeStage;} set {_lifeStage = value; HandleUpdate();} }
	public TTDateTime bornDate { get {return _bornDate;} set {_bornDate = value; HandleUpdate();} }
	public TTDateTime adultDate { get {return _adultDate;} set {_adultDate = value; HandleUpdate();} }
	public bool completedSecretTrainingOne { get {return _completedSecretTrainingOne;} set {_completedSecretTrainingOne = value; HandleUpdate();} }
	public bool completedSecretTrainingTwo { get {return _completedSecretTrainingTwo;} set {_completedSecretTrainingTwo = value; HandleUpdate();} }
	public int totalTrainingSessions { get {return _totalTrainingSessions;} set {_totalTrainingSessions = value; HandleUpdate();} }
	/// <summary>
	/// Copies the horse's managed flag onto a replacement Stats so that its own setters go on
	/// marking data dirty.
	/// </summary>
	public Stats stats { get {return _stats;} set {_stats = value; _stats.isManaged = _isManaged; HandleUpdate();} }
	public bool isManaged {
		get {
			return _isManaged;
		}
		set {
			// Changing the flag itself does not call HandleUpdate.
			_isManaged = value;
			_stats.isManaged = value;
		}
	}

	/// <summary>
	/// Initializes this instance from a HorseRecord.
	/// </summary>
	/// <example>
	/// <c>var horse = new Horse().InitializeFromRecord(record);</c>
	/// </example>
	public Horse InitializeFromRecord(HorseRecord record) {
		// Each field takes the record's value when RecordUtils.GetValueOrDefault finds one and
		// otherwise keeps its current value; on a fresh instance that is the constructor default.
		// Fields are written directly, so this method never calls HandleUpdate.
		_name = RecordUtils.GetValueOrDefault(record.name, _name);
		_jockeyname = RecordUtils.GetValueOrDefault(record.jockeyname, _jockeyname);
		_attr1 = RecordUtils.GetValueOrDefault(record.attr1, _attr1);
		_attr2 = RecordUtils.GetValueOrDefault(record.attr2, _attr2);
		_attr3 = RecordUtils.GetValueOrDefault(record.attr3, _attr3);
		_attr4 = RecordUtils.GetValueOrDefault(record.attr4, _attr4);
		_attr5 = RecordUtils.GetValueOrDefault(record.attr5, _attr5);
		_minAttr1 = RecordUtils.GetValueOrDefault(record.minAttr1, _minAttr1);
		_minAttr2 = RecordUtils.GetValueOrDefault(record.minAttr2, _minAttr2);
		_minAttr3 = RecordUtils.GetValueOrDefault(record.minAttr3, _minAttr3);
		_minAttr4 = RecordUtils.GetValueOrDefault(record.minAttr4, _minAttr4);
		_number = RecordUtils.GetValueOrDefault(record.number, _number);
		_shellcolor = RecordUtils.GetValueOrDefault(record.shellcolor, _shellcolor);
		_shelltexture = RecordUtils.GetValueOrDefault(record.shelltexture, _shelltexture);
		_trimcolor = RecordUtils.GetValueOrDefault(record.trimcolor, _trimcolor);
		_trimtexture = RecordUtils.GetValueOrDefault(record.trimtexture, _trimtexture);
		_teamcolor = RecordUtils.GetValueOrDefault(record.teamcolor, _teamcolor);
		_teamtexture = RecordUtils.GetValueOrDefault(record.teamtexture, _teamtexture);
		_oarcolor = RecordUtils.GetValueOrDefault(record.oarcolor, _oarcolor);
		_oartexture = RecordUtils.GetValueOrDefault(record.oartexture, _oartexture);
		_breed = RecordUtils.GetValueOrDefault(record.breed, _breed);
		_maxForm = RecordUtils.GetValueOrDefault(record.maxForm, _maxForm);
		_tier = RecordUtils.GetValueOrDefault(record.tier, _tier);
		var lifeStageString = RecordUtils.GetValueOrDefault(record.lifeStage, _lifeStage.ToString());
		try {
			// A stored name that is not a LifeStage member makes Enum.Parse throw
			// ArgumentException, and the stage then falls back to ADULT. FETUS, FOALBORN and NONE
			// parse to UNBORN's value.
			_lifeStage = (LifeStage)Enum.Parse(typeof(LifeStage), lifeStageString);
		} catch (ArgumentException) {
			_lifeStage = LifeStage.ADULT;
		}
		_bornDate = RecordUtils.GetValueOrDefault(record.bornDate, _bornDate);
		_adultDate = RecordUtils.GetValueOrDefault(record.adultDate, _adultDate);
		_completedSecretTrainingOne = RecordUtils.GetValueOrDefault(record.completedSecretTrainingOne, _completedSecretTrainingOne);
		_completedSecretTrainingTwo = RecordUtils.GetValueOrDefault(record.completedSecretTrainingTwo, _completedSecretTrainingTwo);
		_totalTrainingSessions = RecordUtils.GetValueOrDefault(record.totalTrainingSessions, _totalTrainingSessions);

			// The table is rebuilt from the category list of the tier that was just loaded. Each
			// category takes the record's index first, then the current index, then 1. Record
			// categories the tier does not list are dropped. Example: the record holds {A:3}, the
			// tier lists A and B, and B is currently 2, giving {A:3, B:2}.
			var newDict = new Dictionary <string, int>();
			foreach (String category in UpgradeManager.Instance.GetUpgradesList(_tier)) {
				int level, current;
				newDict[category] = RecordUtils.GetValueOrDefault(record.upgradeLevelIndexes != null && record.upgradeLevelIndexes.TryGetValue(category, out level) ? level : (int?)null, _upgradeLevelIndexes.TryGetValue(category, out current) ? current : 1);
			}
			_upgradeLevelIndexes = newDict;
		
		// record.stats is read field by field, so it must not be null.
		_stats.InitializeFromRecord(record.stats);
		// Runs last because the maxima depend on the life stage, tier and minimums loaded above.
		ComputeMaxAttributeValues();
		
		return this;
	}

	/// <summary>
	/// Generates the HorseRecord from this instance.  Useful for sending this horse to the server.
	/// </summary>
	public HorseRecord GenerateRecord() {
		// Copies current fields with no defaulting. Dates go through RecordUtils.Serialize, and
		// the life stage is stored as its enum name.
		HorseRecord record = new HorseRecord();
		record.name = _name;
		record.jockeyname = _jockeyname;
		record.attr1 = _attr1;
		record.attr2 = _attr2;
		record.attr3 = _attr3;
		record.attr4 = _attr4;
		record.attr5 = _attr5;
		record.minAttr1 = _minAttr1;
		record.minAttr2 = _minAttr2;
		record.minAttr3 = _minAttr3;
		record.minAttr4 = _minAttr4;
		record.number = _number;
		record.breed = _breed;
		record.shellcolor = _shellcolor;
		record.shelltexture = _shelltexture;
		record.trimcolor = _trimcolor;
		record.trimtexture = _trimtexture;
		record.teamcolor = _teamcolor;
		record.teamtexture = _teamtexture;
		record.oarcolor = _oarcolor;
		record.oartexture = _oartexture;
		record.maxForm = _maxForm;
		record.tier = _tier;
		record.lifeStage = _lifeStage.ToString();
		record.bornDate = RecordUtils.Serialize(_bornDate);
		record.adultDate = RecordUtils.Serialize(_adultDate);
		record.completedSecretTrainingOne = _completedSecretTrainingOne;
		record.completedSecretTrainingTwo = _completedSecretTrainingTwo;
		record.totalTrainingSessions = _totalTrainingSessions;
		
		// A new dictionary is filled so that the record does not share the horse's live upgrade
		// table.
		record.upgradeLevelIndexes = new Dictionary<string, int>();
		
		foreach (KeyValuePair<string, int> pair in _upgradeLevelIndexes) {
			record.upgradeLevelIndexes.Add(pair.Key, pair.Value);
		}
		
		record.stats = new HorseStatsRecord();
		record.stats.starts = _stats.starts;
		record.stats.firsts = _stats.firsts;
		record.stats.seconds = _stats.seconds;
		record.stats.thirds = _stats.thirds;
		record.stats.totalEarnings = _stats.totalEarnings;
		record.stats.fastestSprint = _stats.fastestSprint;
		record.stats.fastestFull = _stats.fastestFull;
		// Reading horseValue recalculates it from the current results, so any loaded value is not
		// what gets written.
		record.stats.horseValue = _stats.horseValue;
		return record;
	}

	/// <summary>
	/// Returns one less than the next index, so a next index of 3 gives 2. A missing category
	/// throws KeyNotFoundException.
	/// </summary>
	public int GetLastUpgradeLevel(string category) {
		return _upgradeLevelIndexes[category] - 1;
	}
	
	public int GetNextUpgradeLevel(string category) {
		return _upgradeLevelIndexes[category];
	}
	
	/// <summary>
	/// Unlike SetUpgradeLevelIndex, this does not call HandleUpdate, so it does not mark a managed
	/// horse dirty.
	/// </summary>
	public void SetNextUpgradeLevel(string category, int index) {
		_upgradeLevelIndexes[category] = index;
	}
	
	string GenerateSkinTone (){
		// Unity's integer Random.Range excludes its upper bound, so the result runs from Skintone1
		// to Skintone6.
		int skinTone = UnityEngine.Random.Range (1,7);
		string texture = "Skintone"+skinTone;
		return texture;
	}
	
	public string GenerateJockeyName (){
		// Reads a Resources text asset with one name per line. When the asset is missing, the
		// fixed fallback name is returned.
		TextAsset jockeysArray = Resources.Load("Data/_jockeynames") as TextAsset;
		string result = "Casey Morrow";
		ArrayList jockeyNames = new ArrayList();
		if(jockeysArray != null){
			// Splitting on both CR and LF and dropping empty entries handles either line-ending
			// style and blank lines.
			string[] words = jockeysArray.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			foreach(string newWord in words){
				jockeyNames.Add(newWord);
			}
			// The upper bound is exclusive, so the index always falls inside the list.
			int number = UnityEngine.Random.Range(0,jockeyNames.Count);
			result = jockeyNames[number].ToString();
		}
		return result;
	}
	
	public string GenerateHorseName (){
		string horseName = "Paperbag Rider";
		// Names come from TextAssetManager. The fallback stays when the asset is missing or has no
		// non-empty lines.
		TextAsset namesTextAsset = TextAssetManager.Instance.BOAT_NAMES;
		List<string> boatNames = new List<string>();
		if(namesTextAsset != null){
			string[] words = namesTextAsset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			foreach(string word in words){
				boatNames.Add(word);
			}
		}

		if(boatNames.Count > 0){
			int number = UnityEngine.Random.Range(0,boatNames.Count);
			horseName = boatNames[number];
		}
		return horseName;

	}

	/// <summary>
	/// Sets each maximum to its minimum plus a bonus. Foals get maxForm. Adults and unborn horses
	/// get the sum of the boosts of every level in every upgrade category of the tier, whatever the
	/// current indexes are.
	/// </summary>
	public void ComputeMaxAttributeValues() {
		maxAttr1 = _minAttr1;
		maxAttr2 = _minAttr2;
		maxAttr3 = _minAttr3;
		maxAttr4 = _minAttr4;

		// Differentiate between init foals and init adults
		if (_lifeStage == LifeStage.FOAL) {
			maxAttr1 += _maxForm;
			maxAttr2 += _maxForm;
			maxAttr3 += _maxForm;
			maxAttr4 += _maxForm;
		} else {
			// Example: with a minimum of 100 and two categories whose levels boost attr1 by 5, 5
			// and 10, 10, maxAttr1 is 130.
			UpgradeManager.TierUpgrades upgrades = UpgradeManager.Instance.GetTierUpgrades(_tier);
			
			foreach (UpgradeManager.UpgradeLevels levels in upgrades.Values) {
				foreach (Upgrade level in levels.Values) {
					maxAttr1 += level.boost_attr1;
					maxAttr2 += level.boost_attr2;
					maxAttr3 += level.boost_attr3;
					maxAttr4 += level.boost_attr4;
				}
			}
		}
	}

	/// <summary>
	/// Weights earnings by 2 and each truncated attribute by its own factor. Example: earnings of
	/// 50 and four attributes of 100 give 100 + 7500 + 7100 + 7300 + 7900 = 29900.
	/// </summary>
	public int GetHorseValue() {
		// Constants here don't correspond to any "standard" scale.
		
		int attributesSum = _stats.totalEarnings * 2;
		
		// The cast applies before the multiplication, so an attribute of 100.9 counts as 100.
		attributesSum += (int)_attr1 * 75;
		attributesSum += (int)_attr2 * 71;
		attributesSum += (int)_attr3 * 73;
		attributesSum += (int)_attr4 * 79;

		// We don't need to add anything about upgrades because all we care about
		// is the attributes themselves, which means they'll be covered in the sum above.
		
		return attributesSum;
	}

	public void AddToWinningsStat(int amount) {
		_stats.totalEarnings += amount;
	}

	/// <summary>
	/// Lower times are better. Stats starts these at 999, so the first time below 999 is always
	/// recorded.
	/// </summary>
	public void UpdateBestSprintRaceTimeStat(float raceTime) {
		if (raceTime < _stats.fastestSprint) {
			_stats.fastestSprint = raceTime;
		}
	}

	public void UpdateBestFullRaceTimeStat(float raceTime) {
		if (raceTime < _stats.fastestFull) {
			_stats.fastestFull = raceTime;
		}
	}

	/// <summary>
	/// Places other than 1 to 3, including 0 or negative values, only add a start.
	/// CalculateHorseValue counts such starts as finishes outside the top three.
	/// </summary>
	public void UpdateFinishStat(int place) {
		if (place == 1) {
			_stats.firsts++;
		} else if (place == 2) {
			_stats.seconds++;
		} else if (place == 3) {
			_stats.thirds++;
		}

		_stats.starts++;
	}
	
	public int GetUpgradeLevelIndex(string upgrade) {
		return _upgradeLevelIndexes[upgrade];
	}
	
	public void SetUpgradeLevelIndex(string upgrade, int index) {
		_upgradeLevelIndexes[upgrade] = index;
		HandleUpdate();
	}

	/// <summary>
	/// forceSync is passed on to SetDirty; every call in this class uses the default of false.
	/// </summary>
	private void HandleUpdate(bool forceSync = false) {
		if (_isManaged) {
			PhotoFinish.Storage.PersistentData.SetDirty(forceSync);
		}
	}

	/// <summary>
	/// Acts only when the stored tier differs. It resets each attribute and minimum to tier times
	/// 100 (tier 3 gives 300) and recomputes the maxima. Upgrade indexes stay as they are, and
	/// HandleUpdate is not called.
	/// </summary>
	public void MakeConsistentWithTier(int tier) {
		if (_tier != tier) {
			Logger.Error("Detected incorrect tier!  Fixing...");
			_tier = tier;
			_minAttr1 = _attr1 = tier * 100;
			_minAttr2 = _attr2 = tier * 100;
			_minAttr3 = _attr3 = tier * 100;
			_minAttr4 = _attr4 = tier * 100;
			ComputeMaxAttributeValues();
		}
	}

	/// <summary>
	/// Adults only. Each needed value starts at the minimum and adds the boosts of every tier
	/// upgrade level whose level number is below its category's next index, which means the bought
	/// levels. Example: minimum 100, next index 3, levels 1 and 2 each add 5 to attr1, so 110 is
	/// needed. Every category the tier lists must be in the index table.
	/// </summary>
	public void EnsureUpgradeBasedMinimumAttributes() {
		if (_lifeStage == LifeStage.ADULT) {
			float neededAttr1 = _minAttr1; 
			float neededAttr2 = _minAttr2;
			float neededAttr3 = _minAttr3;
			float neededAttr4 = _minAttr4;
			
			UpgradeManager.TierUpgrades upgrades = UpgradeManager.Instance.GetTierUpgrades(_tier);
			
			foreach (UpgradeManager.UpgradeLevels levels in upgrades.Values) {
				foreach (Upgrade level in levels.Values) {
					if (_upgradeLevelIndexes[level.category] > level.level) {
						neededAttr1 += level.boost_attr1;
						neededAttr2 += level.boost_attr2;
						neededAttr3 += level.boost_attr3;
						neededAttr4 += level.boost_attr4;
					}
				}
			}
			
			// Any shortfall logs the error once. Mathf.Max then raises only the attributes below
			// their need and keeps the higher ones. The fields are written directly, without
			// HandleUpdate.
			if (_attr1 < neededAttr1 || _attr2 < neededAttr2 || _attr3 < neededAttr3 || _attr4 < neededAttr4) {
				Logger.Error("Detected missing upgrade attributes!  Fixing...");
				_attr1 = Mathf.Max(_attr1, neededAttr1);
				_attr2 = Mathf.Max(_attr2, neededAttr2);
				_attr3 = Mathf.Max(_attr3, neededAttr3);
				_attr4 = Mathf.Max(_attr4, neededAttr4);
			}
		}
	}

	/// <summary>
	/// FETUS, FOALBORN and NONE share UNBORN's value, so they compare equal to it. In this class
	/// only FOAL and ADULT are tested for.
	/// </summary>
	public enum LifeStage {
		UNBORN,
		FOAL,
		ADULT,
		FETUS = UNBORN,
		FOALBORN = UNBORN,
		NONE = UNBORN
	}

	public enum Attributes { SPEED, ACCELERATION, STAMINA, FINISH }
	
	/// <summary>
	/// Tallies starts, top-three finishes, earnings and best times. Each setter calls its own
	/// HandleUpdate, which marks data dirty only when the owning Horse has set isManaged.
	/// </summary>
	public class Stats {
		
		private int _starts;
		private int _firsts;
		private int _seconds;
		private int _thirds;
		private int _totalEarnings;
		private float _fastestSprint;
		private float _fastestFull;
		private int _horseValue;
		
		public bool isManaged;

		public Stats() {
			isManaged = false;
			_starts = 0;
			_firsts = 0;
			_seconds = 0;
			_thirds = 0;
			_totalEarnings = 0;
			// 999 means no time recorded yet, so the first real time below it replaces it.
			_fastestSprint = 999f;
			_fastestFull = 999f;
			_horseValue = 0;
		}

		// Getters
		public int starts {
			get {return _starts;}
			set {_starts = value; HandleUpdate();}
		}

		public int firsts {
			get {return _firsts;}
			set {_firsts = value; HandleUpdate();}
		}

		public int seconds {
			get {return _seconds;}
			set {_seconds = value; HandleUpdate();}
		}

		public int thirds {
			get {return _thirds;}
			set {_thirds = value; HandleUpdate();}
		}

		public int totalEarnings {
			get {return _totalEarnings;}
			set {_totalEarnings = value; HandleUpdate();}
		}

		public float fastestSprint {
			get {return _fastestSprint;}
			set {_fastestSprint = value; HandleUpdate();}
		}

		public float fastestFull {
			get {return _fastestFull;}
			set {_fastestFull = value; HandleUpdate();}
		}

		// Mathematical calculation
		public int horseValue {
			get {
				// Every read recalculates the value and overwrites the field, replacing any value
				// that was set or loaded.
				_horseValue = CalculateHorseValue ();
				return _horseValue;
			}
			set {_horseValue = value; HandleUpdate();}
		}

		/// <summary>
		/// Example: 5 starts, 1 first, 1 second, 0 thirds and 500 earnings give 10000 + 1000 + 1000
		/// - 3 × 10000 = -18000. The result can be negative.
		/// </summary>
		private int CalculateHorseValue() {
			int horseValue = 0;
			horseValue += _firsts * 10000;
			horseValue += _seconds * 1000;
			horseValue += _thirds * 100;
			horseValue += _totalEarnings * 2;
			
			// Starts that ended outside the top three.
			int afters = _starts - (_firsts + _seconds + _thirds);
			horseValue -= afters * 10000;
			return horseValue;
		}
	
		/// <summary>
		/// Writes fields directly, so loading does not mark data dirty. The loaded horseValue is
		/// replaced on the next read.
		/// </summary>
		public Stats InitializeFromRecord(HorseStatsRecord record) {
			_starts = RecordUtils.GetValueOrDefault(record.starts, _starts);
			_firsts = RecordUtils.GetValueOrDefault(record.firsts, _firsts);
			_seconds = RecordUtils.GetValueOrDefault(record.seconds, _seconds);
			_thirds = RecordUtils.GetValueOrDefault(record.thirds, _thirds);
			_totalEarnings = RecordUtils.GetValueOrDefault(record.totalEarnings, _totalEarnings);
			_fastestSprint = RecordUtils.GetValueOrDefault(record.fastestSprint, _fastestSprint);
			_fastestFull = RecordUtils.GetValueOrDefault(record.fastestFull, _fastestFull);
			_horseValue = RecordUtils.GetValueOrDefault(record.horseValue, _horseValue);
			return this;
		}

		private void HandleUpdate(bool forceSync = false) {
			if (isManaged) {
				PhotoFinish.Storage.PersistentData.SetDirty(forceSync);
			}
		}
	}
}
