/*
 * Stores boolean settings in PlayerPrefs as the ints 1 or 0 and announces every SetEnabled call
 * through the static OnSettingChanged event. The value is written before the event fires, so a
 * handler that calls IsEnabled already sees the new value.
 */
using UnityEngine;

public class DeviceSettings {
	public delegate void SettingChangeHandler(string settingName, bool isEnabled);
	public static event SettingChangeHandler OnSettingChanged;

	public static void RaiseSettingChanged(string settingName, bool isEnabled) {
		if (OnSettingChanged != null)
			OnSettingChanged(settingName, isEnabled);
	}

	public static void SetEnabled(string settingName, bool isEnabled) {
		PlayerPrefs.SetInt(settingName, isEnabled ? 1 : 0);
		RaiseSettingChanged(settingName, isEnabled);
	}

	public static bool IsEnabled(string settingName, bool defaultValue = true) {
		return PlayerPrefs.GetInt(settingName, defaultValue ? 1 : 0) != 0;
	}

}
