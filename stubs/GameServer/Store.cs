// Stand-in for the game server: the state in memory, seeded from the JSON files in Data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Everything the server knows. Routes run one at a time under Gate, so none of it needs its own lock
    /// (the pub/sub queue, read by a waiting poll, has one).
    /// </summary>
    public class Store
    {
        public readonly object Gate = new object();
        public int Port;
        /// <summary>The Data folder the store was seeded from.</summary>
        public readonly string DataDir;

        /// <summary>A switch for tests: when set, the next GET player answers 421 with this text, the server to use, and clears it.</summary>
        public string Misdirect;

        /// <summary>The game_data root, with server-only "_" keys (survivor templates, objective chains, talents).</summary>
        public readonly JsonObject GameData;
        public readonly JsonObject NewCharacter;
        public readonly JsonObject NewAccount;
        /// <summary>The config root; "_" keys hold server settings (travel, scouting, recruits, bundles).</summary>
        public readonly JsonObject Config;
        public readonly JsonObject Archetypes;
        /// <summary>The asset bundle manifest, made on first request.</summary>
        public JsonObject Manifest;

        public readonly Dictionary<long, AccountState> Players = new Dictionary<long, AccountState>();
        public readonly Dictionary<string, AccountState> Tokens = new Dictionary<string, AccountState>();
        public readonly Dictionary<string, AccountState> RefreshTokens = new Dictionary<string, AccountState>();

        /// <summary>Map nodes by id: generated AOI cells, landmarks and player bases.</summary>
        public readonly Dictionary<long, JsonObject> Nodes = new Dictionary<long, JsonObject>();
        /// <summary>The AOI cells already generated, "x_y".</summary>
        public readonly HashSet<string> Cells = new HashSet<string>();
        /// <summary>Nodes that were used up; a refresh of one answers it deleted.</summary>
        public readonly HashSet<long> GoneNodes = new HashSet<long>();
        /// <summary>Landmark battles: landmark id -> player dbid -> battles fought.</summary>
        public readonly Dictionary<int, Dictionary<long, int>> LandmarkBattles = new Dictionary<int, Dictionary<long, int>>();

        /// <summary>Guilds and squads (a squad has "_parent") by id, as GuildDetails plus "_members" and "_queue".</summary>
        public readonly Dictionary<long, JsonObject> Guilds = new Dictionary<long, JsonObject>();

        public readonly PubSub PubSub = new PubSub();
        /// <summary>Analytics events the client reported.</summary>
        public readonly List<JsonNode> Analytics = new List<JsonNode>();

        long nextDbid = 1000;
        long nextId = 100000;

        public Store(string dataDir)
        {
            DataDir = dataDir;
            GameData = (JsonObject)Js.Load(Path.Combine(dataDir, "game_data.json"));
            NewCharacter = (JsonObject)Js.Load(Path.Combine(dataDir, "new_character.json"));
            NewAccount = (JsonObject)Js.Load(Path.Combine(dataDir, "new_account.json"));
            Config = (JsonObject)Js.Load(Path.Combine(dataDir, "config.json"));
            Archetypes = (JsonObject)Js.Load(Path.Combine(dataDir, "item_archetypes.json"));
        }

        public long NextDbid()
        {
            return ++nextDbid;
        }

        /// <summary>Ids for everything made at run time; above every id in the data files, and rising.</summary>
        public long NextId()
        {
            return ++nextId;
        }

        public string RealmPid
        {
            get { return Js.Str(Js.Obj(Js.Obj(Config, "platform"), "realm"), "pid"); }
        }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        /// <summary>A server setting from config.json's "_server" object.</summary>
        public double Setting(string key, double fallback)
        {
            return Js.Dbl(Config["_server"] as JsonObject, key, fallback);
        }

        public AccountState ByToken(string token)
        {
            AccountState found;
            return token != null && Tokens.TryGetValue(token, out found) ? found : null;
        }

        public AccountState ByName(string name)
        {
            foreach (var player in Players.Values)
            {
                if (!player.Guest && (string.Equals(player.Username, name, StringComparison.OrdinalIgnoreCase) || string.Equals(player.Email, name, StringComparison.OrdinalIgnoreCase)))
                {
                    return player;
                }
            }
            return null;
        }

        public AccountState ByDbid(long dbid)
        {
            AccountState found;
            return Players.TryGetValue(dbid, out found) ? found : null;
        }

        /// <summary>The resource description with that symbol or id, from game_data.</summary>
        public JsonObject Resource(string symbol)
        {
            return Js.FindStr(GameData["resources"] as JsonArray, "symbol", symbol);
        }

        public JsonObject Resource(long id)
        {
            return Js.Find(GameData["resources"] as JsonArray, id);
        }

        public JsonObject Archetype(string symbol)
        {
            return Js.FindStr(Archetypes["archetypes"] as JsonArray, "symbol", symbol);
        }

        public JsonObject BuildingDesc(long id)
        {
            return Js.Find(GameData["building_descs"] as JsonArray, id);
        }

        public JsonObject BuildingDesc(string symbol)
        {
            return Js.FindStr(GameData["building_descs"] as JsonArray, "symbol", symbol);
        }
    }
}
