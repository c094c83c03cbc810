// Stand-in for Helpshift's bundled MiniJSON copy (HSMiniJSON.Json): same behaviour as MiniJSON.Json.
namespace HSMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) { return MiniJSON.Json.Deserialize(json); }
        public static string Serialize(object obj) { return MiniJSON.Json.Serialize(obj); }
    }
}
