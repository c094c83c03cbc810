// The race-simulation harness for debug races: it is on while the race was started from the debug race
// screen (Helpers.IS_DEBUG_RACE), keeps those races out of the race analytics, and tallies and logs the
// online-stakes results it is given.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class DebugRaceSimManager
{
	private static int _races;
	private static int _wins;

	public static bool IsEnabled()
	{
		return Helpers.instance != null && Helpers.instance.IS_DEBUG_RACE;
	}

	public static void ReportRaceResult(bool didWin, OmniataDictionary raceStats)
	{
		_races++;
		if (didWin)
		{
			_wins++;
		}
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("Debug race sim: race {0} {1}, {2}/{3} won ({4:0.0}%)", _races, didWin ? "won" : "lost", _wins, _races, 100f * _wins / _races);
		if (raceStats != null)
		{
			foreach (KeyValuePair<string, string> kvp in raceStats.Dictionary)
			{
				sb.Append(' ').Append(kvp.Key).Append('=').Append(kvp.Value);
			}
		}
		Debug.Log(sb.ToString());
	}
}
