// Stand-in for MiniJSON (Json.Deserialize/Serialize): hands the text to Newtonsoft.Json and turns the
// tree into Dictionary<string,object> / List<object> / string / long / double / bool / null.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { return ToPlain(JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })); }
            catch (JsonException) { return null; }
        }

        /// <summary>
        /// Other objects come out as JSON objects of their public members, where MiniJSON writes
        /// their ToString() as a string.
        /// </summary>
        public static string Serialize(object obj) { return JsonConvert.SerializeObject(obj); }

        internal static object ToPlain(JToken t)
        {
            switch (t == null ? JTokenType.Null : t.Type)
            {
                case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array: return t.Select(ToPlain).ToList();
                case JTokenType.Integer: return t.Value<long>();
                case JTokenType.Float: return t.Value<double>();
                case JTokenType.Boolean: return t.Value<bool>();
                case JTokenType.Null: case JTokenType.Undefined: return null;
                default: return t.ToString();
            }
        }
    }
}
