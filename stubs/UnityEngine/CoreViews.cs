// Stand-in for Unity's prefab and scene files: reads the plain view text (one object a line, indentation for
// children, components after ':', '-> Method' for a click sent to the nearest
// ancestor that has the method (the view's root by default), 'Field = value' lines,
// '!Name' inactive, '#Tag', '&Name' a reference to the object Name in the same view), then binds each serialized reference field to the descendant named like it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Views
    {
        static readonly Regex ObjectLine = new Regex(@"^(?<off>!)?(?<name>[^:#=]+?)\s*(#(?<tag>\S+))?\s*(:\s*(?<comps>[\w\s,.]*?))?\s*(->\s*(?<method>\w+))?$");
        static readonly Regex SetLine = new Regex(@"^(?<key>[\w.]+)\s*=\s*(?<value>.*)$");
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static GameObject LoadAsset(string text, string name)
        {
            bool was = Engine.BuildingAsset;
            Engine.BuildingAsset = true;
            try { return Build(text).FirstOrDefault(); }
            finally { Engine.BuildingAsset = was; }
        }

        // Builds the roots of a scene and runs their lifecycle in file order.
        public static List<GameObject> BuildScene(string text)
        {
            List<GameObject> roots;
            bool was = Engine.BuildingAsset;
            Engine.BuildingAsset = true;
            try { roots = Build(text); }
            finally { Engine.BuildingAsset = was; }
            foreach (var r in roots) { Mark(r); Engine.AddRoot(r); }
            foreach (var r in roots) Engine.Activate(r);
            return roots;
        }
        static void Mark(GameObject g) { g.isAsset = false; foreach (Transform c in g.transform) Mark(c.gameObject); }

        static List<GameObject> Build(string text)
        {
            var roots = new List<GameObject>();
            var stack = new List<(int indent, GameObject go)>();
            var sets = new List<(GameObject go, string key, string value)>();
            var clicks = new List<(GameObject go, string method)>();
            foreach (var raw in text.Replace("\r", "").Split('\n'))
            {
                if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("//")) continue;
                int indent = raw.Length - raw.TrimStart().Length;
                var line = raw.Trim();
                while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
                var parent = stack.Count > 0 ? stack[stack.Count - 1].go : null;
                var s = SetLine.Match(line);
                if (s.Success && parent != null) { sets.Add((parent, s.Groups["key"].Value, s.Groups["value"].Value.Trim())); continue; }
                var m = ObjectLine.Match(line);
                if (!m.Success) { Debug.LogError("View line not understood: " + line); continue; }
                var go = new GameObject(m.Groups["name"].Value.Trim());
                if (m.Groups["tag"].Success) go.tag = m.Groups["tag"].Value;
                foreach (var cn in m.Groups["comps"].Value.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0))
                {
                    var t = FindType(cn);
                    if (t == null) Debug.LogError("View component type not found: " + cn);
                    else if (t != typeof(Transform)) go.AddComponent(t);
                }
                if (m.Groups["method"].Success) clicks.Add((go, m.Groups["method"].Value));
                if (parent != null) go.transform.SetParent(parent.transform, false); else roots.Add(go);
                if (m.Groups["off"].Success) go._active = false;
                stack.Add((indent, go));
            }
            foreach (var c in clicks)
            {
                var root = c.go.transform.root.gameObject;
                for (var t = c.go.transform; t != null; t = t.parent)
                    if (t.gameObject.components.Any(x => x.GetType().GetMethod(c.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)) { root = t.gameObject; break; }
                var bm = c.go.GetComponent("UIButtonMessage") ?? c.go.AddComponent(FindType("UIButtonMessage"));
                SetMember(bm, "target", root);
                SetMember(bm, "functionName", c.method);
            }
            foreach (var s in sets) Assign(s.go, s.key, s.value);
            // Unity restores a loaded object's reference fields from the links saved in the asset.
            // This loader has no saved links, so it matches by name instead. A still-null field
            // that holds a Unity object gets the first object named like the field, searched
            // breadth-first under the component's own object and then under the root, with a
            // case-insensitive search as a fallback. A list or array field that is empty gets the
            // objects named field0, field1 and so on, up to the first missing number.
            foreach (var r in roots) Bind(r, r);
            return roots;
        }

        public static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Engine).Assembly ? 1 : 0))
            {
                try { t = a.GetTypes().FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Object).IsAssignableFrom(x)); }
                catch (ReflectionTypeLoadException) { }
                if (t != null) break;
            }
            return types[name] = t;
        }

        [ThreadStatic] static Transform scope;
        static void Assign(GameObject go, string key, string value)
        {
            scope = go.transform.root;
            string comp = null;
            if (key.Contains(".")) { comp = key.Substring(0, key.LastIndexOf('.')); key = key.Substring(key.LastIndexOf('.') + 1); }
            foreach (var c in go.components)
            {
                if (comp != null && c.GetType().Name != comp) continue;
                if (SetMember(c, key, value)) return;
            }
            Debug.LogError("View field not found: " + go.name + "." + key);
        }

        static bool SetMember(object target, string name, object value)
        {
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, F | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return true; }
                var p = t.GetProperty(name, F | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return true; }
            }
            return false;
        }

        static float F(string s) { return float.Parse(s.Trim(), CultureInfo.InvariantCulture); }
        static object Convert(object value, Type t)
        {
            var s = value as string;
            if (s == null || t == typeof(string)) return value;
            var parts = s.Split(',');
            if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(float)) return F(s);
            if (t == typeof(double)) return double.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(Vector3)) return new Vector3(F(parts[0]), F(parts[1]), parts.Length > 2 ? F(parts[2]) : 0f);
            if (t == typeof(Vector2)) return new Vector2(F(parts[0]), F(parts[1]));
            if (t == typeof(Color)) return new Color(F(parts[0]), F(parts[1]), F(parts[2]), parts.Length > 3 ? F(parts[3]) : 1f);
            if (t.IsArray) { var items = s.Split('|'); var a = Array.CreateInstance(t.GetElementType(), items.Length); for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i], t.GetElementType()), i); return a; }
            if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType) { var l = (IList)Activator.CreateInstance(t); foreach (var x in s.Split('|')) l.Add(Convert(x, t.GetGenericArguments()[0])); return l; }
            // Unity keeps a reference to a particular object in the asset. Here '&Name' is looked
            // up by name when the value is assigned, under the root of the object being set. If
            // several objects share that name, the one nearest the top in breadth-first order
            // wins.
            if (s.StartsWith("&")) return Ref(Named(scope, scope, s.Substring(1)), t);
            if (s.StartsWith("@")) return Resources.Load(s.Substring(1), typeof(Object).IsAssignableFrom(t) ? t : typeof(Object));
            var ctor = t.GetConstructor(new[] { typeof(string) });
            return ctor != null ? ctor.Invoke(new object[] { s }) : value;
        }

        static IEnumerable<Transform> Below(Transform t)
        {
            var q = new Queue<Transform>(); q.Enqueue(t);
            while (q.Count > 0) { var x = q.Dequeue(); yield return x; foreach (Transform c in x) q.Enqueue(c); }
        }
        static GameObject Named(Transform from, Transform root, string name)
        {
            return (Below(from).FirstOrDefault(x => x.name == name) ?? Below(root).FirstOrDefault(x => x.name == name)
                ?? Below(from).FirstOrDefault(x => string.Equals(x.name, name, StringComparison.OrdinalIgnoreCase))
                ?? Below(root).FirstOrDefault(x => string.Equals(x.name, name, StringComparison.OrdinalIgnoreCase)))?.gameObject;
        }
        static object Ref(GameObject go, Type t)
        {
            if (go == null) return null;
            if (t == typeof(GameObject) || t == typeof(Object)) return go;
            if (t == typeof(Transform)) return go.transform;
            return typeof(Component).IsAssignableFrom(t) || t.IsInterface ? go.GetComponent(t) : null;
        }

        // Binds every null serialized reference field of the game's components under 'go' by name.
        static void Bind(GameObject go, GameObject root)
        {
            foreach (var c in go.components)
            {
                if (c is Transform || c.GetType().Assembly == typeof(Engine).Assembly) continue;
                for (var t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!Engine.Serialized(f, false)) continue;
                        var ft = f.FieldType;
                        var cur = f.GetValue(c);
                        if (typeof(Object).IsAssignableFrom(ft))
                        {
                            if ((Object)cur == null) { var r = Ref(Named(go.transform, root.transform, f.Name), ft); if (r != null) f.SetValue(c, r); }
                            continue;
                        }
                        Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && typeof(IList).IsAssignableFrom(ft) ? ft.GetGenericArguments()[0] : null;
                        if (et == null || !typeof(Object).IsAssignableFrom(et) || (cur != null && ((IList)cur).Count > 0)) continue;
                        var found = new List<object>();
                        for (int i = 0; ; i++) { var r = Ref(Named(go.transform, root.transform, f.Name + i), et); if (r == null) break; found.Add(r); }
                        if (found.Count == 0) continue;
                        if (ft.IsArray) { var a = Array.CreateInstance(et, found.Count); for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i); f.SetValue(c, a); }
                        else { var l = (IList)Activator.CreateInstance(ft); foreach (var x in found) l.Add(x); f.SetValue(c, l); }
                    }
            }
            foreach (Transform ch in go.transform) Bind(ch.gameObject, root);
        }
    }
}
