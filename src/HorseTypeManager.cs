/*
 * Parses horse type definitions from a '~'-separated text asset into a table on Start. It hands
 * out copies of those templates, breeds foals from an existing horse, and picks random,
 * non-repeating names from the boat names text asset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HorseTypeManager : MonoBehaviour
{
	public static HorseTypeManager Instance;

	public TextAsset HORSE_DATA;

	/// <summary>
	/// Keyed by the first two fields joined together. The values are template horses that
	/// GetHorseFromKey copies from rather than returning.
	/// </summary>
	Hashtable horseTable;

	void Awake() {
		Instance = this;
	}

	void Start() {
		PopulateHorseTypes();
	}

	void PopulateHorseTypes() {

		horseTable = new Hashtable();
		// Only lines containing at least one '~' are passed to AddHorse; blank or header-free
		// lines are skipped.
		string[] lines = HORSE_DATA.text.Split("\n" [0]);

		foreach (string line in lines) {
			string[] tokens = line.Split (new char[]{ '~' });
			if (tokens.Length > 1) {
				AddHorse (tokens);
			}
		}
	}

	/// <summary>
	/// Expected fields: 0 and 1 form the key, 2–5 are attr1–attr4, 6 is cost, 7 is currency, 8 is
	/// maxForm. A line with fewer than nine fields throws here, and a repeated key throws from
	/// Hashtable.Add.
	/// </summary>
	void AddHorse(string[] data) {
		Horse hrs = new Horse(1);
		hrs.attr1 = Helpers.IntFromString (data [2]);
		hrs.attr2 = Helpers.IntFromString (data [3]);
		hrs.attr3 = Helpers.IntFromString (data [4]);
		hrs.attr4 = Helpers.IntFromString (data [5]);
		hrs.attr5 = 0f;

		// The minimum attributes start equal to the base values read from the file.
		hrs.minAttr1 = hrs.attr1;
		hrs.minAttr2 = hrs.attr2;
		hrs.minAttr3 = hrs.attr3;
		hrs.minAttr4 = hrs.attr4;

		hrs.cost = Helpers.IntFromString (data [6]);
		hrs.costcurrency = data [7];
		hrs.maxForm = Helpers.IntFromString (data [8]);

		horseTable.Add (data[0] + data[1], hrs);
	}

	/// <summary>
	/// Copies template fields into a new Horse, so callers cannot alter the table entry. An unknown
	/// key logs an error and still returns a default Horse(1) with a generated name.
	/// </summary>
	public Horse GetHorseFromKey(string key) {
		Horse retHorse = new Horse(1);
		if (horseTable.ContainsKey (key)) {
			Horse horseRef = horseTable[key] as Horse;
			retHorse.attr1 = horseRef.attr1;
			retHorse.attr2 = horseRef.attr2;
			retHorse.attr3 = horseRef.attr3;
			retHorse.attr4 = horseRef.attr4;
			retHorse.attr5 = 0f;
			retHorse.maxForm = horseRef.maxForm;
			retHorse.cost = horseRef.cost;
			retHorse.costcurrency = horseRef.costcurrency;
		} else {
			Logger.Error ("ACK! Failed to get horse key " + key);
		}

		retHorse.name = retHorse.GenerateHorseName ();


		return retHorse;
	}

	/// <summary>
	/// The foal takes breed, attributes, minimums, tier and colours from horseOne; only the jockey
	/// name comes from userHorse.
	/// </summary>
	public Horse GetNewBredHorse(Horse horseOne, Horse userHorse) {
		Horse newHorse = new Horse (1);

		newHorse.breed = horseOne.breed;
		newHorse.attr1 = horseOne.attr1;
		newHorse.attr2 = horseOne.attr2;
		newHorse.attr3 = horseOne.attr3;
		newHorse.attr4 = horseOne.attr4;
		newHorse.attr5 = 0f;
		newHorse.maxForm = horseOne.maxForm;

		newHorse.minAttr1 = horseOne.minAttr1;
		newHorse.minAttr2 = horseOne.minAttr2;
		newHorse.minAttr3 = horseOne.minAttr3;
		newHorse.minAttr4 = horseOne.minAttr4;
		
		//inherit user horse jockey name
		newHorse.jockeyname = userHorse.jockeyname;

		newHorse.tier = horseOne.tier;

		newHorse.lifeStage = Horse.LifeStage.FOAL;
		newHorse.bornDate = TTDateTime.Now;
		newHorse.completedSecretTrainingOne = false;
		newHorse.completedSecretTrainingTwo = false;
		newHorse.totalTrainingSessions = 0;

		newHorse.teamcolor = horseOne.teamcolor;
		newHorse.trimcolor = horseOne.trimcolor;
		newHorse.shellcolor = horseOne.shellcolor;
		newHorse.oarcolor = horseOne.oarcolor;
		
		// Adulthood comes 24 × tier hours after birth, so tier 1 gives 24h and tier 3 gives 72h.
		newHorse.adultDate = TTDateTime.Now.AddHours (24 * (newHorse.tier - 1) + 24);
		newHorse.ComputeMaxAttributeValues ();

		return newHorse;
	}

	/// <summary>
	/// Draws names without replacement, so results repeat only if the asset has duplicate lines.
	/// Asking for more names than there are lines makes retList[0] throw once the list is empty.
	/// </summary>
	public string[] GetUniqueHorseNames(int numUnique) {
		TextAsset asset = TextAssetManager.Instance.BOAT_NAMES;
		List<string> retList = new List<string>();
		if (asset != null) {
			string[] lines = asset.text.Split (new char[]{ '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines) {
				retList.Add (line);
			}
		}

		string[] retStr = new string[numUnique];
		for (int i = 0; i < numUnique; i++) {
			int rIdx = UnityEngine.Random.Range(0, retList.Count);
			retStr[i] = retList[rIdx];
			retList.RemoveAt(rIdx);
		}

		return retStr;
	}


}
