// Stand-in for UnityEngine.JsonUtility, handed on to Newtonsoft.Json.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object o) { return JsonConvert.SerializeObject(o); }
        public static string ToJson(object o, bool pretty) { return JsonConvert.SerializeObject(o, pretty ? Formatting.Indented : Formatting.None); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
        public static object FromJson(string json, Type t) { return JsonConvert.DeserializeObject(json, t); }
    }
}
