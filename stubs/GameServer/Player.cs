// Stand-in for the game server: sign-in to the game (config, player, game data), the character's own settings and objectives.
using System;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
    public static class Player
    {
        public static void Register(Router r)
        {
            r.Get("game", "config", Config, false);
            r.Get("game", "config/platform", PlatformConfig);
            r.Get("game", "player", Get);
            r.Get("game", "player/exists/{dbid}", Exists, false);
            r.Post("game", "player/merge", Merge);
            r.Get("game", "player/inspect/{id}", Inspect);
            r.Get("game", "game_data", GameData);
            r.Post("game", "presence/heartbeat/{cid}/{pid}/{gt}/{interval}", Heartbeat);
            r.Post("game", "character/update_name", UpdateName);
            r.Post("game", "character/update_avatar", UpdateAvatar);
            r.Post("game", "character/update_flag", UpdateFlag);
            r.Get("game", "character/resync_purchasable", Resync);
            r.Get("game", "character/status", Status);
            r.Get("game", "character/refresh_state", RefreshState);
            r.Post("game", "character/kill_walker", KillWalker);
            r.Post("game", "objective/claim_reward_for_objective", ClaimObjective);
            r.Post("game", "objective/get_objective_chain_status", ObjectiveStatus);
        }

        /// <summary>The config root as sent: server-only keys dropped, the asset server on this port.</summary>
        public static JsonObject ConfigRoot(Store store)
        {
            var config = (JsonObject)Js.Render(store.Config);
            config["asset_server"] = store.BaseUrl + "assets/";
            return config;
        }

        /// <summary>GET config (no token): the config root.</summary>
        static void Config(Call c)
        {
            c.Reply.Body["config"] = ConfigRoot(c.Store);
        }

        /// <summary>GET config/platform: the platform part of the config root again (realm, shard, skus).</summary>
        static void PlatformConfig(Call c)
        {
            c.Reply.Body["config"] = new JsonObject { ["platform"] = ConfigRoot(c.Store)["platform"].DeepClone() };
        }

        /// <summary>GET player: makes the player on first sign-in, then answers the whole account and character, and every item archetype, through which the client reads its items;
        /// 421 naming another server instead while the store's Misdirect switch is set.</summary>
        static void Get(Call c)
        {
            if (c.Store.Misdirect != null)
            {
                c.Reply.Status = 421;
                c.Reply.ContentType = "text/plain";
                c.Reply.Bytes = System.Text.Encoding.UTF8.GetBytes(c.Store.Misdirect);
                c.Store.Misdirect = null;
                return;
            }
            AccountState player = c.Player;
            if (player.Character == null)
            {
                Create(c);
            }
            string lang = c.Param("lang");
            if (!string.IsNullOrEmpty(lang))
            {
                player.Account["lang"] = lang.ToLowerInvariant();
                player.Locale = lang.ToLowerInvariant();
            }
            player.UtcOffset = c.Int("utc_offset", player.UtcOffset);
            Game.UpdatePower(c);
            RefreshObjectives(c, false);
            c.Reply.Body["account"] = AccountView(player);
            c.Reply.Body["character"] = Js.Render(player.Character);
            c.Reply.Put("item_archetype_cache", "archetypes", c.Store.Archetypes["archetypes"]);
        }

        /// <summary>The account root without mail messages, which the client pages in through the mailbox route.</summary>
        public static JsonNode AccountView(AccountState player)
        {
            var view = (JsonObject)Js.Render(player.Account);
            foreach (JsonObject category in Js.Arr(Js.Obj(view, "mailbox"), "categories"))
            {
                category["messages"] = new JsonArray();
            }
            return view;
        }

        /// <summary>A new player from new_account.json and new_character.json, its base placed on the map.</summary>
        static void Create(Call c)
        {
            Store store = c.Store;
            AccountState player = c.Player;
            double now = Js.Now;

            var ch = (JsonObject)store.NewCharacter.DeepClone();
            Absolute(ch, now);
            ch["id"] = player.Dbid;
            ch["building_descs"] = store.GameData["building_descs"].DeepClone();
            var chains = new JsonArray();
            foreach (JsonObject chain in Js.Arr(store.GameData, "_objective_chains"))
            {
                chains.Add(new JsonObject
                {
                    ["id"] = chain["id"].DeepClone(),
                    ["desc_id"] = chain["desc_id"].DeepClone(),
                    ["symbol"] = chain["symbol"].DeepClone(),
                    ["title"] = chain["title"].DeepClone(),
                    ["status"] = "active",
                    ["active_objective"] = Js.Arr(chain, "objectives")[0].DeepClone(),
                });
            }
            ch["objective_chains"] = chains;

            var account = (JsonObject)store.NewAccount.DeepClone();
            Absolute(account, now);
            account["id"] = player.Dbid;
            account["dbid"] = player.Dbid;
            foreach (JsonObject category in Js.Arr(Js.Obj(account, "mailbox"), "categories"))
            {
                foreach (JsonObject message in Js.Arr(category, "messages"))
                {
                    message["sent"] = Js.NowMs;
                    message["expires"] = Js.NowMs + 30L * 86400 * 1000;
                }
            }

            player.Character = ch;
            player.Account = account;
            Mail.Recount(player);
            Map.PlaceBase(store, player);
        }

        /// <summary>Template times ("@" keys) are seconds after creation; this makes them Unix times.</summary>
        static void Absolute(JsonNode node, double now)
        {
            if (node is JsonObject obj)
            {
                foreach (var pair in new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, JsonNode>>(obj))
                {
                    if (pair.Key.EndsWith("@") && pair.Value != null)
                    {
                        obj[pair.Key] = now + Js.Num(pair.Value);
                    }
                    else
                    {
                        Absolute(pair.Value, now);
                    }
                }
            }
            else if (node is JsonArray arr)
            {
                foreach (JsonNode item in arr)
                {
                    Absolute(item, now);
                }
            }
        }

        /// <summary>GET player/exists/{dbid} (no token): whether that account has a player yet.</summary>
        static void Exists(Call c)
        {
            long dbid;
            long.TryParse(c.Segments["dbid"], out dbid);
            AccountState player = c.Store.ByDbid(dbid);
            c.Reply.Set("player_exists", player != null && player.Character != null);
        }

        /// <summary>
        /// POST player/merge player_token: moves the caller's (guest's) player to the account of player_token, which
        /// must have none yet.
        /// </summary>
        static void Merge(Call c)
        {
            AccountState from = c.Player;
            AccountState to = c.Store.ByToken(c.Text("player_token"));
            if (to == null || to == from || to.Character != null || from.Character == null)
            {
                c.Reply.Set("success", false);
                return;
            }
            to.Character = from.Character;
            to.Account = from.Account;
            to.Character["id"] = to.Dbid;
            to.Account["id"] = to.Dbid;
            to.Account["dbid"] = to.Dbid;
            from.Character = null;
            from.Account = null;
            c.Reply.Set("success", true);
        }

        /// <summary>GET player/inspect/{id}: another player's public profile, under "player".</summary>
        static void Inspect(Call c)
        {
            long id;
            long.TryParse(c.Segments["id"], out id);
            AccountState other = c.Store.ByDbid(id);
            if (other == null || other.Character == null)
            {
                throw Call.Fail(404, 104, "no player " + id);
            }
            c.Reply.Set("player", new JsonObject
            {
                ["id"] = other.Dbid,
                ["dbid"] = other.Dbid,
                ["lang"] = Js.Str(other.Account, "lang"),
                ["timezone"] = other.UtcOffset.ToString(),
                ["locale"] = other.Locale,
                ["guild"] = other.Account["guild"].DeepClone(),
                ["guild_eligible"] = other.GuildEligible,
                ["online_status"] = new JsonObject { ["lastSeen"] = (long)(other.LastSeen * 1000), ["online"] = Js.Now - other.LastSeen < 300 },
            });
        }

        /// <summary>GET game_data: the static game data root (landmark battles as of now).</summary>
        static void GameData(Call c)
        {
            var data = (JsonObject)Js.Render(c.Store.GameData);
            data["landmarks"] = Map.LandmarksView(c.Store);
            c.Reply.Body["game_data"] = data;
        }

        /// <summary>POST presence/heartbeat/...: marks the player online.</summary>
        static void Heartbeat(Call c)
        {
            c.Reply.Status = 204;
        }

        static readonly Regex NamePattern = new Regex("^[A-Za-z0-9_ ]{3,20}$");

        /// <summary>POST character/update_name n: 3 to 20 letters, digits, spaces or underscores, not taken (else 130).</summary>
        static void UpdateName(Call c)
        {
            string name = (c.Param("n") ?? string.Empty).Trim();
            if (!NamePattern.IsMatch(name))
            {
                throw Call.Fail(400, 130, "invalid name");
            }
            foreach (AccountState other in c.Store.Players.Values)
            {
                if (other != c.Player && other.Character != null && string.Equals(Js.Str(other.Character, "display_name"), name, StringComparison.OrdinalIgnoreCase))
                {
                    throw Call.Fail(400, 130, "name already taken");
                }
            }
            JsonObject ch = c.Character;
            ch["display_name"] = name;
            ch["using_default_name"] = false;
            c.Reply.C("display_name", name);
            c.Reply.C("using_default_name", false);
            c.Reply.Set("nm_resp", name);
        }

        /// <summary>POST character/update_avatar a: an avatar index below game_data's character_avatar_count (else 130).</summary>
        static void UpdateAvatar(Call c)
        {
            int avatar = c.Int("a");
            if (avatar < 0 || avatar >= Js.Int(c.Store.GameData, "character_avatar_count"))
            {
                throw Call.Fail(400, 130, "invalid avatar");
            }
            c.Character["avatar"] = avatar;
            c.Reply.C("avatar", avatar);
            c.Reply.Set("nm_resp", string.Empty);
        }

        /// <summary>POST character/update_flag tc, pc.</summary>
        static void UpdateFlag(Call c)
        {
            var flag = new JsonObject { ["tc"] = c.Int("tc"), ["pc"] = c.Int("pc") };
            c.Character["flag_data"] = flag;
            c.Reply.C("flag_data", flag);
            c.Reply.Set("nm_resp", string.Empty);
        }

        /// <summary>GET character/resync_purchasable: what purchases change, the stockpile and the items.</summary>
        static void Resync(Call c)
        {
            JsonObject ch = c.Character;
            foreach (string symbol in Game.Stockpile)
            {
                c.Reply.C(symbol, ch[symbol]);
            }
            c.Reply.C("items", ch["items"]);
        }

        /// <summary>GET character/status survivor_ids[]: those survivors (all, when none are named).</summary>
        static void Status(Call c)
        {
            var ids = c.Array("survivor_ids");
            var list = new JsonArray();
            c.Reply.Root("character")["survivors"] = list;
            foreach (JsonObject survivor in Js.Arr(c.Character, "survivors"))
            {
                if (ids.Count == 0 || ids.Contains(Js.Str(survivor, "id")))
                {
                    list.Add(Js.Render(survivor));
                }
            }
        }

        /// <summary>GET character/refresh_state: the whole character.</summary>
        static void RefreshState(Call c)
        {
            c.Reply.Body["character"] = Js.Render(c.Character);
        }

        /// <summary>POST character/kill_walker: a little salvage, once per 30 seconds.</summary>
        static void KillWalker(Call c)
        {
            JsonObject ch = c.Character;
            if (Js.Dbl(ch, "_walker_after") > Js.Now)
            {
                throw Call.Fail(400, 0, "no walker nearby");
            }
            ch["_walker_after"] = Js.Now + 30;
            JsonArray given = Game.Reward(c, new JsonArray { Game.RewardOf("salvage", 10) });
            c.Reply.Set("rewards", given);
        }

        /// <summary>
        /// Brings the requirements' current values up to date (building levels, survivor count, stockpile) and adds
        /// the chains that changed to the reply (all of them when asked).
        /// </summary>
        public static void RefreshObjectives(Call c, bool all)
        {
            JsonObject ch = c.Player == null ? null : c.Player.Character;
            if (ch == null)
            {
                return;
            }
            foreach (JsonObject chain in Js.Arr(ch, "objective_chains"))
            {
                bool changed = false;
                var objective = chain["active_objective"] as JsonObject;
                if (objective != null)
                {
                    foreach (JsonObject requirement in Js.Arr(objective, "requirements"))
                    {
                        long current = Progress(ch, requirement);
                        if (current != Js.Long(requirement, "current_value"))
                        {
                            requirement["current_value"] = current;
                            changed = true;
                        }
                    }
                }
                if (changed || all)
                {
                    c.Reply.CAdd("objective_chains", chain);
                }
            }
        }

        static long Progress(JsonObject ch, JsonObject requirement)
        {
            if (Js.Bool(requirement, "_faked"))
            {
                return Js.Long(requirement, "target_value");
            }
            var goTo = requirement["goto_params"] as JsonObject;
            string symbol = Js.Str(goTo, "symbol");
            switch (Js.Str(goTo, "requirement_type"))
            {
                case "building_upgrade":
                    long level = 0;
                    foreach (JsonObject building in Js.Arr(ch, "buildings"))
                    {
                        if (Js.Str(building, "symbol") == symbol)
                        {
                            level = Math.Max(level, Js.Long(building, "level"));
                        }
                    }
                    return level;
                case "survivor_recruit":
                    return Js.Arr(ch, "survivors").Count;
                case "produce_resource":
                    return Game.Amount(ch, symbol);
                default:
                    return Js.Long(requirement, "current_value");
            }
        }

        static JsonObject Chain(Call c, Func<JsonObject, bool> match)
        {
            foreach (JsonObject chain in Js.Arr(c.Character, "objective_chains"))
            {
                if (match(chain))
                {
                    return chain;
                }
            }
            throw Call.Fail(404, 104, "no such objective chain");
        }

        public static JsonObject ChainById(Call c, long id)
        {
            return Chain(c, chain => Js.Long(chain, "id") == id);
        }

        public static JsonObject ChainBySymbol(Call c, string symbol)
        {
            return Chain(c, chain => Js.Str(chain, "symbol") == (symbol ?? "main"));
        }

        /// <summary>Moves a chain to the objective after its active one (or the given one); past the last, it is completed.</summary>
        public static void Advance(Call c, JsonObject chain, string toSymbol)
        {
            JsonObject definition = Js.Find(c.Store.GameData["_objective_chains"] as JsonArray, Js.Long(chain, "id"));
            JsonArray objectives = definition == null ? new JsonArray() : Js.Arr(definition, "objectives");
            JsonObject next = null;
            if (toSymbol != null)
            {
                next = Js.FindStr(objectives, "symbol", toSymbol);
                if (next == null)
                {
                    throw Call.Fail(404, 104, "no objective " + toSymbol);
                }
            }
            else
            {
                long current = Js.Long(chain["active_objective"] as JsonObject, "id");
                for (int i = 0; i < objectives.Count - 1 && next == null; i++)
                {
                    if (Js.Long((JsonObject)objectives[i], "id") == current)
                    {
                        next = (JsonObject)objectives[i + 1];
                    }
                }
            }
            if (next == null)
            {
                chain["status"] = "completed";
                chain["active_objective"] = null;
            }
            else
            {
                chain["status"] = "active";
                chain["active_objective"] = next.DeepClone();
            }
            RefreshObjectives(c, false);
            c.Reply.CAdd("objective_chains", chain);
        }

        /// <summary>
        /// POST objective/claim_reward_for_objective chain_id: when every requirement of the active objective is met,
        /// grants its rewards (sent back as "rewards") and moves the chain on; otherwise 400 code 124.
        /// </summary>
        static void ClaimObjective(Call c)
        {
            RefreshObjectives(c, false);
            JsonObject chain = ChainById(c, c.Long("chain_id"));
            var objective = chain["active_objective"] as JsonObject;
            if (objective == null)
            {
                throw Call.Fail(400, 124, "the chain is complete");
            }
            foreach (JsonObject requirement in Js.Arr(objective, "requirements"))
            {
                if (Js.Long(requirement, "current_value") < Js.Long(requirement, "target_value"))
                {
                    throw Call.Fail(400, 124, "the objective is not complete");
                }
            }
            c.Reply.Set("rewards", Game.Reward(c, objective["rewards"] as JsonArray));
            Advance(c, chain, null);
        }

        /// <summary>POST objective/get_objective_chain_status: every chain, up to date.</summary>
        static void ObjectiveStatus(Call c)
        {
            RefreshObjectives(c, true);
        }
    }
}
