// Stand-in for the Unity player loop: fixed frames, lifecycle messages by reflection, coroutines, Invoke,
// SendMessage, Destroy at frame end, Instantiate as a deep copy and scene loading. The host program (player/)
// calls Engine.Tick() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float s) { until = Time.realtimeSinceStartup + s; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    /// <summary>
    /// Only isDone is kept here; Unity's AsyncOperation also reports progress and has
    /// allowSceneActivation.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public static class Engine
    {
        /// <summary>
        /// Every frame advances game time by exactly this step of 1/30 s, whereas Unity's deltaTime
        /// follows the real time each frame took.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        internal static bool BuildingAsset;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float at, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object o, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<Action> hooks = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingOp;
        static bool pendingAdditive;
        public static bool QuitRequested;
        public static Func<string, bool> SceneBuilder;

        public static void AddFrameHook(Action a) { if (!hooks.Contains(a)) hooks.Add(a); }

        internal static void AddRoot(GameObject g) { if (!roots.Contains(g)) roots.Add(g); }
        internal static void RemoveRoot(GameObject g) { roots.Remove(g); }
        public static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToArray(); }
        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (var r in Roots()) { yield return r; foreach (var d in r.transform.Descendants()) if (!d.destroyed) yield return d.gameObject; }
        }

        // ---- reflection calls
        static MethodInfo Find(Type t, string name, object arg)
        {
            var key = (t, name + (arg == null ? "" : "/" + arg.GetType().FullName));
            if (methods.TryGetValue(key, out var m)) return m;
            for (var tt = t; tt != null && m == null; tt = tt.BaseType)
            {
                var all = tt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name).ToArray();
                m = all.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                    ?? all.FirstOrDefault(x => x.GetParameters().Length == 0);
                if (arg == null && m != null && m.GetParameters().Length == 1 && all.Any(x => x.GetParameters().Length == 0)) m = all.First(x => x.GetParameters().Length == 0);
            }
            methods[key] = m;
            return m;
        }
        internal static object Invoke(Component c, string name, object arg)
        {
            var m = Find(c.GetType(), name, arg);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        internal static void Call(Behaviour b, string name)
        {
            var m = Find(b.GetType(), name, null);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                var r = m.Invoke(b, null);
                if (r is IEnumerator && b is MonoBehaviour) StartCoroutine((MonoBehaviour)b, (IEnumerator)r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        internal static bool Send(GameObject go, string method, object value)
        {
            if (go.destroyed || (!go.activeInHierarchy && !go.isAsset)) return false;
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = Find(c.GetType(), method, value);
                if (m == null) continue;
                any = true;
                try
                {
                    var r = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
                    if (r is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            return any;
        }

        // ---- lifecycle
        internal static void Wake(Component c)
        {
            var b = c as Behaviour;
            if (b == null || b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.enabledCalled && b.gameObject.Live) { b.enabledCalled = true; Call(b, "OnEnable"); }
        }
        internal static void Activate(GameObject go)
        {
            if (!go.Live) return;
            foreach (var c in go.components.ToArray()) { if (!go.Live) return; Wake(c); }
            foreach (var ch in go.transform.children.ToArray()) Activate(ch.gameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject._active) Deactivate(ch.gameObject);
            foreach (var c in go.components.ToArray())
            {
                var b = c as Behaviour;
                if (b == null) continue;
                if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                if (b is MonoBehaviour) StopCoroutines((MonoBehaviour)b);
            }
        }

        internal static void ScheduleDestroy(Object o, float t) { destroyQueue.Add((o, Time.time + t)); }
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var go = o as GameObject;
            if (go != null)
            {
                foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (var c in go.components.ToArray()) DestroyNow(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                go.destroyed = true;
                return;
            }
            var b = o as Behaviour;
            if (b != null)
            {
                if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
                if (b is MonoBehaviour) { StopCoroutines((MonoBehaviour)b); CancelInvoke((MonoBehaviour)b, null); }
            }
            var comp = o as Component;
            if (comp != null && !(comp is Transform)) comp.gameObject.components.Remove(comp);
            o.destroyed = true;
        }

        // ---- coroutines and invokes
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutine(MonoBehaviour mb, Coroutine c, IEnumerator r, string method = null)
        {
            foreach (var co in coroutines.Where(x => x.owner == mb && (x == c || (r != null && x.routine == r) || (method != null && x.routine != null && x.routine.GetType().Name.Contains("<" + method + ">")))).ToArray()) co.done = true;
        }
        internal static void StopCoroutines(MonoBehaviour mb) { foreach (var co in coroutines.Where(x => x.owner == mb)) co.done = true; }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.done) return false;
            if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; return false; }
            var w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.frame == Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }
        static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { co.stack.Push((IEnumerator)y); continue; }
                co.wait = y;
                co.frame = Time.frameCount;
                if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
            co.done = true;
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray()) if (Ready(co, endOfFrame)) Step(co);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour mb, string m, float t, float rate) { invokes.Add((mb, m, Time.time + t, rate)); }
        internal static void CancelInvoke(MonoBehaviour mb, string m) { invokes.RemoveAll(i => i.mb == mb && (m == null || i.method == m)); }
        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToArray())
            {
                int idx = invokes.IndexOf(inv);
                if (idx < 0) continue;
                invokes.RemoveAt(idx);
                if (inv.mb == null) continue;
                if (inv.rate > 0) invokes.Add((inv.mb, inv.method, inv.at + inv.rate, inv.rate));
                if (Find(inv.mb.GetType(), inv.method, null) == null) Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.method + " couldn't be called.");
                else Invoke(inv.mb, inv.method, null);
            }
        }

        // ---- the frame
        static IEnumerable<Behaviour> LiveBehaviours()
        {
            return AllSceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).ToArray();
        }
        static void Each(string message)
        {
            foreach (var b in LiveBehaviours())
                if (!b.destroyed && b.enabled && b.started && b.gameObject.Live) Call(b, message);
        }
        static float fixedAccum;
        public static void Tick()
        {
            Time.Advance(FrameTime);
            if (pendingScene != null) { var s = pendingScene; var op = pendingOp; pendingScene = null; BuildScene(s, pendingAdditive); op.isDone = true; }
            Input.BeginFrame();
            fixedAccum += Time.deltaTime;
            while (fixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0) { fixedAccum -= Time.fixedDeltaTime; Each("FixedUpdate"); Physics.Step(); }
            foreach (var b in LiveBehaviours())
                if (!b.destroyed && b.enabled && !b.started && b.awoken && b.gameObject.Live) { b.started = true; Call(b, "Start"); }
            Each("Update");
            RunInvokes();
            RunCoroutines(false);
            Each("LateUpdate");
            DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (var h in hooks.ToArray()) h();
            RunCoroutines(true);
            foreach (var d in destroyQueue.Where(x => x.at <= Time.time).ToArray()) { destroyQueue.Remove(d); DestroyNow(d.o); }
        }

        // ---- scenes
        internal static AsyncOperation RequestScene(string name, bool additive)
        {
            pendingScene = name; pendingAdditive = additive;
            return pendingOp = new AsyncOperation();
        }
        public static void BuildScene(string name, bool additive)
        {
            if (!additive)
                foreach (var r in Roots().Where(r => !r.persistent).ToArray()) DestroyNow(r);
            if (SceneBuilder == null || !SceneBuilder(name)) Debug.LogError("Scene '" + name + "' couldn't be loaded");
            SceneManagement.SceneManager.RaiseLoaded(name);
        }

        // ---- Instantiate as a deep copy
        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            var srcGo = original is Component ? ((Component)original).gameObject : original as GameObject;
            // Any other Object, such as a Material, AudioClip or ScriptableObject, comes back as
            // the same instance; Unity's Instantiate returns a new copy of it.
            if (srcGo == null) return original;
            var map = new Dictionary<object, object>();
            bool asset = BuildingAsset;
            BuildingAsset = true;
            GameObject copy;
            try { copy = CopyTree(srcGo, map); }
            finally { BuildingAsset = asset; }
            copy.name = srcGo.name + "(Clone)";
            foreach (var kv in map.ToArray()) if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
            copy.transform.SetParent(parent, false);
            if (pos.HasValue) copy.transform.position = pos.Value;
            if (rot.HasValue) copy.transform.rotation = rot.Value;
            if (!asset) { MarkScene(copy); if (parent == null) AddRoot(copy); Activate(copy); }
            return (Object)map[original];
        }
        static void MarkScene(GameObject g) { g.isAsset = false; foreach (var c in g.transform.children) MarkScene(c.gameObject); }
        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go._active = src._active;
            map[src] = go; map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType());
                nc.Attach(go); go.components.Add(nc);
                if (c is Behaviour) ((Behaviour)nc).enabled = ((Behaviour)c).enabled;
                map[c] = nc;
            }
            foreach (var ch in src.transform.children) CopyTree(ch.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }
        internal static bool Serialized(FieldInfo f, bool stubType)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) return false;
            if (stubType) return true;
            return f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0;
        }
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            bool stub = src.GetType().Assembly == typeof(Engine).Assembly;
            for (var t = src.GetType(); t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f, stub || t.Assembly == typeof(Engine).Assembly) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }
        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
            // Values five or more levels below a copied field are shared with the original rather
            // than copied. Unity's serializer copies nested serializable data down to a depth of
            // ten.
            if (depth > 4) return v;
            if (v is Array)
            {
                var a = (Array)v; var na = Array.CreateInstance(v.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in (IList)v) nl.Add(CopyValue(x, map, depth + 1));
                return nl;
            }
            if (v.GetType().IsSerializable && v.GetType().GetConstructor(Type.EmptyTypes) != null && !(v is Delegate))
            {
                var n = Activator.CreateInstance(v.GetType());
                foreach (var f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsNotSerialized) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene { public string name { get; internal set; } }
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>
        /// The event always reports LoadSceneMode.Single, even when the scene was loaded
        /// additively; Unity passes the mode that was actually used.
        /// </summary>
        internal static void RaiseLoaded(string n) { sceneLoaded?.Invoke(new Scene { name = n }, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) { Engine.RequestScene(name, mode == LoadSceneMode.Additive); }
    }
}
