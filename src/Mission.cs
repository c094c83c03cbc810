/*
 * Mission data: requirements, reward, race settings and an optional wager, plus helpers for type
 * names and wager totals.
 */
using System;

public class Mission {
	public int region;
	public string type;
	public int idx;
	public string objective;
	public uint reward;
	public int energycost;
	public RaceType.RaceLength length;
	public RaceType.RaceWeather weather;
	public string reqitem;

	public float req_attr1;
	public float req_attr2;
	public float req_attr3;
	public float req_attr4;
	public float req_attr5;
	public bool lockedreqs;

	public bool isCompleted;
	public Wager wager;
	public int userFinishPos;

	public LocalizedString FriendlyTypeName() {
		string tempType = type;
		// "Warmup Race" is localized with the seasonCompetition key; other types are used as keys
		// unchanged.
		if (tempType == "Warmup Race") {
			// For now, all "warmup races" are season competitions.  A content change would be needed to change that.
			tempType = "seasonCompetition";
		}
		return iLoc.T(tempType);
	}

	public string TruncatedTypeName() {
		string tempType = type;
		// For example, "Warmup Race" becomes "warmuprace".
		tempType = tempType.Replace(" ", string.Empty).ToLower();
		return tempType;
	}

	public uint GetWagerWinnings() {
		uint winningsOnHorse = 0;
		if (wager != null) {
			// Winnings include the stake, WinAmount plus BetAmount. Without a wager this is 0.
			winningsOnHorse = wager.WinAmount + wager.BetAmount;
		}
		return winningsOnHorse;
	}

	public uint GetWagerLosses() {
		uint lossesOnHorse = 0;
		if (wager != null && wager.BetAmount > 0) {
			lossesOnHorse = wager.BetAmount;
		}
		return lossesOnHorse;
	}
}
