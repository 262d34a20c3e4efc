/*
 * Stand-in for the two copies of MiniJSON the scripts use (namespaces TGMiniJSON and MiniJSON):
 * Deserialize hands the text to System.Text.Json and gives Dictionary<string, object>,
 * List<object>, string, long for whole numbers, double, bool or null, as MiniJSON does.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace TGMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            try { using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement); }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) { return TGMiniJSON.Json.Deserialize(json); }
    }
}
