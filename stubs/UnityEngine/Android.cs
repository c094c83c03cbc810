// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNIHelper) and the device
// behind it. The Java classes and members the game names are answered from this machine: device info, the
// android and advertising ids (made once, kept in device_ids.json in Application.persistentDataPath), runtime
// permissions (granted unless GAME_DENY_PERMISSIONS=1), share intents, alerts (answered "positive" on the next
// frame) and local notifications. Notifications, shares, alerts and permission requests are appended as JSON
// lines to device.log in the same folder and logged. Unknown calls are logged and answer default(T).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class AndroidJNIHelper
    {
        public static bool debug { get; set; }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        internal AndroidJavaObject(string className, bool isClass) { this.className = className; }
        /// <summary>
        /// The constructor arguments are ignored here, so no Java constructor runs; Unity passes
        /// them to the Java class's constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) : this(className, false) { }

        public void Call(string methodName, params object[] args) { AndroidDevice.Invoke(this, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return AndroidDevice.As<T>(AndroidDevice.Invoke(this, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { AndroidDevice.Static(className, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return AndroidDevice.As<T>(AndroidDevice.Static(className, methodName, args)); }
        public T GetStatic<T>(string fieldName) { return AndroidDevice.As<T>(AndroidDevice.StaticField(className, fieldName)); }
        /// <summary>
        /// Dispose does nothing in this stub, whereas Unity's releases the object's Java reference.
        /// </summary>
        public void Dispose() { }
        public override string ToString() { object v; return fields.TryGetValue("value", out v) ? (string)v : className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    static class AndroidDevice
    {
        const string Support = "com.dravario.unitytools.UnitySupport.", AppInfo = "com.dravario.unitytools.NativeAppInfo.";
        const string Intent = "android.content.Intent", ExtraIntent = "android.intent.extra.INTENT";
        static readonly AndroidJavaObject activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        static readonly object gate = new object();
        static readonly Queue<(string obj, string method, string arg)> unityMessages = new Queue<(string, string, string)>();

        static bool Denied { get { return Environment.GetEnvironmentVariable("GAME_DENY_PERMISSIONS") == "1"; } }

        internal static T As<T>(object v)
        {
            if (v == null) return default(T);
            if (v is T) return (T)v;
            if (typeof(T) == typeof(string)) return (T)(object)v.ToString();
            return (T)Convert.ChangeType(v, typeof(T));
        }

        internal static object StaticField(string cls, string name)
        {
            switch (cls + "." + name)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity": return activity;
                case Intent + ".ACTION_SEND": return "android.intent.action.SEND";
                case Intent + ".EXTRA_STREAM": return "android.intent.extra.STREAM";
                case Intent + ".EXTRA_TEXT": return "android.intent.extra.TEXT";
            }
            return Unknown(cls + "." + name);
        }

        internal static object Static(string cls, string m, object[] a)
        {
            switch (cls + "." + m)
            {
                case AppInfo + "getAndroidId": return Id("androidId");
                case AppInfo + "getPackageName": return Application.bundleIdentifier;
                case AppInfo + "getVersionName": return VersionName();
                case AppInfo + "getVersionCode": return VersionCode();
                case AppInfo + "getCompleteDeviceInfo":
                    return new JObject
                    {
                        ["packageName"] = Application.bundleIdentifier, ["versionName"] = VersionName(), ["versionCode"] = VersionCode(),
                        ["androidId"] = Id("androidId"), ["deviceFamily"] = SystemInfo.deviceModel,
                        ["osVersionRelease"] = Environment.OSVersion.Version.ToString()
                    }.ToString(Formatting.None);
                case "com.google.android.gms.ads.identifier.AdvertisingIdClient.getAdvertisingIdInfo":
                    return new AndroidJavaObject("com.google.android.gms.ads.identifier.AdvertisingIdClient$Info");
                case "android.net.Uri.parse":
                    var uri = new AndroidJavaObject("android.net.Uri"); uri.fields["value"] = a[0]; return uri;
                case Intent + ".createChooser":
                    var chooser = new AndroidJavaObject(Intent);
                    chooser.fields["action"] = "android.intent.action.CHOOSER";
                    chooser.fields[ExtraIntent] = a[0]; chooser.fields["android.intent.extra.TITLE"] = a[1];
                    return chooser;
                case Support + "scheduleLocalNotification":
                    int delay = Convert.ToInt32(a[3]);
                    Record("notification_scheduled", new JObject { ["title"] = (string)a[1], ["message"] = (string)a[2], ["delaySeconds"] = delay, ["fireAt"] = DateTime.UtcNow.AddSeconds(delay).ToString("o") });
                    return null;
                case Support + "clearAllLocalNotifications": Record("notifications_cleared", new JObject()); return null;
                case Support + "checkPermission": return Denied ? -1 : 0;
                case Support + "requestPermissions":
                    var perms = JArray.Parse((string)a[1]);
                    var answer = new JArray(perms.Select(p => new JObject { ["permission"] = p, ["status"] = Denied ? -1 : 0, ["neverAskAgain"] = false }));
                    Record("permissions_requested", new JObject { ["answers"] = answer });
                    return answer.ToString(Formatting.None);
                case Support + "openAppSettings": Record("app_settings_opened", new JObject()); return true;
                case Support + "showAlert":
                    var config = JObject.Parse((string)a[1]);
                    Record("alert", config);
                    SendToUnity((string)config["callbackObject"], (string)config["callbackMethod"], "positive");
                    return null;
                case Support + "crashWithOutOfRange":
                    // The Java-side failure arrives here as a C# IndexOutOfRangeException; in
                    // Unity an exception thrown on the Java side reaches C# as an
                    // AndroidJavaException.
                    throw new IndexOutOfRangeException("java.lang.ArrayIndexOutOfBoundsException: length=0; index=1");
                case Support + "setUnityIsReady":
                case Support + "setTrackingIsReady":
                case Support + "registerWithGcm":
                case Support + "setNotificationsIconResourceName":
                case Support + "setNotificationsSoundResourceName":
                    Debug.Log("Device: " + m + "(" + string.Join(", ", a) + ")");
                    return null;
            }
            return Unknown(cls + "." + m);
        }

        internal static object Invoke(AndroidJavaObject o, string m, object[] a)
        {
            switch (o.className + "." + m)
            {
                case Intent + ".setAction": o.fields["action"] = a[0]; return o;
                case Intent + ".setType": o.fields["type"] = a[0]; return o;
                case Intent + ".putExtra": o.fields[(string)a[0]] = a[1]; return o;
                case "com.google.android.gms.ads.identifier.AdvertisingIdClient$Info.getId": return Id("advertisingId");
                case "com.unity3d.player.UnityPlayerActivity.startActivity":
                    var intent = (AndroidJavaObject)a[0];
                    var target = intent.fields.TryGetValue(ExtraIntent, out var inner) ? (AndroidJavaObject)inner : intent;
                    var rec = new JObject();
                    foreach (var kv in target.fields) rec[kv.Key] = kv.Value == null ? null : kv.Value.ToString();
                    if (intent.fields.TryGetValue("android.intent.extra.TITLE", out var title)) rec["chooserTitle"] = title.ToString();
                    Record("share", rec);
                    return null;
            }
            return Unknown(o.className + "." + m);
        }

        /// <summary>
        /// An unknown call only logs a warning, and the caller gets null (default(T) after As). In
        /// Unity, a missing Java class, method or field throws an AndroidJavaException instead.
        /// </summary>
        static object Unknown(string what)
        {
            Debug.LogWarning("Device: unknown Android call " + what);
            return null;
        }

        // Messages the Java side sends back to a named object (UnitySendMessage), delivered on the next frame.
        static void SendToUnity(string obj, string method, string arg)
        {
            lock (gate) unityMessages.Enqueue((obj, method, arg));
            Engine.AddFrameHook(DeliverMessages);
        }
        static void DeliverMessages()
        {
            while (true)
            {
                (string obj, string method, string arg) msg;
                lock (gate) { if (unityMessages.Count == 0) return; msg = unityMessages.Dequeue(); }
                var go = GameObject.Find(msg.obj);
                if (go != null) go.SendMessage(msg.method, msg.arg, SendMessageOptions.DontRequireReceiver);
                else Debug.LogWarning("Device: no object " + msg.obj + " for " + msg.method);
            }
        }

        static void Record(string evt, JObject data)
        {
            var line = new JObject { ["time"] = DateTime.UtcNow.ToString("o"), ["event"] = evt };
            line.Merge(data);
            var text = line.ToString(Formatting.None);
            lock (gate) File.AppendAllText(Path.Combine(Application.persistentDataPath, "device.log"), text + "\n");
            Debug.Log("Device: " + text);
        }

        // The ids are made on first use and kept for this data folder, like a device's.
        static string Id(string key)
        {
            lock (gate)
            {
                var file = Path.Combine(Application.persistentDataPath, "device_ids.json");
                var ids = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                if (ids[key] == null)
                {
                    ids[key] = key == "androidId" ? Guid.NewGuid().ToString("N").Substring(0, 16) : Guid.NewGuid().ToString();
                    File.WriteAllText(file, ids.ToString());
                }
                return (string)ids[key];
            }
        }

        // The installed package's version is the game program's assembly version.
        static Version GameVersion()
        {
            var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == "Game");
            return (asm ?? System.Reflection.Assembly.GetEntryAssembly())?.GetName().Version ?? new Version(1, 0, 0, 1);
        }
        static string VersionName() { return GameVersion().ToString(3); }
        static string VersionCode() { return Math.Max(1, GameVersion().Revision).ToString(); }
    }
}
