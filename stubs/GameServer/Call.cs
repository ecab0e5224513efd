// Stand-in for the game server: one request (its parameters and caller) and the reply it builds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Thrown by a route to answer with an error status and body.
    /// </summary>
    public class Failure : Exception
    {
        public readonly int Status;
        public readonly JsonObject Body;

        public Failure(int status, JsonObject body) : base(Js.Text(body))
        {
            Status = status;
            Body = body;
        }
    }

    public class Call
    {
        public Store Store;
        public string Method;
        /// <summary>The path under the prefix, without slashes at either end.</summary>
        public string Path;
        public string Body;
        public string Bearer;
        public readonly List<KeyValuePair<string, string>> Params = new List<KeyValuePair<string, string>>();
        public readonly Dictionary<string, string> Segments = new Dictionary<string, string>();
        /// <summary>The signed-in caller, set before an authenticated route runs.</summary>
        public AccountState Player;
        public readonly Reply Reply = new Reply();
        /// <summary>Calls standing for other players this request changed; their replies are pushed to them as GAME.UPDATE.</summary>
        public readonly Dictionary<long, Call> Sides = new Dictionary<long, Call>();

        /// <summary>For a side call, the request's own call.</summary>
        public Call Origin;

        /// <summary>
        /// The call through which another player's state is changed: the request's own call for the caller, else a
        /// side call whose reply envelope the server publishes on that player's channel when the request succeeds.
        /// </summary>
        public Call For(AccountState other)
        {
            Call origin = Origin ?? this;
            if (other == origin.Player)
            {
                return origin;
            }
            Call side;
            if (!origin.Sides.TryGetValue(other.Dbid, out side))
            {
                side = new Call { Store = Store, Method = Method, Path = Path, Player = other, Origin = origin };
                origin.Sides[other.Dbid] = side;
            }
            return side;
        }

        public static Failure Fail(int status, int code, string message)
        {
            return new Failure(status, new JsonObject { ["message"] = message, ["code"] = code });
        }

        /// <summary>Guild calls read their error code from "ecode".</summary>
        public static Failure GuildFail(int ecode)
        {
            return new Failure(400, new JsonObject { ["ecode"] = ecode });
        }

        public void ParseForm(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            foreach (string part in text.Split('&'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? string.Empty : part.Substring(eq + 1);
                Params.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(key), WebUtility.UrlDecode(value)));
            }
        }

        /// <summary>The last value given for the name, or null.</summary>
        public string Param(string name)
        {
            string found = null;
            foreach (var pair in Params)
            {
                if (pair.Key == name)
                {
                    found = pair.Value;
                }
            }
            return found;
        }

        public bool Has(string name)
        {
            return !string.IsNullOrEmpty(Param(name));
        }

        /// <summary>A whole number parameter; missing or not a number answers 400 with code 209 or 2.</summary>
        public long Long(string name)
        {
            string text = Param(name);
            if (string.IsNullOrEmpty(text))
            {
                throw Fail(400, 209, "missing parameter " + name);
            }
            long value;
            if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw Fail(400, 2, "invalid parameter " + name);
            }
            return value;
        }

        public int Int(string name)
        {
            return (int)Long(name);
        }

        public long Long(string name, long fallback)
        {
            return Has(name) ? Long(name) : fallback;
        }

        public int Int(string name, int fallback)
        {
            return (int)Long(name, fallback);
        }

        public string Text(string name)
        {
            string text = Param(name);
            if (text == null)
            {
                throw Fail(400, 209, "missing parameter " + name);
            }
            return text;
        }

        /// <summary>Booleans come as t/f (T/F on some calls) or true/false.</summary>
        public bool Flag(string name)
        {
            string text = Param(name);
            return text != null && (text == "t" || text == "T" || text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The values of name[]=a&amp;name[]=b, in order.</summary>
        public List<string> Array(string name)
        {
            var result = new List<string>();
            foreach (var pair in Params)
            {
                if (pair.Key == name + "[]" || pair.Key == name)
                {
                    result.Add(pair.Value);
                }
            }
            return result;
        }

        /// <summary>The pairs of name[key]=value.</summary>
        public Dictionary<string, string> Dict(string name)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in Params)
            {
                if (pair.Key.StartsWith(name + "[") && pair.Key.EndsWith("]") && !pair.Key.StartsWith(name + "[]"))
                {
                    result[pair.Key.Substring(name.Length + 1, pair.Key.Length - name.Length - 2)] = pair.Value;
                }
            }
            return result;
        }

        /// <summary>Rails-style records name[][field]=v: a repeated field starts the next record.</summary>
        public List<Dictionary<string, string>> Records(string name)
        {
            var result = new List<Dictionary<string, string>>();
            string prefix = name + "[][";
            foreach (var pair in Params)
            {
                if (!pair.Key.StartsWith(prefix) || !pair.Key.EndsWith("]"))
                {
                    continue;
                }
                string field = pair.Key.Substring(prefix.Length, pair.Key.Length - prefix.Length - 1);
                if (result.Count == 0 || result[result.Count - 1].ContainsKey(field))
                {
                    result.Add(new Dictionary<string, string>());
                }
                result[result.Count - 1][field] = pair.Value;
            }
            return result;
        }

        /// <summary>The caller's character; 404 before GET player has made one.</summary>
        public JsonObject Character
        {
            get
            {
                if (Player == null || Player.Character == null)
                {
                    throw Fail(404, 104, "no player for this account");
                }
                return Player.Character;
            }
        }

        public JsonObject Account
        {
            get
            {
                if (Player == null || Player.Account == null)
                {
                    throw Fail(404, 104, "no player for this account");
                }
                return Player.Account;
            }
        }
    }

    /// <summary>
    /// The reply envelope: each root key (character, account, map, game_data, config, item_archetype_cache) holds only
    /// what changed, and other top-level keys are ephemeral values for the caller.
    /// </summary>
    public class Reply
    {
        public JsonObject Body = new JsonObject();
        public int Status = 200;
        public byte[] Bytes;
        public string ContentType = "application/json";

        public JsonObject Root(string root)
        {
            return Js.Obj(Body, root);
        }

        public void Put(string root, string key, JsonNode value)
        {
            Root(root)[key] = Js.Render(value);
        }

        /// <summary>Adds a list element to the reply, replacing one with the same id already there.</summary>
        public void Add(string root, string list, JsonObject item)
        {
            AddTo(Js.Arr(Root(root), list), item);
        }

        public static void AddTo(JsonArray arr, JsonObject item)
        {
            JsonObject old = item["id"] != null ? Js.Find(arr, Js.Long(item, "id")) : null;
            if (old != null)
            {
                arr.Remove(old);
            }
            arr.Add(Js.Render(item));
        }

        /// <summary>A removed list element, as the client's merge expects it.</summary>
        public void Gone(string root, string list, long id)
        {
            var arr = Js.Arr(Root(root), list);
            JsonObject old = Js.Find(arr, id);
            if (old != null)
            {
                arr.Remove(old);
            }
            arr.Add(new JsonObject { ["id"] = id, ["deleted"] = true });
        }

        public void Set(string key, JsonNode value)
        {
            Body[key] = Js.Render(value);
        }

        public void C(string key, JsonNode value)
        {
            Put("character", key, value);
        }

        public void CAdd(string list, JsonObject item)
        {
            Add("character", list, item);
        }

        public void CGone(string list, long id)
        {
            Gone("character", list, id);
        }
    }
}
