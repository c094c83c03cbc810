// Stand-in for the SimpleJSON copy bundled with the Adjust SDK (com.adjust.sdk.JSON / JSONNode): parses
// with Newtonsoft.Json; a missing key gives a node that chains further and casts to null.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.adjust.sdk
{
    public class JSONNode
    {
        readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string key]
        {
            get { return new JSONNode(token is JObject ? ((JObject)token)[key] : null); }
        }

        public string Value
        {
            get { return token == null || token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None); }
        }

        public static explicit operator string(JSONNode node) { return node == null ? null : node.Value; }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) { return new JSONNode(JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })); }
    }
}
