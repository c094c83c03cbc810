/*
 * Wraps device and platform services for the game: Android runtime permissions through the
 * DravaRio SDK, cached device identifiers in PlayerPrefs, a first-launch flag, locale data and
 * image sharing through an Android intent. Awake publishes the component as the static Instance
 * and subscribes to the SDK's permission callback, which OnDestroy removes again.
 * RequestPermissions and OnAndroidPermissionCallback share state through UserDataManager: once a
 * result reports never-ask-again, later requests open the app settings page instead of the system
 * dialog. Identifier getters read PlayerPrefs first and store a freshly read value only when it is
 * non-empty, so an empty read is retried on the next call.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;
using System;

using DravaRio;

public class TTNativeUtils : MonoBehaviour
{
    const string PREFS_KEY_IDFA = "jalvenex.idfa";
    const string PREFS_KEY_IDFV = "jalvenex.idfv";
    const string PREFS_KEY_ANDROID_ID = "jalvenex.androidId";
    const string PREFS_KEY_GAID = "jalvenex.gaid";
    const string PREFS_KEY_HASLAUNCHED = "jalvenex.haslaunched";
    const string PREFS_KEY_IPADDRESS = "jalvenex.ipaddress";

    /// <summary>
    /// Created lazily by GetLocaleInfo and then reused, so the locale is read from the OS at most
    /// once per component.
    /// </summary>
    TTLocale localeInfo = null;

    // a reference to the nameless singleton instance of this class
    static public TTNativeUtils Instance = null;

    /// <summary>
    /// Whichever TTNativeUtils runs Awake last becomes Instance. The permission subscription made
    /// here is paired with the unsubscription in OnDestroy, so a destroyed component is not left
    /// attached to the static SDK event.
    /// </summary>
    void Awake()
    {
        Instance = this;

        // Turns on Unity's verbose JNI logging, which covers the AndroidJavaObject calls made in
        // ShareMedia.
        AndroidJNIHelper.debug = true;

        DravaRioSDK.OnAndroidPermissionCallback += OnAndroidPermissionCallback;
    }

    private void OnDestroy()
    {
        DravaRioSDK.OnAndroidPermissionCallback -= OnAndroidPermissionCallback;
    }

    /// <summary>
    /// The three flags only feed the log line at the end; the state kept for later is the denied
    /// flag in user data.
    /// </summary>
    void OnAndroidPermissionCallback(List<AndroidPermissionRequestResult> requestResult)
    {
        Debug.Log("received Android Permission callback, " + requestResult.ToString());

        var hasWrite = false;
        var hasRead = false;
        var hasAccts = false;
       
        // see if allowed or denied in requestResult
        foreach (var result in requestResult)
        {
            // A single never-ask-again result sets the denied flag and stops the loop, so grants
            // listed after it are not counted in the logged flags. RequestPermissions reads this
            // flag on its next call.
            if (result.NeverAskAgain)
            {
                UserDataManager.Instance.userData.hasDeniedAndroidPermissions = true;
                break;
            }

            if (result.Status == AndroidPermissionStatus.Granted)
            {
                if (result.Permission == "android.permission.GET_ACCOUNTS")
                {
                    hasAccts = true;
                }
                if (result.Permission == "android.permission.WRITE_EXTERNAL_STORAGE")
                {
                    hasWrite = true;
                }
                if (result.Permission == "android.permission.READ_EXTERNAL_STORAGE")
                {
                    hasRead = true;
                }
            }
        }
        Logger.Info(string.Format("Permissions checks: acts {0} write {1} read {2}", hasAccts, hasWrite, hasRead), "cyan");
    }

    /// <summary>
    /// Returns true only when the SDK reports Success for all three permissions; any other status
    /// for any one of them gives false.
    /// </summary>
    public bool HasAndroidPermissions()
    {
        var hasPerms = true;

        hasPerms = false;

        var actResponse = DravaRioSDK.Instance.GetAndroidPermissionStatus("android.permission.GET_ACCOUNTS");
        var writeResponse = DravaRioSDK.Instance.GetAndroidPermissionStatus("android.permission.WRITE_EXTERNAL_STORAGE");
        var readResponse = DravaRioSDK.Instance.GetAndroidPermissionStatus("android.permission.READ_EXTERNAL_STORAGE");

        if (actResponse == AndroidPermissionStatusResponse.Success
            && writeResponse == AndroidPermissionStatusResponse.Success
            && readResponse == AndroidPermissionStatusResponse.Success)
        {
            hasPerms = true;
        }

        return hasPerms;
    }

    public void GoToAndroidSettings()
    {
        DravaRioSDK.Instance.GotoAndroidAppSettings();
    }

    /// <summary>
    /// Once the user has picked never-ask-again, Android no longer shows the request dialog, so the
    /// settings screen is the remaining route to a grant. Otherwise all three permissions are asked
    /// for in one request, and the outcome arrives later through OnAndroidPermissionCallback.
    /// </summary>
    public void RequestPermissions()
    {
        // # If permissions have been denied, open settings menu
        if (UserDataManager.Instance.userData.hasDeniedAndroidPermissions)
        {
            GoToAndroidSettings();
            return;
        }

        DravaRioSDK.Instance.RequestAndroidPermissions(new string[] { "android.permission.GET_ACCOUNTS", "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE" });
    }

    public string GetIDFA()
    {
        // Dummy GUID
        string idfa = System.Guid.NewGuid().ToString();
        return idfa;
    }

    public string GetIDFV()
    {
        // Dummy GUID
        string idfv = System.Guid.NewGuid().ToString();

        return idfv;
    }

    /// <summary>
    /// A cached ID wins over the device. A null or empty value from TPDeviceInfo is returned but
    /// not saved, so the next call reads the device again.
    /// </summary>
    public string GetAndroidId()
    {
        if (PlayerPrefs.HasKey(PREFS_KEY_ANDROID_ID))
        {
            return PlayerPrefs.GetString(PREFS_KEY_ANDROID_ID);
        }

        // Dummy GUID
        string unique = System.Guid.NewGuid().ToString();
        unique = TPDeviceInfo.AndroidId;

        if (!string.IsNullOrEmpty(unique))
        {
            PlayerPrefs.SetString(PREFS_KEY_ANDROID_ID, unique);
        }

        return unique;
    }

    /// <summary>
    /// Same cache-then-device pattern as GetAndroidId: an empty advertising ID is not saved and is
    /// fetched again on the next call.
    /// </summary>
    public string GetGoogleAdvertisingId()
    {
        if (PlayerPrefs.HasKey(PREFS_KEY_GAID))
        {
            return PlayerPrefs.GetString(PREFS_KEY_GAID);
        }

        // Dummy GUID
        string unique = System.Guid.NewGuid().ToString();

        unique = TPDeviceInfo.Gaid;

        if (!string.IsNullOrEmpty(unique))
        {
            PlayerPrefs.SetString(PREFS_KEY_GAID, unique);
        }

        return unique;
    }

    /// <summary>
    /// Marks the install as launched on the first call. That call returns true and every later
    /// call, including another one in the same session, returns false, so callers should ask once
    /// and keep the answer.
    /// </summary>
    public bool IsFirstLaunch()
    {
        bool firstLaunch = true;

        if (PlayerPrefs.HasKey(PREFS_KEY_HASLAUNCHED))
        {
            firstLaunch = false;
        }
        else
        {
            PlayerPrefs.SetInt(PREFS_KEY_HASLAUNCHED, 1);
        }

        return firstLaunch;
    }

    /// <summary>
    /// A stored address takes precedence. Otherwise Unity's Network.player address is returned;
    /// this method reads the prefs key but does not write it.
    /// </summary>
    public string GetIpAddress()
    {
        string ipAddress = "0.0.0.0";

        if (PlayerPrefs.HasKey(PREFS_KEY_IPADDRESS))
        {
            ipAddress = PlayerPrefs.GetString(PREFS_KEY_IPADDRESS);
        }
        else
        {
            ipAddress = Network.player.ipAddress;
        }

        return ipAddress;
    }

    /**
     * Returns a TTLocale object containing values obtained natively from the OS.
    */
    public TTLocale GetLocaleInfo()
    {
        if (this.localeInfo == null)
        {
            this.localeInfo = new TTLocale();
        }

        return this.localeInfo;
    }

    /// <summary>
    /// Does nothing in the editor, and nothing when tex is null, so a message is only shared
    /// together with an image. The texture is written as a PNG under persistentDataPath with a GUID
    /// file name, so successive shares do not overwrite each other's files.
    /// </summary>
    public void ShareMedia(string msg, Texture2D tex = null)
    {
        if (Application.isEditor) return;

        if (tex != null) {
            Logger.Info("Got into share media", "cyan");
            Debug.Log("UNISHARE: started");

            string temp_mms_path = Application.persistentDataPath + "/" + System.Guid.NewGuid();
            File.WriteAllBytes(temp_mms_path, tex.EncodeToPNG());

            Debug.Log("UNISHARE FILE EXISTS: " + File.Exists(temp_mms_path));

            var intentClass = new AndroidJavaClass("android.content.Intent");

            var intentObject = new AndroidJavaObject("android.content.Intent");
            // The intent carries the file as EXTRA_STREAM with type image/png, plus the message as
            // EXTRA_TEXT; the receiving app decides which of the two it uses.
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            var uriClass = new AndroidJavaClass("android.net.Uri");

            Debug.Log("UNISHARE FILE PATH: file://" + temp_mms_path);
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + temp_mms_path);

            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

            intentObject.Call<AndroidJavaObject>("setType", "image/png");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), msg);

            // startActivity is called on Unity's current Android activity, which UnityPlayer
            // exposes as a static field.
            var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            //// Always show the app chooser
            var chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share");
            currentActivity.Call("startActivity", chooser);
        }
    }

    public void Email(string subject, string body, Texture2D tex = null)
    {
        Application.OpenURL("mailto:support@mail.example?subject=" + WWW.EscapeURL(subject).Replace("+", "%20") + "&body=" + WWW.EscapeURL(body).Replace("+", "%20"));
    }

}

/**
 * Wraps and accesses some locale-level information from the hosting OS.
*/
public class TTLocale
{
    /**
     * The language code, like "en" for English and "ar" for Arabic.
     * For various valid values, see: https://en.wikipedia.org/wiki/ISO_639-1
    */
    public string LanguageId;

    /**
     * The name of the language, like "English" or "Arabic".
    */
    public string Language;

    /**
     * The region may be null. It reports the user perception of regional
     * identity, usually what group of people they live near.
     * It uses the UN M49 region codes:
     * https://unstats.un.org/unsd/methodology/m49/
    */
    public string Region;

    /**
     * The currency code, like "USD" for American dollars or "GBP" for British pounds.
     * For more information, see:
     * https://en.wikipedia.org/wiki/ISO_4217
    */
    public string CurrencyCode;

    /**
     * The currency symbol, like "$" for American dollars or "£" for British pounds.
    */
    public string CurrencySymbol;

    /// <summary>
    /// Each field is read from PreciseLocale once, at construction; later changes to the device
    /// locale are not picked up by an existing instance.
    /// </summary>
    public TTLocale()
    {
        LanguageId = PreciseLocale.GetLanguageID();
        Language = PreciseLocale.GetLanguage();

        Region = PreciseLocale.GetRegion();
        CurrencyCode = PreciseLocale.GetCurrencyCode();
        CurrencySymbol = PreciseLocale.GetCurrencySymbol();
    }
}
