// Stand-in for Unity's rendering, audio, animation, physics-shape and device components and assets as value
// holders (no drawing, no sound): Camera, Renderer, Material, textures (EncodeToPNG writes a real blank PNG),
// AudioClip/AudioSource, legacy Animation with clip events, Animator, colliders, Cloth, TextMesh, GUIText, GUI,
// LayerMask, SystemInfo and Network from this machine, ScriptableObject, QualitySettings, RenderSettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f;
        public bool orthographic;
        public RenderTexture targetTexture;

        // The first enabled camera tagged MainCamera among the active objects.
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }

        // Screen pixels to world: the view's half height is orthographicSize (or z * tan(fov/2)) and x follows the aspect.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
            float half = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            var local = new Vector3((p.x / w * 2f - 1f) * half * w / h, (p.y / h * 2f - 1f) * half, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Renderer : Component
    {
        // The material assets; a renderer with none set holds one blank material.
        public Material[] sharedMaterials;
        [NonSerialized] bool instanced;

        Material[] Shared() { if (sharedMaterials == null || sharedMaterials.Length == 0) sharedMaterials = new[] { new Material() }; return sharedMaterials; }
        public Material sharedMaterial { get { return Shared()[0]; } set { Shared()[0] = value; } }
        // Like Unity, the first read of material(s) gives this renderer its own copies.
        public Material[] materials
        {
            get
            {
                if (!instanced) { instanced = true; sharedMaterials = Shared().Select(m => m == null ? null : new Material(m)).ToArray(); }
                return (Material[])Shared().Clone();
            }
            set { sharedMaterials = value; instanced = true; }
        }
        public Material material { get { return materials[0]; } set { Shared()[0] = value; instanced = true; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            scales = new Dictionary<string, Vector2>(source.scales);
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string name, Color c) { colors[name] = c; }
        public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetTexture(string name, Texture t) { textures[name] = t; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
        public void SetTextureScale(string name, Vector2 s) { scales[name] = s; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; } = 64;
        public int height { get; protected set; } = 64;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

        // There is no screen to read, so the pixels stay blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Apply does nothing here, since there is no GPU copy to update; Unity's uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // A real PNG of this size with blank (zero) pixels: RGB for RGB24, RGBA otherwise.
        public byte[] EncodeToPNG()
        {
            int bpp = format == TextureFormat.RGB24 ? 3 : 4;
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            BE(ihdr, 0, width); BE(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = (byte)(bpp == 3 ? 2 : 6);
            Chunk(png, "IHDR", ihdr);
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * bpp];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4]; BE(c, 0, (int)~crc); s.Write(c, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        // Nothing lives on a GPU here, so the texture always exists.
        public bool IsCreated() { return true; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    // Plays silently: keeps the playing state; a non-looping clip ends after its length (placeholders are 0 s long).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute, playOnAwake = true;
        [NonSerialized] bool playing;
        [NonSerialized] float time;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = clip != null; time = 0f; }
        public void Stop() { playing = false; }
        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { playing = false; }
        void Update()
        {
            if (!playing || loop) return;
            time += Time.unscaledDeltaTime;
            if (time >= clip.length) playing = false;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public SendMessageOptions messageOptions;
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> added = new List<AnimationEvent>();
        public float length { get; internal set; }
        public void AddEvent(AnimationEvent e) { added.Add(e); }
        public AnimationEvent[] events { get { return added.ToArray(); } }
        internal List<AnimationEvent> Events { get { return added; } }
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get { return clip.name; } }
        public float length { get { return clip.length; } }
        public float time, speed = 1f;
    }

    // Legacy Animation. The clips come from the view file as "name:seconds" entries (clips = gallop:0.8|idle:2); the
    // first is the default clip, played on enable when playAutomatically is set; wrapMode = Loop makes them loop.
    // Each frame the playing state advances by deltaTime * speed and the clip's events whose time it passes are
    // sent to this object with SendMessage.
    public class Animation : Behaviour
    {
        public string[] clips;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] List<AnimationState> states;
        [NonSerialized] string[] statesFrom;
        [NonSerialized] AnimationState playing;

        List<AnimationState> States
        {
            get
            {
                if (states == null || !ReferenceEquals(statesFrom, clips))
                {
                    statesFrom = clips;
                    states = new List<AnimationState>();
                    foreach (var c in clips ?? new string[0])
                    {
                        var p = c.Split(':');
                        var clip = new AnimationClip { name = p[0].Trim(), length = p.Length > 1 ? float.Parse(p[1], CultureInfo.InvariantCulture) : 1f };
                        states.Add(new AnimationState { clip = clip });
                    }
                }
                return states;
            }
        }
        public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }
        public AnimationClip clip { get { return States.Count > 0 ? States[0].clip : null; } }
        public bool Play() { return clip != null && Play(clip.name); }
        // A clip that is already playing goes on without rewinding, as in Unity.
        public bool Play(string name)
        {
            var s = this[name];
            if (s == null) return false;
            if (s != playing) { s.time = 0f; playing = s; }
            return true;
        }
        /// <summary>
        /// The switch happens at once with no blending, unlike Unity, whose CrossFade fades over
        /// 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string name) { Play(name); }

        void OnEnable() { if (playAutomatically && playing == null) Play(); }

        void Update()
        {
            var s = playing;
            if (s == null || s.speed <= 0f) return;
            float len = s.length, prev = s.time, now = prev + Time.deltaTime * s.speed;
            bool loops = wrapMode == WrapMode.Loop && len > 0f;
            s.time = now;
            if (!loops && now >= len) { playing = null; now = len; }
            var due = new List<(float at, AnimationEvent e)>();
            foreach (var e in s.clip.Events)
            {
                if (!loops) { if (e.time > prev && e.time <= now) due.Add((e.time, e)); continue; }
                for (double k = Math.Floor(prev / len); k * len <= now; k++)
                {
                    float at = (float)(k * len) + e.time;
                    if (at > prev && at <= now) due.Add((at, e));
                }
            }
            foreach (var d in due.OrderBy(d => d.at))
            {
                if (!isActiveAndEnabled) break;
                gameObject.SendMessage(d.e.functionName, d.e, d.e.messageOptions);
            }
        }
    }

    // Holds parameters only; there is no state machine.
    public class Animator : Behaviour
    {
        public float speed = 1f;
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        // World-space box around the collider (rotation ignored).
        public virtual Bounds bounds { get { return new Bounds(transform.position, Abs(transform.lossyScale)); } }
        protected static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(Abs(transform.lossyScale), size)); } }
    }

    /// <summary>
    /// Rigidbody has no members in this stub, while Unity's simulates mass, velocity and gravity
    /// for its object.
    /// </summary>
    public class Rigidbody : Component { }

    public class Collision { }

    public class Cloth : Component
    {
        public Vector3 randomAcceleration, externalAcceleration;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public class GUIStyle { }

    // Immediate-mode drawing: nothing is drawn.
    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the game defines no others by name.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
    }

    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceModel
        {
            get
            {
                try
                {
                    var f = "/sys/class/dmi/id/product_name";
                    if (File.Exists(f)) { var s = File.ReadAllText(f).Trim(); if (s.Length > 0) return s; }
                }
                catch (Exception) { }
                return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription;
            }
        }
    }

    public struct NetworkPlayer
    {
        public string ipAddress { get; internal set; }
    }

    public static class Network
    {
        // This machine's first IPv4 address on an interface that is up, else loopback.
        public static NetworkPlayer player
        {
            get
            {
                string ip = "127.0.0.1";
                try
                {
                    ip = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                        .Select(a => a.Address).Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                        .Select(a => a.ToString()).FirstOrDefault() ?? ip;
                }
                catch (Exception) { }
                return new NetworkPlayer { ipAddress = ip };
            }
        }
    }

    public class ScriptableObject : Object { }

    public static class QualitySettings
    {
        public static float shadowDistance { get; set; } = 150f;
    }

    public static class RenderSettings
    {
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
    }
}
