// Stand-in for the game server: the world map: AOI cells, player bases, raiding parties, scouting, threats, landmarks.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The map is cut in AOI cells of 16x16 tiles. A cell's nodes are made the first time it is asked for, from a
    /// random generator seeded by the cell's coordinates (so every run makes the same map), and kept: a scavenged
    /// resource runs out, a mission is done once. Player bases sit on tiles whose x and y are 3 modulo 8, which
    /// generated nodes never take. Raiding parties live in their owner's character with server-side end times and
    /// move on, by time, when their owner asks for their status (or a threat they cause is asked about or comes due).
    /// </summary>
    public static class Map
    {
        const int Cell = 16;
        const int MaxCell = 1024;
        static readonly string[] ResourceTypes = { "Salvage", "Fuel", "Food", "Lumber" };

        public static void Register(Router r)
        {
            r.Post("game", "map/map_data_for_aoi_range", AoiRange);
            r.Post("game", "map/node_data_refresh", NodeRefresh);
            r.Post("game", "raiding_party/launch_raid", LaunchRaid);
            r.Post("game", "raiding_party/launch_reinforce", LaunchReinforce);
            r.Post("game", "raiding_party/launch_scouting_party", LaunchScout);
            r.Post("game", "raiding_party/request_status", RequestStatus);
            r.Post("game", "raiding_party/cancel_scavenging", CancelScavenging);
            r.Post("game", "raiding_party/get_latest_scouting_report", LatestScoutReport);
            r.Get("game", "raiding_party/reinforcement_slots", ReinforcementSlots);
            r.Get("game", "threat", Threats);
            r.Get("game", "threat/{id}", Threat);
            r.Get("game", "landmark/refresh", LandmarkRefresh);
            r.Get("game", "landmark/battle_leaderboard", LandmarkLeaderboard);
        }

        static int X(JsonObject tile)
        {
            return Js.Int(tile, "x");
        }

        static int Y(JsonObject tile)
        {
            return Js.Int(tile, "y");
        }

        static JsonObject Tile(int x, int y)
        {
            return new JsonObject { ["x"] = x, ["y"] = y };
        }

        public static JsonObject TileOf(JsonObject nodeOrCharacter)
        {
            return Js.Obj(nodeOrCharacter, "tile");
        }

        static bool BaseTile(int x, int y)
        {
            return x % 8 == 3 && y % 8 == 3;
        }

        // ---- nodes ----

        static void EnsureCell(Store store, int ax, int ay)
        {
            string key = ax + "_" + ay;
            if (!store.Cells.Add(key))
            {
                return;
            }
            var taken = new HashSet<long>();
            foreach (JsonObject landmark in Js.Arr(store.GameData, "landmarks"))
            {
                JsonObject tile = TileOf(landmark);
                if (X(tile) / Cell == ax && Y(tile) / Cell == ay)
                {
                    long id = 900000 + Js.Long(landmark, "id");
                    store.Nodes[id] = new JsonObject
                    {
                        ["id"] = id, ["node_type"] = 4, ["appearance"] = 0, ["level"] = 1, ["tile"] = tile.DeepClone(),
                        ["name"] = landmark["name"].DeepClone(), ["type"] = landmark["_type"].DeepClone(), ["landmark_id"] = landmark["id"].DeepClone(),
                    };
                    taken.Add(X(tile) * 100000L + Y(tile));
                }
            }
            var random = new Random(ax * 73856093 ^ ay * 19349663);
            JsonArray missions = Js.Arr(store.GameData, "missions");
            JsonArray caches = Js.Arr(store.GameData, "infested_caches");
            int count = (int)store.Setting("nodes_per_cell", 4);
            for (int k = 0; k < count; k++)
            {
                int x = ax * Cell + random.Next(Cell);
                int y = ay * Cell + random.Next(Cell);
                int kind = random.Next(10);
                int level = 1 + random.Next(3);
                if (BaseTile(x, y) || !taken.Add(x * 100000L + y))
                {
                    continue;
                }
                long id = 1000000 + ((long)ax * MaxCell + ay) * 16 + k;
                var node = new JsonObject { ["id"] = id, ["appearance"] = random.Next(3), ["level"] = level, ["tile"] = Tile(x, y) };
                if (kind < 6 || (missions.Count == 0 && caches.Count == 0))
                {
                    node["node_type"] = 2;
                    node["resource_type"] = ResourceTypes[random.Next(ResourceTypes.Length)];
                    node["resource_amount"] = 500 * level;
                }
                else if (kind < 9 && missions.Count > 0)
                {
                    node["node_type"] = 5;
                    node["mission_id"] = Js.Long((JsonObject)missions[random.Next(missions.Count)], "id");
                }
                else
                {
                    node["node_type"] = 6;
                    node["infested_cache_id"] = Js.Long((JsonObject)caches[random.Next(caches.Count)], "id");
                }
                store.Nodes[id] = node;
            }
        }

        /// <summary>A player's base as a map node (node_type 3), with the id of its character.</summary>
        static JsonObject BaseNode(AccountState player)
        {
            JsonObject ch = player.Character;
            return new JsonObject
            {
                ["id"] = player.Dbid,
                ["node_type"] = 3,
                ["appearance"] = 0,
                ["level"] = Js.Int(ch, "level"),
                ["tile"] = TileOf(ch).DeepClone(),
                ["character_id"] = player.Dbid,
                ["protected_until@"] = Js.Copy(Js.Obj(ch, "base_node_protectable")["protected_until@"]),
            };
        }

        /// <summary>A player as the map's "characters" entry.</summary>
        static JsonObject CharacterEntry(AccountState player)
        {
            JsonObject ch = player.Character;
            JsonObject guild = Js.Obj(player.Account, "guild");
            return new JsonObject
            {
                ["id"] = player.Dbid,
                ["image"] = null,
                ["display_name"] = ch["display_name"].DeepClone(),
                ["level"] = Js.Int(ch, "level"),
                ["avatar"] = Js.Int(ch, "avatar"),
                ["power"] = Js.Long(ch, "power"),
                ["guild_id"] = Js.Long(guild, "id"),
                ["guild_abbr"] = Js.Str(guild, "sabbr"),
                ["flag_data"] = Js.Copy(ch["flag_data"]),
            };
        }

        static IEnumerable<JsonObject> NodesIn(Store store, int ax, int ay)
        {
            EnsureCell(store, ax, ay);
            foreach (JsonObject node in store.Nodes.Values)
            {
                JsonObject tile = TileOf(node);
                if (X(tile) / Cell == ax && Y(tile) / Cell == ay)
                {
                    yield return node;
                }
            }
            foreach (AccountState player in store.Players.Values)
            {
                if (player.Character != null && X(TileOf(player.Character)) / Cell == ax && Y(TileOf(player.Character)) / Cell == ay)
                {
                    yield return BaseNode(player);
                }
            }
        }

        /// <summary>A node by id: generated, landmark or base; null when unknown.</summary>
        public static JsonObject Node(Store store, long id)
        {
            JsonObject node;
            if (store.Nodes.TryGetValue(id, out node))
            {
                return node;
            }
            AccountState player = store.ByDbid(id);
            return player != null && player.Character != null ? BaseNode(player) : null;
        }

        static bool Occupied(Store store, int x, int y)
        {
            EnsureCell(store, x / Cell, y / Cell);
            foreach (JsonObject node in store.Nodes.Values)
            {
                if (X(TileOf(node)) == x && Y(TileOf(node)) == y)
                {
                    return true;
                }
            }
            foreach (AccountState player in store.Players.Values)
            {
                if (player.Character != null && X(TileOf(player.Character)) == x && Y(TileOf(player.Character)) == y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A new player's base: the next free base tile of a grid starting near (67, 67).</summary>
        public static void PlaceBase(Store store, AccountState player)
        {
            int spacing = (int)store.Setting("base_spacing", 8);
            for (long n = player.Dbid - 1000; ; n++)
            {
                int x = 64 + (int)(n % 16) * spacing + 3;
                int y = 64 + (int)(n / 16 % 64) * spacing + 3;
                if (!Occupied(store, x, y))
                {
                    player.Character["tile"] = Tile(x, y);
                    return;
                }
            }
        }

        /// <summary>Moves the caller's base to a free tile (a teleport); 400 code 2 when the tile is taken or off the map.</summary>
        public static void MoveBase(Call c, int x, int y)
        {
            if (x < 0 || y < 0 || x >= MaxCell * Cell || y >= MaxCell * Cell || Occupied(c.Store, x, y))
            {
                throw Call.Fail(400, 2, "that tile is not free");
            }
            c.Character["tile"] = Tile(x, y);
            c.Reply.C("tile", c.Character["tile"]);
            c.Reply.Add("map", "nodes", BaseNode(c.Player));
        }

        /// <summary>A free base tile near the caller's base, found from a seed (a random teleport).</summary>
        public static void MoveBaseRandom(Call c)
        {
            var random = new Random((int)(c.Player.Dbid * 31 + c.Store.NextId()));
            JsonObject tile = TileOf(c.Character);
            for (int attempt = 0; attempt < 100; attempt++)
            {
                int x = Math.Max(3, X(tile) + (random.Next(-8, 9) * 8)) / 8 * 8 + 3;
                int y = Math.Max(3, Y(tile) + (random.Next(-8, 9) * 8)) / 8 * 8 + 3;
                if ((x != X(tile) || y != Y(tile)) && !Occupied(c.Store, x, y))
                {
                    MoveBase(c, x, y);
                    return;
                }
            }
            throw Call.Fail(400, 2, "no free tile nearby");
        }

        /// <summary>A mission node on a free tile near the caller's base (admin spawn_mission).</summary>
        public static JsonObject SpawnMission(Call c, long missionId)
        {
            JsonObject tile = TileOf(c.Character);
            for (int r = 1; r < 16; r++)
            {
                for (int dx = -r; dx <= r; dx++)
                {
                    int x = X(tile) + dx;
                    int y = Y(tile) + r;
                    if (x >= 0 && !BaseTile(x, y) && !Occupied(c.Store, x, y))
                    {
                        long id = c.Store.NextId();
                        var node = new JsonObject { ["id"] = id, ["node_type"] = 5, ["appearance"] = 0, ["level"] = 1, ["tile"] = Tile(x, y), ["mission_id"] = missionId };
                        c.Store.Nodes[id] = node;
                        return node;
                    }
                }
            }
            throw Call.Fail(400, 144, "no free tile nearby");
        }

        static void Remove(Store store, long id)
        {
            store.Nodes.Remove(id);
            store.GoneNodes.Add(id);
        }

        /// <summary>
        /// POST map/map_data_for_aoi_range left, bottom, right, top (AOI cells, inclusive): the nodes, the players and
        /// the moving raiding parties of those cells, as the map root. 107 for a range that is inverted or wider than
        /// "_server".max_aoi_span cells; the rest is clamped to the map (a range wholly off it holds no nodes).
        /// </summary>
        static void AoiRange(Call c)
        {
            int left = c.Int("left");
            int bottom = c.Int("bottom");
            int right = c.Int("right");
            int top = c.Int("top");
            int span = (int)c.Store.Setting("max_aoi_span", 8);
            if (right < left || top < bottom || right - left >= span || top - bottom >= span)
            {
                throw Call.Fail(400, 107, "invalid AOI");
            }
            left = Math.Max(0, left);
            bottom = Math.Max(0, bottom);
            right = Math.Min(MaxCell - 1, right);
            top = Math.Min(MaxCell - 1, top);
            var nodes = new JsonArray();
            var characters = new JsonArray();
            var parties = new JsonArray();
            JsonObject root = c.Reply.Root("map");
            root["id"] = 1;
            root["nodes"] = nodes;
            root["public_raiding_parties"] = parties;
            root["characters"] = characters;
            var shown = new HashSet<long>();
            for (int ax = left; ax <= right; ax++)
            {
                for (int ay = bottom; ay <= top; ay++)
                {
                    foreach (JsonObject node in NodesIn(c.Store, ax, ay))
                    {
                        nodes.Add(Js.Render(node));
                        if (Js.Int(node, "node_type") == 3)
                        {
                            shown.Add(Js.Long(node, "character_id"));
                        }
                    }
                }
            }
            foreach (AccountState player in c.Store.Players.Values)
            {
                if (player.Character == null)
                {
                    continue;
                }
                foreach (JsonObject party in Js.Arr(player.Character, "raiding_parties"))
                {
                    if (Js.Str(party, "status") == "complete")
                    {
                        continue;
                    }
                    JsonObject target = Js.Obj(party, "target_tile");
                    JsonObject source = Js.Obj(party, "source_tile");
                    if (InRange(target, left, bottom, right, top) || InRange(source, left, bottom, right, top))
                    {
                        parties.Add(Js.Render(Public(party, true)));
                        shown.Add(player.Dbid);
                    }
                }
            }
            foreach (long dbid in shown)
            {
                AccountState player = c.Store.ByDbid(dbid);
                if (player != null && player.Character != null)
                {
                    characters.Add(Js.Render(CharacterEntry(player)));
                }
            }
            c.Reply.Set("more_data", false);
        }

        static bool InRange(JsonObject tile, int left, int bottom, int right, int top)
        {
            int ax = X(tile) / Cell;
            int ay = Y(tile) / Cell;
            return ax >= left && ax <= right && ay >= bottom && ay <= top;
        }

        /// <summary>POST map/node_data_refresh node_id: that node, or it deleted once used up; 104 when unknown.</summary>
        static void NodeRefresh(Call c)
        {
            long id = c.Long("node_id");
            c.Reply.Root("map")["id"] = 1;
            if (c.Store.GoneNodes.Contains(id))
            {
                c.Reply.Gone("map", "nodes", id);
                return;
            }
            JsonObject node = Node(c.Store, id);
            if (node == null)
            {
                throw Call.Fail(404, 104, "no node " + id);
            }
            c.Reply.Add("map", "nodes", node);
            if (Js.Int(node, "node_type") == 3)
            {
                c.Reply.Add("map", "characters", CharacterEntry(c.Store.ByDbid(Js.Long(node, "character_id"))));
            }
        }

        // ---- raiding parties ----

        /// <summary>The public view of a party (RaidingPartyPublic / the map's RaidingPartyData).</summary>
        static JsonObject Public(JsonObject party, bool forMap)
        {
            var view = new JsonObject();
            foreach (string key in new[] { "id", "character_id", "character_name", "status", "animation_hint", "state_start_at@", "state_end_at@", "target_tile", "source_tile" })
            {
                view[key] = Js.Copy(party[key]);
            }
            if (forMap)
            {
                view["type"] = Js.Copy(party["type"]);
                view["total_load"] = Js.Long(party, "_load_total");
                view["survivor_count"] = Js.Arr(Js.Obj(party, "loadout"), "survivor_ids").Count;
                view["hidden"] = false;
            }
            return view;
        }

        static double Travel(Store store, JsonObject from, JsonObject to)
        {
            double dx = X(from) - X(to);
            double dy = Y(from) - Y(to);
            double coefficient = Js.Dbl(store.Config, "tile_traversal_speed_coefficient", 1);
            return Math.Max(1, Math.Sqrt(dx * dx + dy * dy) * coefficient);
        }

        static bool Active(JsonObject party)
        {
            string status = Js.Str(party, "status");
            return status != "complete" && status != "inactive";
        }

        /// <summary>
        /// A new party from the caller's base to a node. Raids and reinforcements take survivors[] (idle, owned) and
        /// an optional council_id; the RV's raiding_party_count limits the parties out at once (108 troops, 123
        /// target or limit). Finished parties are dropped from the list.
        /// </summary>
        static JsonObject Launch(Call c, string type, bool troops)
        {
            JsonObject ch = c.Character;
            long nodeId = c.Long("target_node_id");
            JsonObject node = Node(c.Store, nodeId);
            if (node == null)
            {
                throw Call.Fail(404, 104, "no node " + nodeId);
            }
            if (Js.Int(node, "node_type") == 3 && Js.Long(node, "character_id") == c.Player.Dbid)
            {
                throw Call.Fail(400, 123, "that is your own camp");
            }
            JsonArray parties = Js.Arr(ch, "raiding_parties");
            int active = 0;
            foreach (JsonObject other in parties)
            {
                if (Active(other))
                {
                    active++;
                }
            }
            if (active >= (int)Game.Effect(c.Store, Game.BuildingBySymbol(ch, "rv"), "raiding_party_count", 1))
            {
                throw Call.Fail(400, 123, "no more parties can go out");
            }
            var survivorIds = new JsonArray();
            var troopsOut = new List<JsonObject>();
            long councilId = 0;
            if (troops)
            {
                foreach (string text in c.Array("survivors"))
                {
                    long id;
                    JsonObject survivor = long.TryParse(text, out id) ? Js.Find(ch["survivors"] as JsonArray, id) : null;
                    if (survivor == null || Js.Str(survivor, "status") != "unassigned")
                    {
                        throw Call.Fail(400, 108, "survivor " + text + " cannot go");
                    }
                    survivorIds.Add(id);
                    troopsOut.Add(survivor);
                }
                if (troopsOut.Count == 0)
                {
                    throw Call.Fail(400, 108, "a party needs survivors");
                }
                councilId = c.Long("council_id", 0);
                if (councilId > 0)
                {
                    JsonObject member = Js.Find(ch["council"] as JsonArray, councilId);
                    if (member == null || !Js.Bool(member, "owned") || Js.Str(member, "status") != "unassigned")
                    {
                        throw Call.Fail(400, 108, "council member " + councilId + " cannot go");
                    }
                    troopsOut.Add(member);
                }
            }
            if (type == "Raiding" && Js.Int(node, "node_type") == 3 && Js.Dbl(node, "protected_until@") > Js.Now)
            {
                throw Call.Fail(400, 123, "that camp is protected");
            }

            for (int i = parties.Count - 1; i >= 0; i--)
            {
                var old = (JsonObject)parties[i];
                if (!Active(old))
                {
                    parties.RemoveAt(i);
                    c.Reply.CGone("raiding_parties", Js.Long(old, "id"));
                }
            }
            foreach (JsonObject troop in troopsOut)
            {
                troop["status"] = "on_raid";
                c.Reply.CAdd(Js.Str(troop, "clazz") == "Council" ? "council" : "survivors", troop);
            }
            double now = Js.Now;
            JsonObject source = TileOf(ch);
            JsonObject target = TileOf(node);
            double travel = Travel(c.Store, source, target);
            long partyId = c.Store.NextId();
            var party = new JsonObject
            {
                ["id"] = partyId,
                ["character_id"] = c.Player.Dbid,
                ["character_name"] = Js.Copy(ch["display_name"]),
                ["status"] = "outbound",
                ["animation_hint"] = type == "Reinforcing" ? "moving_with_reinforce" : type == "Raiding" ? "moving_with_attack" : "unset",
                ["state_start_at@"] = now,
                ["state_end_at@"] = now + travel,
                ["target_tile"] = target.DeepClone(),
                ["source_tile"] = source.DeepClone(),
                ["type"] = type,
                ["loadout"] = new JsonObject { ["id"] = partyId, ["council_id"] = councilId, ["survivor_ids"] = survivorIds },
                ["_node"] = nodeId,
                ["_travel"] = travel,
                ["_load"] = new JsonArray(),
            };
            parties.Add(party);
            c.Reply.CAdd("raiding_parties", party);

            AccountState defender = Js.Int(node, "node_type") == 3 ? c.Store.ByDbid(Js.Long(node, "character_id")) : null;
            if (defender != null && type == "Raiding")
            {
                Call d = c.For(defender);
                JsonObject threat = Public(party, false);
                threat["_owner"] = c.Player.Dbid;
                Js.Arr(defender.Character, "threats").Add(threat);
                d.Reply.CAdd("threats", threat);
                PubSub.Event(c.Store, defender, "THREAT.UPDATE", null, "a", partyId.ToString());
                PubSub.Event(c.Store, defender, "NODE_ATTACK", null);
            }
            return party;
        }

        /// <summary>POST raiding_party/launch_raid target_node_id, survivors[], council_id.</summary>
        static void LaunchRaid(Call c)
        {
            Launch(c, "Raiding", true);
        }

        /// <summary>POST raiding_party/launch_reinforce target_node_id, survivors[], council_id.</summary>
        static void LaunchReinforce(Call c)
        {
            Launch(c, "Reinforcing", true);
        }

        /// <summary>POST raiding_party/launch_scouting_party target_node_id: a scout, no troops.</summary>
        static void LaunchScout(Call c)
        {
            Launch(c, "Scouting", false);
        }

        static JsonObject OwnParty(Call c, long id)
        {
            JsonObject party = Js.Find(c.Character["raiding_parties"] as JsonArray, id);
            if (party == null)
            {
                throw Call.Fail(404, 104, "no raiding party " + id);
            }
            return party;
        }

        /// <summary>
        /// POST raiding_party/request_status id [survivors[], council]: the party moved on by time (arrival, work,
        /// return, completion with its load), with what that changed.
        /// </summary>
        static void RequestStatus(Call c)
        {
            JsonObject party = OwnParty(c, c.Long("id"));
            Advance(c, party);
            c.Reply.CAdd("raiding_parties", party);
        }

        /// <summary>Moves a party through the states whose end has passed; publishes RAID.UPDATE when it moved.</summary>
        public static void Advance(Call c, JsonObject party)
        {
            bool moved = false;
            while (Active(party) && Js.Dbl(party, "state_end_at@") <= Js.Now)
            {
                double at = Js.Dbl(party, "state_end_at@");
                string status = Js.Str(party, "status");
                if (status == "outbound")
                {
                    Arrive(c, party, at);
                }
                else if (status == "scavenging")
                {
                    Gather(c, party, 1);
                    Head(party, "inbound", at, Js.Dbl(party, "_travel"));
                }
                else
                {
                    Home(c, party);
                }
                moved = true;
            }
            if (moved)
            {
                c.Reply.CAdd("raiding_parties", party);
                PubSub.Event(c.Store, c.Player, "RAID.UPDATE", null, Js.Str(party, "id"));
            }
        }

        static void Head(JsonObject party, string status, double from, double seconds)
        {
            party["status"] = status;
            party["state_start_at@"] = from;
            party["state_end_at@"] = from + seconds;
        }

        static List<JsonObject> Troops(Call c, JsonObject party)
        {
            var troops = new List<JsonObject>();
            JsonObject loadout = Js.Obj(party, "loadout");
            foreach (JsonNode id in Js.Arr(loadout, "survivor_ids"))
            {
                JsonObject survivor = Js.Find(c.Character["survivors"] as JsonArray, (long)Js.Num(id));
                if (survivor != null)
                {
                    troops.Add(survivor);
                }
            }
            return troops;
        }

        static JsonObject MiniNode(JsonObject node, string name)
        {
            JsonObject tile = TileOf(node);
            return new JsonObject { ["coords"] = new JsonObject { ["x"] = X(tile), ["y"] = Y(tile) }, ["name"] = name, ["node_type"] = Js.Int(node, "node_type") };
        }

        static string NodeName(Store store, JsonObject node)
        {
            switch (Js.Int(node, "node_type"))
            {
                case 2: return Js.Str(node, "resource_type") + " cache";
                case 3: return store.ByDbid(Js.Long(node, "character_id")).DisplayName;
                case 4: return Js.Str(node, "name");
                case 5: return Js.Str(Js.Find(store.GameData["missions"] as JsonArray, Js.Long(node, "mission_id")), "name");
                case 6: return Js.Str(Js.Find(store.GameData["infested_caches"] as JsonArray, Js.Long(node, "infested_cache_id")), "name");
            }
            return "node";
        }

        /// <summary>The party reached its node: scouting, scavenging, a mission, a battle, or a landmark fight.</summary>
        static void Arrive(Call c, JsonObject party, double at)
        {
            Store store = c.Store;
            long nodeId = Js.Long(party, "_node");
            JsonObject node = store.GoneNodes.Contains(nodeId) ? null : Node(store, nodeId);
            double back = Js.Dbl(party, "_travel");
            string type = Js.Str(party, "type");
            if (node == null || type == "Reinforcing")
            {
                Head(party, "inbound", at, back);
                return;
            }
            if (type == "Scouting")
            {
                Scout(c, party, node);
                Head(party, "inbound", at, back);
                return;
            }
            switch (Js.Int(node, "node_type"))
            {
                case 2:
                case 6:
                    double work = Js.Int(node, "node_type") == 6
                        ? Js.Dbl(Js.Find(store.GameData["infested_caches"] as JsonArray, Js.Long(node, "infested_cache_id")), "scavenge_time", 10)
                        : store.Setting("scavenge_seconds", 10);
                    Head(party, "scavenging", at, work);
                    party["_work"] = work;
                    return;
                case 3:
                    Battle(c, party, node);
                    break;
                case 4:
                    int landmarkId = Js.Int(node, "landmark_id");
                    Dictionary<long, int> battles;
                    if (!store.LandmarkBattles.TryGetValue(landmarkId, out battles))
                    {
                        battles = new Dictionary<long, int>();
                        store.LandmarkBattles[landmarkId] = battles;
                    }
                    int fought;
                    battles.TryGetValue(c.Player.Dbid, out fought);
                    battles[c.Player.Dbid] = fought + 1;
                    break;
                case 5:
                    Mission(c, party, node);
                    break;
            }
            party["animation_hint"] = "successful_battle_then_vanish";
            Head(party, "inbound", at, back);
        }

        /// <summary>Takes from a resource node or an infested cache what the party carries (a share of it when cut short).</summary>
        static void Gather(Call c, JsonObject party, double share)
        {
            long nodeId = Js.Long(party, "_node");
            JsonObject node = c.Store.GoneNodes.Contains(nodeId) ? null : Node(c.Store, nodeId);
            if (node == null)
            {
                return;
            }
            var load = Js.Arr(party, "_load");
            var troops = Troops(c, party);
            if (Js.Int(node, "node_type") == 6)
            {
                JsonObject cache = Js.Find(c.Store.GameData["infested_caches"] as JsonArray, Js.Long(node, "infested_cache_id"));
                foreach (JsonObject reward in Js.Arr(cache, "rewards"))
                {
                    load.Add(Game.RewardOf(Js.Str(reward, "symbol"), (long)(Js.Long(reward, "quantity") * share)));
                }
                Remove(c.Store, nodeId);
            }
            else
            {
                double capacity = 0;
                foreach (JsonObject troop in troops)
                {
                    capacity += Math.Max(100, Game.Stat(troop, 7));
                }
                long amount = (long)Math.Min(Js.Long(node, "resource_amount"), capacity * share);
                node["resource_amount"] = Js.Long(node, "resource_amount") - amount;
                load.Add(Game.RewardOf(Js.Str(node, "resource_type").ToLowerInvariant(), amount));
                if (Js.Long(node, "resource_amount") <= 0)
                {
                    Remove(c.Store, nodeId);
                }
            }
            party["_load_total"] = LoadTotal(load);
            var survivors = new JsonArray();
            foreach (JsonObject troop in troops)
            {
                survivors.Add(new JsonObject { ["portrait"] = Js.Copy(troop["portrait"]), ["xp_reward"] = 10 });
            }
            Mail.Report(c, c.Player, "Scavenging: " + NodeName(c.Store, node), new JsonObject
            {
                ["version"] = 1, ["report_type"] = "Resource", ["node"] = MiniNode(node, NodeName(c.Store, node)),
                ["spoils"] = load.DeepClone(), ["council"] = null, ["survivors"] = survivors,
            });
        }

        static long LoadTotal(JsonArray load)
        {
            long total = 0;
            foreach (JsonObject reward in load)
            {
                total += Js.Long(reward, "quantity");
            }
            return total;
        }

        static void Mission(Call c, JsonObject party, JsonObject node)
        {
            JsonObject mission = Js.Find(c.Store.GameData["missions"] as JsonArray, Js.Long(node, "mission_id"));
            var load = Js.Arr(party, "_load");
            foreach (JsonObject reward in Js.Arr(mission, "rewards"))
            {
                load.Add(reward.DeepClone());
            }
            party["_load_total"] = LoadTotal(load);
            Remove(c.Store, Js.Long(node, "id"));
            var survivors = new JsonArray();
            foreach (JsonObject troop in Troops(c, party))
            {
                Survivors.GrantXp(c, troop, 20);
                survivors.Add(new JsonObject { ["portrait"] = Js.Copy(troop["portrait"]), ["max_health"] = Js.Long(Js.Find(troop["stats"] as JsonArray, 4), "max"), ["damage_taken"] = 0, ["health"] = (long)Game.Stat(troop, 4), ["xp_reward"] = 20 });
            }
            JsonArray progresses = Js.Arr(c.Character, "mission_progresses");
            string missionType = Js.Str(mission, "type");
            JsonObject progress = Js.FindStr(progresses, "type", missionType);
            if (progress == null)
            {
                progress = new JsonObject { ["id"] = c.Store.NextId(), ["type"] = missionType, ["level"] = 0 };
                progresses.Add(progress);
            }
            progress["level"] = Js.Int(progress, "level") + 1;
            c.Reply.CAdd("mission_progresses", progress);
            Mail.Report(c, c.Player, "Mission: " + Js.Str(mission, "name"), new JsonObject
            {
                ["version"] = 1, ["report_type"] = "Mission", ["node"] = MiniNode(node, Js.Str(mission, "name")), ["type"] = missionType,
                ["level"] = Js.Int(node, "level"), ["outcome"] = "Victory", ["council"] = null, ["survivors"] = survivors, ["req_attempts"] = new JsonArray(),
            });
        }

        /// <summary>
        /// A raid on another camp: the attack (the troops' Attack) wears down the defender's fortifications; past half
        /// of them it is a victory, carrying off a tenth of each stockpiled resource above the storehouse's protection.
        /// Both sides get a battle report; the defender's threat ends.
        /// </summary>
        static void Battle(Call c, JsonObject party, JsonObject node)
        {
            AccountState defender = c.Store.ByDbid(Js.Long(node, "character_id"));
            Call d = c.For(defender);
            JsonObject fortifications = Js.Obj(defender.Character, "fortifications");
            double attack = 0;
            foreach (JsonObject troop in Troops(c, party))
            {
                attack += Game.Stat(troop, 1);
            }
            long before = Js.Long(fortifications, "current");
            long after = Math.Max(0, before - (long)attack);
            fortifications["current"] = after;
            d.Reply.C("fortifications", fortifications);
            bool victory = after <= Js.Long(fortifications, "max") / 2;
            var stolen = new JsonArray();
            if (victory)
            {
                double kept = Game.Effect(c.Store, Game.BuildingBySymbol(defender.Character, "resource_protection"), "protected_amount", 0);
                foreach (string symbol in new[] { "salvage", "fuel", "food", "lumber" })
                {
                    long amount = (long)Math.Max(0, (Game.Amount(defender.Character, symbol) - kept) / 10);
                    if (amount > 0)
                    {
                        Game.Give(d, symbol, -amount);
                        stolen.Add(Game.RewardOf(symbol, amount));
                        Js.Arr(party, "_load").Add(Game.RewardOf(symbol, amount));
                    }
                }
                party["_load_total"] = LoadTotal(Js.Arr(party, "_load"));
            }
            JsonArray threats = Js.Arr(defender.Character, "threats");
            JsonObject threat = Js.Find(threats, Js.Long(party, "id"));
            if (threat != null)
            {
                threats.Remove(threat);
                d.Reply.CGone("threats", Js.Long(threat, "id"));
                PubSub.Event(c.Store, defender, "THREAT.UPDATE", null, "r", Js.Str(party, "id"));
            }
            JsonObject attackerBrief = new JsonObject { ["id"] = c.Player.Dbid, ["dbid"] = c.Player.Dbid, ["display_name"] = c.Player.DisplayName };
            JsonObject defenderBrief = new JsonObject { ["id"] = defender.Dbid, ["dbid"] = defender.Dbid, ["display_name"] = defender.DisplayName };
            var outcomes = new JsonArray
            {
                new JsonObject { ["player"] = attackerBrief, ["total_damage_dealt"] = (long)attack, ["percent_remaining_health"] = 100, ["morale_percent"] = 1.0, ["survivors"] = new JsonArray() },
                new JsonObject { ["player"] = defenderBrief, ["total_damage_dealt"] = 0, ["percent_remaining_health"] = Js.Long(fortifications, "max") == 0 ? 0 : after * 100 / Js.Long(fortifications, "max"), ["morale_percent"] = 1.0, ["survivors"] = new JsonArray() },
            };
            JsonObject mini = MiniNode(node, defender.DisplayName);
            Mail.Report(c, c.Player, "Battle against " + defender.DisplayName, new JsonObject
            {
                ["version"] = 1, ["report_type"] = "Battle", ["node"] = mini, ["role"] = "Attacker", ["outcome"] = victory ? "Victory" : "Defeat", ["resources"] = stolen, ["outcomes"] = outcomes,
            });
            Mail.Report(c, defender, "Your camp was attacked by " + c.Player.DisplayName, new JsonObject
            {
                ["version"] = 1, ["report_type"] = "Battle", ["node"] = mini.DeepClone(), ["role"] = "Defender", ["outcome"] = victory ? "Defeat" : "Victory", ["resources"] = stolen.DeepClone(), ["outcomes"] = outcomes.DeepClone(),
            });
        }

        /// <summary>A scouting report of the node: the caller's scout_report, kept per node, and mailed.</summary>
        static void Scout(Call c, JsonObject party, JsonObject node)
        {
            string name = NodeName(c.Store, node);
            var report = new JsonObject
            {
                ["version"] = 1, ["report_type"] = "Scouting", ["node"] = MiniNode(node, name), ["role"] = "Attacker", ["name"] = name,
                ["source"] = MiniNode(BaseNode(c.Player), c.Player.DisplayName), ["resources"] = new JsonArray(), ["survivor_count"] = 0, ["power"] = 0,
                ["assault_count"] = 0, ["guard_count"] = 0, ["scavenger_count"] = 0, ["sniper_count"] = 0, ["time@"] = Js.Now,
            };
            if (Js.Int(node, "node_type") == 2)
            {
                ((JsonArray)report["resources"]).Add(Game.RewardOf(Js.Str(node, "resource_type").ToLowerInvariant(), Js.Long(node, "resource_amount")));
            }
            if (Js.Int(node, "node_type") == 3)
            {
                AccountState other = c.Store.ByDbid(Js.Long(node, "character_id"));
                JsonObject och = other.Character;
                report["scouted_character_id"] = other.Dbid;
                report["scouted_character_avatar"] = Js.Int(och, "avatar");
                report["scouted_character_level"] = Js.Int(och, "level");
                report["power"] = Js.Long(och, "power");
                int count = 0;
                foreach (JsonObject survivor in Js.Arr(och, "survivors"))
                {
                    string key = Js.Str(survivor, "clazz").ToLowerInvariant() + "_count";
                    report[key] = Js.Int(report, key) + 1;
                    count++;
                }
                report["survivor_count"] = count;
                foreach (string symbol in new[] { "salvage", "fuel", "food", "lumber" })
                {
                    ((JsonArray)report["resources"]).Add(Game.RewardOf(symbol, Game.Amount(och, symbol)));
                }
                PubSub.Event(c.Store, other, "NODE_ATTACK", null);
            }
            c.Player.ScoutReports[Js.Long(node, "id")] = report;
            c.Character["scout_report"] = report;
            c.Reply.C("scout_report", report);
            var mailed = (JsonObject)Js.Render(report);
            Mail.Report(c, c.Player, "Scouting: " + name, mailed);
        }

        /// <summary>The party is home: its troops are idle again and its load goes to the stockpile.</summary>
        static void Home(Call c, JsonObject party)
        {
            party["status"] = "complete";
            party["animation_hint"] = "unset";
            foreach (JsonObject reward in Js.Arr(party, "_load"))
            {
                Game.Give(c, Js.Str(reward, "symbol"), Js.Long(reward, "quantity"));
            }
            party["_load"] = new JsonArray();
            JsonObject loadout = Js.Obj(party, "loadout");
            foreach (JsonObject troop in Troops(c, party))
            {
                if (Js.Str(troop, "status") == "on_raid")
                {
                    troop["status"] = "unassigned";
                    c.Reply.CAdd("survivors", troop);
                }
            }
            JsonObject member = Js.Find(c.Character["council"] as JsonArray, Js.Long(loadout, "council_id"));
            if (member != null && Js.Str(member, "status") == "on_raid")
            {
                member["status"] = "unassigned";
                c.Reply.CAdd("council", member);
            }
        }

        /// <summary>Speeds a moving party up (march boost): the time left shrinks by the percent.</summary>
        public static void Boost(Call c, JsonObject party, double percent)
        {
            double now = Js.Now;
            double end = Js.Dbl(party, "state_end_at@");
            party["state_end_at@"] = now + Math.Max(0, end - now) * (1 - percent / 100);
            c.Reply.CAdd("raiding_parties", party);
        }

        /// <summary>Brings a party home at once (recall): an outbound party turns back, a returning one arrives.</summary>
        public static void Recall(Call c, JsonObject party)
        {
            if (!Active(party))
            {
                throw Call.Fail(400, 0, "the party is not out");
            }
            if (Js.Str(party, "status") == "scavenging")
            {
                Gather(c, party, Math.Min(1, (Js.Now - Js.Dbl(party, "state_start_at@")) / Math.Max(1, Js.Dbl(party, "_work", 1))));
            }
            Head(party, "inbound", Js.Now, 0);
            Advance(c, party);
        }

        public static JsonObject PartyOf(Call c, long id)
        {
            return OwnParty(c, id);
        }

        /// <summary>POST raiding_party/cancel_scavenging id (the node): the party there turns home with what it has so far (137 none there, 138 not scavenging).</summary>
        static void CancelScavenging(Call c)
        {
            long nodeId = c.Long("id");
            JsonObject found = null;
            foreach (JsonObject party in Js.Arr(c.Character, "raiding_parties"))
            {
                if (Js.Long(party, "_node") == nodeId && Active(party))
                {
                    found = party;
                }
            }
            if (found == null)
            {
                throw Call.Fail(400, 137, "no party at that node");
            }
            Advance(c, found);
            if (Js.Str(found, "status") != "scavenging")
            {
                throw Call.Fail(400, 138, "the party is not scavenging");
            }
            double share = Math.Min(1, (Js.Now - Js.Dbl(found, "state_start_at@")) / Math.Max(1, Js.Dbl(found, "_work", 1)));
            Gather(c, found, share);
            Head(found, "inbound", Js.Now, Js.Dbl(found, "_travel"));
            c.Reply.CAdd("raiding_parties", found);
            PubSub.Event(c.Store, c.Player, "RAID.UPDATE", null, Js.Str(found, "id"));
        }

        /// <summary>POST raiding_party/get_latest_scouting_report nid: the last report of that node as scout_report.</summary>
        static void LatestScoutReport(Call c)
        {
            JsonObject report;
            if (!c.Player.ScoutReports.TryGetValue(c.Long("nid"), out report))
            {
                throw Call.Fail(404, 104, "that node was never scouted");
            }
            c.Character["scout_report"] = report;
            c.Reply.C("scout_report", report);
        }

        /// <summary>GET raiding_party/reinforcement_slots target_node_id: slots{available, total} at that node.</summary>
        static void ReinforcementSlots(Call c)
        {
            long nodeId = c.Long("target_node_id");
            if (Node(c.Store, nodeId) == null)
            {
                throw Call.Fail(404, 104, "no node " + nodeId);
            }
            int total = (int)c.Store.Setting("reinforcement_slots", 5);
            int used = 0;
            foreach (AccountState player in c.Store.Players.Values)
            {
                foreach (JsonObject party in player.Character == null ? new JsonArray() : Js.Arr(player.Character, "raiding_parties"))
                {
                    if (Js.Long(party, "_node") == nodeId && Js.Str(party, "type") == "Reinforcing" && Active(party))
                    {
                        used++;
                    }
                }
            }
            c.Reply.Set("slots", new JsonObject { ["available"] = Math.Max(0, total - used), ["total"] = total });
        }

        // ---- threats ----

        /// <summary>
        /// A threat whose end has passed is settled: a raid by another player moves on (through its owner); walkers
        /// (admin attack_me) wear down the fortifications and leave a report.
        /// </summary>
        static void Settle(Call c, JsonObject threat)
        {
            if (Js.Dbl(threat, "state_end_at@") > Js.Now)
            {
                return;
            }
            AccountState owner = threat["_owner"] != null ? c.Store.ByDbid(Js.Long(threat, "_owner")) : null;
            if (owner != null && owner.Character != null)
            {
                JsonObject party = Js.Find(owner.Character["raiding_parties"] as JsonArray, Js.Long(threat, "id"));
                if (party != null)
                {
                    Advance(c.For(owner), party);
                }
                if (Js.Find(c.Character["threats"] as JsonArray, Js.Long(threat, "id")) != null)
                {
                    Js.Arr(c.Character, "threats").Remove(threat);
                    c.Reply.CGone("threats", Js.Long(threat, "id"));
                }
                return;
            }
            JsonObject fortifications = Js.Obj(c.Character, "fortifications");
            long damage = 10L * Math.Max(1, Js.Long(threat, "_walkers", 1));
            fortifications["current"] = Math.Max(0, Js.Long(fortifications, "current") - damage);
            c.Reply.C("fortifications", fortifications);
            Js.Arr(c.Character, "threats").Remove(threat);
            c.Reply.CGone("threats", Js.Long(threat, "id"));
            Mail.Report(c, c.Player, "Walkers attacked your camp", new JsonObject
            {
                ["version"] = 1, ["report_type"] = "Battle", ["node"] = MiniNode(BaseNode(c.Player), c.Player.DisplayName), ["role"] = "Defender",
                ["outcome"] = Js.Long(fortifications, "current") > 0 ? "Victory" : "Defeat", ["resources"] = new JsonArray(), ["outcomes"] = new JsonArray(),
            });
            PubSub.Event(c.Store, c.Player, "THREAT.UPDATE", null, "r", Js.Str(threat, "id"));
        }

        /// <summary>Admin attack_me: walkers march on the caller's camp, arriving after the given seconds.</summary>
        public static JsonObject Walkers(Call c, int count, double seconds, int fromX, int fromY)
        {
            double now = Js.Now;
            var threat = new JsonObject
            {
                ["id"] = c.Store.NextId(),
                ["character_id"] = 0,
                ["character_name"] = "Walkers",
                ["status"] = "outbound",
                ["animation_hint"] = "moving_with_attack",
                ["state_start_at@"] = now,
                ["state_end_at@"] = now + seconds,
                ["target_tile"] = TileOf(c.Character).DeepClone(),
                ["source_tile"] = Tile(fromX, fromY),
                ["_walkers"] = count,
            };
            Js.Arr(c.Character, "threats").Add(threat);
            c.Reply.CAdd("threats", threat);
            PubSub.Event(c.Store, c.Player, "THREAT.UPDATE", null, "a", Js.Str(threat, "id"));
            PubSub.Event(c.Store, c.Player, "NODE_ATTACK", null);
            return threat;
        }

        /// <summary>
        /// The server's clock, run at each pub/sub poll: every player's due threats are settled, and what changed is
        /// pushed to each player it touched as GAME.UPDATE (Settle pushes THREAT.UPDATE).
        /// </summary>
        public static void SettleDue(Store store)
        {
            foreach (AccountState player in new List<AccountState>(store.Players.Values))
            {
                if (player.Character == null)
                {
                    continue;
                }
                var c = new Call { Store = store, Player = player };
                foreach (JsonObject threat in new List<JsonNode>(Js.Arr(player.Character, "threats")))
                {
                    Settle(c, threat);
                }
                foreach (Call done in new List<Call>(c.Sides.Values) { c })
                {
                    if (done.Reply.Body.Count > 0)
                    {
                        PubSub.Event(store, done.Player, "GAME.UPDATE", done.Reply.Body);
                    }
                }
            }
        }

        /// <summary>GET threat: the threats against the caller's camp, settled where due.</summary>
        static void Threats(Call c)
        {
            foreach (JsonObject threat in new List<JsonNode>(Js.Arr(c.Character, "threats")))
            {
                Settle(c, threat);
            }
            foreach (JsonObject threat in Js.Arr(c.Character, "threats"))
            {
                c.Reply.CAdd("threats", threat);
            }
            Js.Arr(c.Reply.Root("character"), "threats");
        }

        /// <summary>GET threat/{id}: that threat, settled when due (then answered deleted).</summary>
        static void Threat(Call c)
        {
            long id;
            long.TryParse(c.Segments["id"], out id);
            JsonObject threat = Js.Find(c.Character["threats"] as JsonArray, id);
            if (threat == null)
            {
                c.Reply.CGone("threats", id);
                return;
            }
            Settle(c, threat);
            if (Js.Find(c.Character["threats"] as JsonArray, id) != null)
            {
                c.Reply.CAdd("threats", threat);
            }
        }

        // ---- landmarks ----

        /// <summary>The landmarks with their battle window as of now: every "_period" seconds a battle of "_duration".</summary>
        public static JsonArray LandmarksView(Store store)
        {
            var list = new JsonArray();
            foreach (JsonObject landmark in Js.Arr(store.GameData, "landmarks"))
            {
                list.Add(LandmarkView(landmark));
            }
            return list;
        }

        static JsonNode LandmarkView(JsonObject landmark)
        {
            double period = Math.Max(60, Js.Dbl(landmark, "_period", 14400));
            double duration = Math.Min(period, Js.Dbl(landmark, "_duration", 3600));
            double now = Js.Now;
            double start = Math.Floor(now / period) * period;
            if (now >= start + duration)
            {
                start += period;
            }
            var view = (JsonObject)Js.Render(landmark);
            view["battle"] = new JsonObject { ["start_at"] = Math.Round(start - now, 1), ["end_at"] = Math.Round(start + duration - now, 1) };
            return view;
        }

        /// <summary>GET landmark/refresh [id] [leader=t/f]: the landmark(s) into game_data; with leader, that landmark's battle board.</summary>
        static void LandmarkRefresh(Call c)
        {
            var list = new JsonArray();
            c.Reply.Root("game_data")["landmarks"] = list;
            if (!c.Has("id"))
            {
                foreach (JsonNode view in LandmarksView(c.Store))
                {
                    list.Add(view.DeepClone());
                }
                return;
            }
            JsonObject landmark = Js.Find(c.Store.GameData["landmarks"] as JsonArray, c.Long("id"));
            if (landmark == null)
            {
                throw Call.Fail(404, 103, "no landmark " + c.Param("id"));
            }
            list.Add(LandmarkView(landmark));
            if (c.Param("leader") != "f")
            {
                BattleBoard(c, Js.Int(landmark, "id"), false, 0);
            }
        }

        /// <summary>GET landmark/battle_leaderboard id, center=t/f, offset: who fought most at the landmark.</summary>
        static void LandmarkLeaderboard(Call c)
        {
            int id = c.Int("id");
            if (Js.Find(c.Store.GameData["landmarks"] as JsonArray, id) == null)
            {
                throw Call.Fail(404, 103, "no landmark " + id);
            }
            BattleBoard(c, id, c.Flag("center"), c.Int("offset", 0));
        }

        static void BattleBoard(Call c, int landmarkId, bool center, int offset)
        {
            var rows = new List<Social.Row>();
            Dictionary<long, int> battles;
            if (c.Store.LandmarkBattles.TryGetValue(landmarkId, out battles))
            {
                foreach (var pair in battles)
                {
                    AccountState player = c.Store.ByDbid(pair.Key);
                    if (player != null && player.Character != null)
                    {
                        rows.Add(new Social.Row { Id = pair.Key, Value = pair.Value, Fields = new JsonObject { ["name"] = player.DisplayName, ["guild_abbreviation"] = Js.Str(Js.Obj(player.Account, "guild"), "sabbr") } });
                    }
                }
            }
            Social.Leaderboard(c, "landmark_" + landmarkId, rows, center, offset);
        }
    }
}
