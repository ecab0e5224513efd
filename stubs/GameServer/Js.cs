// Stand-in for the game server: small helpers over System.Text.Json.Nodes, in which all its state is kept.
using System;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The state is the client's own JSON. Two conventions keep server-only facts in it: a key starting with "_" is
    /// never sent, and a key ending with "@" holds a Unix time in seconds that is sent, under the key without the
    /// "@", as seconds from now (how the client's SerializeTimestamp reads every time it is given).
    /// </summary>
    public static class Js
    {
        static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>The node as JSON text, with no more escaping than JSON needs.</summary>
        public static string Text(JsonNode node)
        {
            return node == null ? "null" : node.ToJsonString(Plain);
        }

        public static JsonNode Load(string path)
        {
            return JsonNode.Parse(File.ReadAllText(path));
        }

        public static double Now
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0; }
        }

        public static long NowMs
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }

        /// <summary>A copy of the node as the client sees it: "_" keys dropped, "@" times made relative.</summary>
        public static JsonNode Render(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                var result = new JsonObject();
                double now = Now;
                foreach (var pair in obj)
                {
                    if (pair.Key.StartsWith("_"))
                    {
                        continue;
                    }
                    if (pair.Key.EndsWith("@"))
                    {
                        JsonNode time = null;
                        if (pair.Value != null)
                        {
                            time = Math.Round(Num(pair.Value) - now, 1);
                        }
                        result[pair.Key.Substring(0, pair.Key.Length - 1)] = time;
                        continue;
                    }
                    result[pair.Key] = Render(pair.Value);
                }
                return result;
            }
            if (node is JsonArray arr)
            {
                var result = new JsonArray();
                foreach (var item in arr)
                {
                    result.Add(Render(item));
                }
                return result;
            }
            return node == null ? null : node.DeepClone();
        }

        public static double Num(JsonNode node)
        {
            if (node == null)
            {
                return 0;
            }
            string text = node.ToJsonString().Trim('"');
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static long Long(JsonObject obj, string key, long fallback = 0)
        {
            JsonNode node;
            return obj != null && obj.TryGetPropertyValue(key, out node) && node != null ? (long)Num(node) : fallback;
        }

        public static int Int(JsonObject obj, string key, int fallback = 0)
        {
            return (int)Long(obj, key, fallback);
        }

        public static double Dbl(JsonObject obj, string key, double fallback = 0)
        {
            JsonNode node;
            return obj != null && obj.TryGetPropertyValue(key, out node) && node != null ? Num(node) : fallback;
        }

        public static string Str(JsonObject obj, string key)
        {
            JsonNode node;
            if (obj == null || !obj.TryGetPropertyValue(key, out node) || node == null)
            {
                return null;
            }
            return node.ToJsonString().StartsWith("\"") ? node.GetValue<string>() : node.ToJsonString();
        }

        public static bool Bool(JsonObject obj, string key)
        {
            JsonNode node;
            return obj != null && obj.TryGetPropertyValue(key, out node) && node != null && node.ToJsonString() == "true";
        }

        public static JsonObject Obj(JsonObject obj, string key)
        {
            var found = obj[key] as JsonObject;
            if (found == null)
            {
                found = new JsonObject();
                obj[key] = found;
            }
            return found;
        }

        public static JsonArray Arr(JsonObject obj, string key)
        {
            var found = obj[key] as JsonArray;
            if (found == null)
            {
                found = new JsonArray();
                obj[key] = found;
            }
            return found;
        }

        /// <summary>The element whose "id" (or other key) equals the value, or null.</summary>
        public static JsonObject Find(JsonArray arr, long id, string key = "id")
        {
            if (arr == null)
            {
                return null;
            }
            foreach (var item in arr)
            {
                var obj = item as JsonObject;
                if (obj != null && obj[key] != null && Long(obj, key) == id)
                {
                    return obj;
                }
            }
            return null;
        }

        public static JsonObject FindStr(JsonArray arr, string key, string value)
        {
            if (arr == null)
            {
                return null;
            }
            foreach (var item in arr)
            {
                var obj = item as JsonObject;
                if (obj != null && string.Equals(Str(obj, key), value, StringComparison.OrdinalIgnoreCase))
                {
                    return obj;
                }
            }
            return null;
        }

        public static bool Remove(JsonArray arr, JsonObject item)
        {
            if (arr == null || item == null)
            {
                return false;
            }
            return arr.Remove(item);
        }

        /// <summary>The node copied, so that it can be given another parent.</summary>
        public static JsonNode Copy(JsonNode node)
        {
            return node == null ? null : node.DeepClone();
        }
    }
}
