/*
 * Thin C# wrappers over Java static methods, reached through Unity's AndroidJavaClass bridge. Most
 * getters go through GetNativeAndroidStringValue, which passes the current Unity activity to an
 * app-info method and returns its string, optionally URL-escaped. Readiness signals, push setup,
 * local notifications, alerts and the test crash call the support class instead, and the
 * advertising id comes from Google Play services. Classes and methods are looked up by name when
 * each call runs, so every constant below must match the Java side exactly.
 */
using NativeJSON;
using System;
using System.Text;
using UnityEngine;

namespace DravaRio
{
    public class NativeUtils
    {
        /// <summary>
        /// Initial StringBuilder capacities only; a longer native value makes the builder grow and
        /// is never cut to this length.
        /// </summary>
        private const int LENGTH_32 = 32;
        private const int LENGTH_64 = 64;
        private const int LENGTH_256 = 256;

        /// <summary>
        /// These names are resolved through JNI only when a call runs, so a typo or a renamed Java
        /// member shows up as an exception at run time, not at compile time.
        /// </summary>
        private const string ANDROID_CLASS_UNITY_PLAYER = "com.unity3d.player.UnityPlayer";
        private const string ANDROID_CLASS_ADVERTISING_ID_CLIENT = "com.google.android.gms.ads.identifier.AdvertisingIdClient";
        private const string ANDROID_CLASS_NATIVE_APP_INFO = "com.dravario.unitytools.NativeAppInfo";
        private const string ANDROID_CLASS_UNITY_SUPPORT = "com.dravario.unitytools.UnitySupport";

        private const string ANDROID_METHOD_UNITY_READY = "setUnityIsReady";
        private const string ANDROID_METHOD_TRACKING_READY = "setTrackingIsReady";
        private const string ANDROID_METHOD_GET_ANDROID_ID = "getAndroidId";
        private const string ANDROID_METHOD_GET_PACKAGE_NAME = "getPackageName";
        private const string ANDROID_METHOD_GET_VERSION_NAME = "getVersionName";
        private const string ANDROID_METHOD_GET_VERSION_CODE = "getVersionCode";
        private const string ANDROID_METHOD_CRASH_OUT_OF_RANGE = "crashWithOutOfRange";
        private const string ANDROID_METHOD_SHOW_ALERT = "showAlert";
        private const string ANDROID_METHOD_REGISTER_WITH_GCM = "registerWithGcm";
        private const string ANDRIOD_METHOD_SET_CUSTOM_PUSH_ICON = "setNotificationsIconResourceName";
        private const string ANDRIOD_METHOD_SET_CUSTOM_PUSH_SOUND = "setNotificationsSoundResourceName";
        private const string ANDROID_METHOD_SCHEDULE_LOCAL_NOTIF = "scheduleLocalNotification";
        private const string ANDROID_METHOD_CLEAR_ALL_LOCAL_NOTIFS = "clearAllLocalNotifications";
        private const string ANDROID_METHOD_GET_COMPLETE_DEVICE_DATA = "getCompleteDeviceInfo";
        
        /// <summary>
        /// Passes the current Unity activity to the named static method of the app-info class and
        /// returns its string. Any exception is caught and logged and an empty string returned in
        /// place of the value, so callers get no error text as data; both class wrappers are
        /// disposed when the using blocks end.
        /// </summary>
        private static string GetNativeAndroidStringValue(string methodName)
        {

            var str = string.Empty;
            try
            {
                using (var nativeAppClass = new AndroidJavaClass(ANDROID_CLASS_NATIVE_APP_INFO))
                using (var unityClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_PLAYER))
                {
                    var currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
                    str = nativeAppClass.CallStatic<string>(methodName, currentActivity);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Could not read " + methodName + ": " + e.Message);
            }

            return str;
            

        }


        /// <summary>
        /// The value is always URL-escaped; it is empty when GetNativeAndroidStringValue could not
        /// read it.
        /// </summary>
        public static string GetAndroidID()
        {
            var id = new StringBuilder(LENGTH_32);
            id.Append(WWW.EscapeURL(NativeUtils.GetNativeAndroidStringValue(ANDROID_METHOD_GET_ANDROID_ID)));
            return id.ToString();
        }

        /// <summary>
        /// Returns the helper's device data unescaped, unlike the other getters.
        /// </summary>
        public static string GetCompleteAndroidDeviceInfo()
        {
            var id = new StringBuilder();
            id.Append(NativeUtils.GetNativeAndroidStringValue(ANDROID_METHOD_GET_COMPLETE_DEVICE_DATA));
            return id.ToString();
        }

        public static string GetIosVersion(bool escape = true)
        {
            var version = new StringBuilder(NativeUtils.LENGTH_32);
            return escape ? WWW.EscapeURL(version.ToString()) : version.ToString();
        }

        public static string GetIosDeviceFamily(bool escape = true)
        {
            var family = new StringBuilder(NativeUtils.LENGTH_32);
            return escape ? WWW.EscapeURL(family.ToString()) : family.ToString();
        }

        public static void UnityIsReady()
        {
            using (var supportClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_SUPPORT))
            {
                supportClass.CallStatic(ANDROID_METHOD_UNITY_READY);
            }
        }

        /// <summary>
        /// Returns an empty string in every case; as in UnityIsReady, an exception from the Java
        /// call is not caught here.
        /// </summary>
        public static string TrackingIsReady()
        {
            using (var supportClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_SUPPORT))
                supportClass.CallStatic(ANDROID_METHOD_TRACKING_READY);
            return String.Empty;
        }

        /// <summary>
        /// The escape flag picks between URL-escaped and raw text, so a version name containing
        /// spaces keeps them only when escape is false.
        /// </summary>
        public static string GetAppVersion(bool escape=true)
        {
            var version = new StringBuilder(NativeUtils.LENGTH_32);
            version.Append(GetNativeAndroidStringValue(ANDROID_METHOD_GET_VERSION_NAME));
            return escape ? WWW.EscapeURL(version.ToString()) : version.ToString();
        }

        /// <summary>
        /// The version code comes back from Java as a string, so it is escaped like any other text
        /// when escape is true.
        /// </summary>
        public static string GetAppBuildNumber(bool escape = true)
        {
            var build = new StringBuilder(NativeUtils.LENGTH_32);
            build.Append(NativeUtils.GetNativeAndroidStringValue(ANDROID_METHOD_GET_VERSION_CODE));
            return escape ? WWW.EscapeURL(build.ToString()) : build.ToString();
        }

        public static string GetBundleId(bool escape = true)
        {
            var bundleId = new StringBuilder(NativeUtils.LENGTH_64);
            bundleId.Append(NativeUtils.GetNativeAndroidStringValue(ANDROID_METHOD_GET_PACKAGE_NAME));
            return escape ? WWW.EscapeURL(bundleId.ToString()) : bundleId.ToString();
        }

        public static bool GetPushNotificationsEnabled()
        {
            return true;
        }

        public static bool IsTestflightBuild()
        {
            return false;
        }

        /// <summary>
        /// Asks Google Play services for the advertising id info for the current activity and reads
        /// its id. The call runs on the calling thread and waits for the answer; any exception is
        /// logged and turned into an empty string, so an empty result means the id could not be
        /// read.
        /// </summary>
        public static string GetGoogleAdvertisingIdSynchronous()
        {
            try
            {
                var unityPlayer = new AndroidJavaClass(ANDROID_CLASS_UNITY_PLAYER);
                var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass googleAdvertisingClass = new AndroidJavaClass(ANDROID_CLASS_ADVERTISING_ID_CLIENT);
                AndroidJavaObject googleAdvertisingInfoClass = googleAdvertisingClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
                var id = googleAdvertisingInfoClass.Call<string>("getId").ToString();
                Debug.Log("GetGoogleAdvertisingIdSynchronous Got GAID: " + id);

                return id;
            }
            catch (Exception e)
            {
                Debug.Log("Could not retrieve GAID: " + e.Message);
                return string.Empty;
            }

        }

        /// <summary>
        /// This and the following command wrappers do not catch exceptions, so a missing Java class
        /// or method throws to the caller.
        /// </summary>
        public static void RegisterWithGcm(string senderId)
        {
            using (var supportClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_SUPPORT))
            {
                supportClass.CallStatic(ANDROID_METHOD_REGISTER_WITH_GCM, senderId);
            }
        }

        /// <summary>
        /// The resource name is passed on unchanged, with no check for null or empty text here.
        /// </summary>
        public static void SetCustomPushNotificationIconResource(string resourceName)
        {
            using (var supportClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_SUPPORT))
            {
                supportClass.CallStatic(ANDRIOD_METHOD_SET_CUSTOM_PUSH_ICON, resourceName);
            }
        }

        public static void SetCustomPushNotificationSoundResource(string resourceName)
        {
            using (var supportClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_SUPPORT))
            {
                supportClass.CallStatic(ANDRIOD_METHOD_SET_CUSTOM_PUSH_SOUND, resourceName);
            }
        }

        /// <summary>
        /// The delay is a whole number of seconds sent with the current activity, title and
        /// message; the activity wrapper is disposed with both class wrappers when the call
        /// returns.
        /// </summary>
        public static void ScheduleLocalNotification(string title, string message, int delayInSeconds)
        {
            using (var supportClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_SUPPORT))
            using (var unityPlayerClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_PLAYER))
            using (var currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                supportClass.CallStatic(ANDROID_METHOD_SCHEDULE_LOCAL_NOTIF, currentActivity, title, message, delayInSeconds);
            }
        }

        public static void ClearAllLocalNotifications()
        {
            using (var supportClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_SUPPORT))
            using (var unityPlayerClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_PLAYER))
            using (var currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                supportClass.CallStatic(ANDROID_METHOD_CLEAR_ALL_LOCAL_NOTIFS, currentActivity);
            }
        }

        /// <summary>
        /// JsonUtility.ToJson writes only the fields Unity can serialize on DialogConfig, and the
        /// Java side receives that JSON text together with the current activity.
        /// </summary>
        public static void ShowNativeAlert(DialogConfig config)
        {
            var serializedConfig = JsonUtility.ToJson(config);
            using (var supportClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_SUPPORT))
            using (var unityPlayerClass = new AndroidJavaClass(ANDROID_CLASS_UNITY_PLAYER))
            using (var currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                supportClass.CallStatic(ANDROID_METHOD_SHOW_ALERT, currentActivity, serializedConfig);
            }
        }

        /// <summary>
        /// Unlike the other helpers, this builds an instance of the support class, which needs a
        /// callable no-argument Java constructor, before the static call that raises the test
        /// crash.
        /// </summary>
        public static void ForceNativeException()
        {
            using (var unitySupportClass = new AndroidJavaObject(ANDROID_CLASS_UNITY_SUPPORT))
            {
                unitySupportClass.CallStatic(ANDROID_METHOD_CRASH_OUT_OF_RANGE);
            }
        }
    }
}
