/*
 * Collects device and build identifiers into static properties for the rest of the SDK to read.
 * SetDeviceInfo must run before any set-only property is read, since until then they hold null or
 * false. It loads or creates the install key, then parses the JSON from
 * NativeUtils.GetCompleteAndroidDeviceInfo and copies the package name, version name, version code
 * and Android ID from it.
 */
using UnityEngine;

namespace DravaRio {

    public static class TPDeviceInfo {
        public static string DeviceName {
            get { return SystemInfo.deviceName; }
        }

        public static string DeviceModel {
            get { return SystemInfo.deviceModel; }
        }

        public static string InstallKey { get; private set; }
        public static string BundleId { get; private set; }
        public static string GameVersion { get; private set; }
        public static string GameBuildNumber { get; private set; }

        public static string Gaid { get; private set; }
        public static string AndroidId { get; private set; }
        public static AndroidNativeInfo AndroidNativeInfo { get; private set; }
        public static string Idfa { get; private set; }
        public static string Idfv { get; private set; }

        public static bool PushEnabled { get; private set; }
        public static bool IsTestflightBuild { get; private set; }

        static void SetInstallKey() {
            if (PlayerPrefs.HasKey(TPSystemNames.PlayerPrefs_InstallId)) {
                InstallKey = PlayerPrefs.GetString(TPSystemNames.PlayerPrefs_InstallId);
            } else {
                // On first run a new GUID in hyphenated "D" form (8-4-4-4-12 hex digits) is saved
                // under the install-ID pref, so later launches reuse the same key until prefs are
                // cleared.
                InstallKey = System.Guid.NewGuid().ToString("D");
                PlayerPrefs.SetString(TPSystemNames.PlayerPrefs_InstallId, InstallKey);
            }
        }

        public static void SetDeviceInfo() {
            SetInstallKey();
            IsTestflightBuild = NativeUtils.IsTestflightBuild();
            AndroidNativeInfo = JsonUtility.FromJson<AndroidNativeInfo>(NativeUtils.GetCompleteAndroidDeviceInfo());
            BundleId = AndroidNativeInfo.packageName;
            GameVersion = AndroidNativeInfo.versionName;
            GameBuildNumber = AndroidNativeInfo.versionCode;

            Gaid = NativeUtils.GetGoogleAdvertisingIdSynchronous();

            AndroidId = AndroidNativeInfo.androidId;
        }
    }
}
