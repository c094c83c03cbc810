/*
 * The SDK's log front. Every line goes to the Unity log with a "[DravaRioSDK]" prefix. Log and LogWarning are
 * written when the SDK runs verbose (sandbox mode) or when the caller passes always=true; errors are always written.
 */
using UnityEngine;

namespace DravaRio
{
	public static class TPLogger
	{
		public static bool Verbose = true;

		public static void Log(string message, bool always = false)
		{
			if (always || Verbose) Debug.Log("[DravaRioSDK] " + message);
		}

		public static void LogWarning(string message, bool always = false)
		{
			if (always || Verbose) Debug.LogWarning("[DravaRioSDK] " + message);
		}

		public static void LogError(string message, bool always = false)
		{
			Debug.LogError("[DravaRioSDK] " + message);
		}
	}
}
