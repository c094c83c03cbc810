// The game's Facebook log lines.
using UnityEngine;

public static class FBUtil
{
	public static void LogInfo(string message) { Debug.Log("[FB] " + message); }
	public static void LogError(string message) { Debug.LogError("[FB] " + message); }
}
