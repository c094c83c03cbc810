// Stand-in for Unity's static services: Time from the player's fixed frames, Debug to standard error,
// Application (persistentDataPath from GAME_DATA_DIR), PlayerPrefs kept in a JSON file, Input from typed keys,
// Screen, TextAsset and Resources (src/Resources copied beside the program; art is a blank placeholder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Static services that game code reads: Engine advances Time and Input once per frame,
    /// PlayerPrefs caches a JSON file under persistentDataPath, and Resources finds files by name
    /// under Root and caches results per path and type, giving a blank instance for other asset
    /// types.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is the sum of the frame deltas fed to Advance, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
    }

    public static class Debug
    {
        static void Write(string kind, object m) { Console.Error.WriteLine(kind + m); }
        public static void Log(object m) { Write("", m); }
        public static void LogWarning(object m) { Write("Warning: ", m); }
        public static void LogError(object m) { Write("Error: ", m); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    public static class Application
    {
        static string dataPath;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "crewgame");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool genuine { get { return true; } }
        public static string bundleIdentifier { get { return "com.solroro.crew"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Store; } }
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, object> P
        {
            get
            {
                if (prefs == null)
                    prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return prefs;
            }
        }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(P)); }
        /// <summary>
        /// Each set writes the file at once, whereas Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Set(string k, object v) { P[k] = v; Save(); }
        public static bool HasKey(string k) { return P.ContainsKey(k); }
        public static void DeleteKey(string k) { if (P.Remove(k)) Save(); }
        public static void DeleteAll() { P.Clear(); Save(); }
        public static void SetInt(string k, int v) { Set(k, v); }
        public static void SetFloat(string k, float v) { Set(k, v); }
        public static void SetString(string k, string v) { Set(k, v); }
        public static int GetInt(string k, int d = 0) { object v; return P.TryGetValue(k, out v) && !(v is string) ? Convert.ToInt32(v) : d; }
        public static float GetFloat(string k, float d = 0f) { object v; return P.TryGetValue(k, out v) && !(v is string) ? Convert.ToSingle(v) : d; }
        public static string GetString(string k, string d = "") { object v; return P.TryGetValue(k, out v) && v is string ? (string)v : d; }
    }

    public enum TouchPhase { Began, Moved }
    public struct Touch { public Vector2 deltaPosition; public TouchPhase phase; }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), queued = new HashSet<KeyCode>(), releasing = new HashSet<KeyCode>();
        public static void PressKey(KeyCode k) { queued.Add(k); }
        internal static void BeginFrame()
        {
            up.Clear(); foreach (var k in releasing) up.Add(k); releasing.Clear();
            foreach (var k in down) releasing.Add(k); down.Clear();
            foreach (var k in queued) down.Add(k); queued.Clear();
        }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        /// <summary>
        /// Unity's GetKey stays true while a key is held; here it is true only in the frame the key
        /// was queued for, like GetKeyDown.
        /// </summary>
        public static bool GetKey(KeyCode k) { return down.Contains(k); }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Touch[] touches { get { return new Touch[0]; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, whereas Unity reports the real display.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
    }

    public class TextAsset : Object
    {
        readonly string _text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; }
        public string text { get { return _text; } }
        public override string ToString() { return _text; }
    }

    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            var file = FindFile(path);
            Object result = null;
            if (file != null && (type == typeof(GameObject) || (type == typeof(Object) && path.StartsWith("Prefabs/"))))
                result = Views.LoadAsset(File.ReadAllText(file), Path.GetFileNameWithoutExtension(file));
            else if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
                result = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            else if (type != typeof(Object) && type != typeof(GameObject) && type != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(type))
                result = Placeholder(type, path);
            else if (file == null && type == typeof(Object) && !Path.HasExtension(path))
                result = Placeholder(typeof(Texture2D), path);
            else if (file != null && typeof(Component).IsAssignableFrom(type))
                result = ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            if (result == null) return null;
            return cache[key] = result;
        }
        static Object Placeholder(Type type, string path)
        {
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            var o = (Object)Activator.CreateInstance(type);
            o.name = Path.GetFileName(path);
            return o;
        }
        static string FindFile(string path)
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }
    }
}
