// Stand-in for the game server: the admin/ routes behind the client's debug console, for accounts whose "admin" flag is set.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    public static class Admin
    {
        public static void Register(Router r)
        {
            Get(r, "give", Give);
            Get(r, "give_survivor", GiveSurvivor);
            Get(r, "give_by_mail", GiveByMail);
            Get(r, "apply_damage", ApplyDamage);
            Get(r, "grant_xp", GrantXp);
            Get(r, "heal_all_survivors", HealAll);
            Get(r, "generate_recruit", GenerateRecruit);
            Get(r, "set_recruit_count", SetRecruitCount);
            Get(r, "set_recruit_cooldown", SetRecruitCooldown);
            Get(r, "set_building_level", SetBuildingLevel);
            Get(r, "drop_peace_shield", DropPeaceShield);
            Get(r, "add_fortifications", AddFortifications);
            Get(r, "set_fortification_repair_cooldown", SetRepairCooldown);
            Get(r, "spawn_mission", SpawnMission);
            Get(r, "attack_me", AttackMe);
            Get(r, "multi_mail", MultiMail);
            Post(r, "talent_list", TalentList);
            Post(r, "talent_add", TalentAdd);
            Post(r, "talent_remove", TalentRemove);
            Post(r, "transfer_shard", TransferShard);
            Post(r, "get_shard", GetShard);
            Post(r, "alliance_attach", AllianceAttach);
            Post(r, "alliance_detach", AllianceDetach);
            Post(r, "alliance_info", AllianceInfo);
            Post(r, "alliance_invite", AllianceInvite);
            Post(r, "client_data", ClientData);
            Post(r, "move_to_next_objective", MoveToNextObjective);
            Post(r, "move_to_objective", MoveToObjective);
            Post(r, "fake_complete_objective", FakeCompleteObjective);
        }

        static void Get(Router r, string action, Handler handler)
        {
            r.Get("game", "admin/" + action, c => Checked(c, handler));
        }

        static void Post(Router r, string action, Handler handler)
        {
            r.Post("game", "admin/" + action, c => Checked(c, handler));
        }

        /// <summary>403 unless the account root's "admin" flag is set.</summary>
        static void Checked(Call c, Handler handler)
        {
            if (!Js.Bool(c.Account, "admin"))
            {
                throw Call.Fail(403, 403, "admin only");
            }
            handler(c);
        }

        /// <summary>give symbol, amount: a stockpiled resource or an item.</summary>
        static void Give(Call c)
        {
            Game.Give(c, c.Text("symbol"), c.Long("amount", 1));
        }

        /// <summary>give_survivor template [level] [rarity]: a survivor of that template (its template_name or name).</summary>
        static void GiveSurvivor(Call c)
        {
            string name = c.Text("template");
            JsonObject template = Survivors.Template(c.Store, name) ?? Js.FindStr(c.Store.GameData["_survivor_templates"] as JsonArray, "name", name);
            if (template == null)
            {
                throw Call.Fail(404, 104, "no survivor template " + name);
            }
            JsonObject survivor = Survivors.Make(c.Store, template, c.Int("level", 1), c.Int("rarity", 1), "unassigned");
            Js.Arr(c.Character, "survivors").Add(survivor);
            c.Reply.CAdd("survivors", survivor);
        }

        /// <summary>give_by_mail items[symbol]=quantity: a mail whose attachments grant them.</summary>
        static void GiveByMail(Call c)
        {
            var gifts = new List<KeyValuePair<string, long>>();
            foreach (var pair in c.Dict("items"))
            {
                long quantity;
                if (!long.TryParse(pair.Value, out quantity) || (!Game.IsStockpiled(pair.Key) && c.Store.Archetype(pair.Key) == null))
                {
                    throw Call.Fail(400, 2, "cannot give " + pair.Key + " " + pair.Value);
                }
                gifts.Add(new KeyValuePair<string, long>(pair.Key, quantity));
            }
            if (gifts.Count == 0)
            {
                throw Call.Fail(400, 209, "missing parameter items");
            }
            var rewards = new JsonArray();
            foreach (var gift in gifts)
            {
                rewards.Add(Game.RewardOf(gift.Key, gift.Value));
            }
            Mail.Send(c, c.Player, "GAME.MESSAGE", "A delivery", "Supplies for the camp.", Mail.Attachments(c.Store, gifts), rewards, null);
        }

        static JsonObject Troop(Call c)
        {
            return Game.Survivor(c, c.Long("id"));
        }

        static void ReplyTroop(Call c, JsonObject troop)
        {
            c.Reply.CAdd(Js.Str(troop, "clazz") == "Council" ? "council" : "survivors", troop);
        }

        /// <summary>apply_damage id, amount: hurts a survivor; with no Health left it is critically wounded.</summary>
        static void ApplyDamage(Call c)
        {
            JsonObject troop = Troop(c);
            long damage = Js.Long(troop, "damage") + c.Long("amount");
            Game.SetDamage(troop, Math.Max(0, damage));
            if (Game.Stat(troop, 4) <= 0 && Js.Str(troop, "status") == "unassigned")
            {
                troop["status"] = "critically_wounded";
            }
            ReplyTroop(c, troop);
        }

        /// <summary>grant_xp id, amount.</summary>
        static void GrantXp(Call c)
        {
            JsonObject troop = Troop(c);
            Survivors.GrantXp(c, troop, c.Long("amount"));
            ReplyTroop(c, troop);
        }

        /// <summary>heal_all_survivors: no damage, nobody critically wounded.</summary>
        static void HealAll(Call c)
        {
            foreach (JsonObject troop in Js.Arr(c.Character, "survivors"))
            {
                if (Js.Long(troop, "damage") > 0 || Js.Str(troop, "status") == "critically_wounded")
                {
                    Game.SetDamage(troop, 0);
                    if (Js.Str(troop, "status") == "critically_wounded")
                    {
                        troop["status"] = "unassigned";
                    }
                    ReplyTroop(c, troop);
                }
            }
        }

        /// <summary>generate_recruit: a free recruit offered in the first tier.</summary>
        static void GenerateRecruit(Call c)
        {
            JsonObject tier = (JsonObject)Js.Arr(c.Character, "recruit_tiers")[0];
            JsonArray templates = Js.Arr(c.Store.GameData, "_survivor_templates");
            JsonArray offered;
            int tierId = Js.Int(tier, "id");
            if (!c.Player.Recruits.TryGetValue(tierId, out offered))
            {
                offered = new JsonArray();
                c.Player.Recruits[tierId] = offered;
            }
            offered.Add(Survivors.Make(c.Store, (JsonObject)templates[(int)(c.Store.NextId() % templates.Count)], Js.Int(tier, "max_level", 1), 1, "recruit"));
            c.Reply.Set("recruits", offered);
        }

        static JsonObject Tier(Call c)
        {
            JsonObject tier = Js.Find(c.Character["recruit_tiers"] as JsonArray, c.Long("tier"));
            if (tier == null)
            {
                throw Call.Fail(404, 104, "no recruit tier " + c.Param("tier"));
            }
            return tier;
        }

        /// <summary>set_recruit_count tier, amount: searches made today.</summary>
        static void SetRecruitCount(Call c)
        {
            JsonObject tier = Tier(c);
            tier["searches_today"] = c.Int("amount", 0);
            c.Reply.CAdd("recruit_tiers", tier);
        }

        /// <summary>set_recruit_cooldown tier, seconds.</summary>
        static void SetRecruitCooldown(Call c)
        {
            JsonObject tier = Tier(c);
            tier["cooldown_in@"] = Js.Now + c.Long("seconds", 0);
            c.Reply.CAdd("recruit_tiers", tier);
        }

        /// <summary>set_building_level id, level: any level the building's description has.</summary>
        static void SetBuildingLevel(Call c)
        {
            JsonObject building = Game.Building(c, c.Long("id"));
            int level = c.Int("level");
            if (Game.DescLevel(c.Store, building, level) == null)
            {
                throw Call.Fail(400, 2, "no level " + level + " for " + Js.Str(building, "symbol"));
            }
            Base.SetLevel(c, building, level);
        }

        /// <summary>drop_peace_shield offset_seconds: the shield ends after that many seconds (0: now).</summary>
        static void DropPeaceShield(Call c)
        {
            JsonObject shield = Js.Obj(c.Character, "base_node_protectable");
            shield["protected_until@"] = Js.Now + c.Long("offset_seconds", 0);
            c.Reply.C("base_node_protectable", shield);
        }

        /// <summary>add_fortifications amount: more fortification (the maximum grows with it when passed).</summary>
        static void AddFortifications(Call c)
        {
            JsonObject fortifications = Js.Obj(c.Character, "fortifications");
            long current = Math.Max(0, Js.Long(fortifications, "current") + c.Long("amount"));
            fortifications["current"] = current;
            fortifications["max"] = Math.Max(current, Js.Long(fortifications, "max"));
            c.Reply.C("fortifications", fortifications);
        }

        /// <summary>set_fortification_repair_cooldown seconds.</summary>
        static void SetRepairCooldown(Call c)
        {
            JsonObject fortifications = Js.Obj(c.Character, "fortifications");
            fortifications["next_repair_in@"] = Js.Now + c.Long("seconds", 0);
            c.Reply.C("fortifications", fortifications);
        }

        /// <summary>spawn_mission [mission_id=N]: a mission next to the camp; answered as its tile (x, y) and the map node.</summary>
        static void SpawnMission(Call c)
        {
            JsonArray missions = Js.Arr(c.Store.GameData, "missions");
            long missionId = c.Long("mission_id", c.Long("id", missions.Count > 0 ? Js.Long((JsonObject)missions[0], "id") : 1));
            if (Js.Find(missions, missionId) == null)
            {
                throw Call.Fail(404, 104, "no mission " + missionId);
            }
            JsonObject node = Map.SpawnMission(c, missionId);
            c.Reply.Add("map", "nodes", node);
            c.Reply.Root("map")["id"] = 1;
            JsonObject tile = Map.TileOf(node);
            c.Reply.Set("x", tile["x"]);
            c.Reply.Set("y", tile["y"]);
        }

        /// <summary>attack_me count [x, y] cheat_options[duration]=seconds (10 by default): walkers march on the camp.</summary>
        static void AttackMe(Call c)
        {
            int count = Math.Max(1, c.Int("count", 1));
            string duration;
            double seconds;
            if (!c.Dict("cheat_options").TryGetValue("duration", out duration) || !double.TryParse(duration, out seconds))
            {
                seconds = 10;
            }
            JsonObject tile = Map.TileOf(c.Character);
            Map.Walkers(c, count, Math.Max(0, seconds), c.Int("x", Js.Int(tile, "x") + 5), c.Int("y", Js.Int(tile, "y") + 5));
        }

        /// <summary>
        /// multi_mail count [rate]: that many plain messages, the first now and then one every rate seconds, each pushed
        /// to the player as it is sent.
        /// </summary>
        static void MultiMail(Call c)
        {
            int count = Math.Min(100, Math.Max(1, c.Int("count", 1)));
            int rate = Math.Max(0, c.Int("rate", 0));
            Store store = c.Store;
            AccountState player = c.Player;
            Mail.Send(c, player, "GAME.MESSAGE", "Test message 1 of " + count, "Message 1.", null, null, null);
            Task.Run(async () =>
            {
                for (int i = 2; i <= count; i++)
                {
                    await Task.Delay(TimeSpan.FromSeconds(rate));
                    lock (store.Gate)
                    {
                        Mail.Send(new Call { Store = store, Player = player }, player, "GAME.MESSAGE", "Test message " + i + " of " + count, "Message " + i + ".", null, null, null);
                    }
                }
            });
        }

        /// <summary>talent_list: every talent, as talents[].</summary>
        static void TalentList(Call c)
        {
            c.Reply.Set("talents", c.Store.GameData["_talents"]);
        }

        /// <summary>talent_add survivor_id, rarity, talent_symbol: the talent at that rarity (replacing one there).</summary>
        static void TalentAdd(Call c)
        {
            JsonObject troop = Game.Survivor(c, c.Long("survivor_id"));
            JsonObject talent = Js.FindStr(c.Store.GameData["_talents"] as JsonArray, "symbol", c.Text("talent_symbol"));
            if (talent == null)
            {
                throw Call.Fail(404, 104, "no talent " + c.Param("talent_symbol"));
            }
            int rarity = c.Int("rarity");
            List<long> removed = RemoveTalents(troop, rarity);
            var added = (JsonObject)talent.DeepClone();
            added["rarity"] = rarity;
            Js.Arr(troop, "talents").Add(added);
            ReplyTroop(c, troop, removed);
        }

        /// <summary>Takes the talents at that rarity off the troop and returns their ids.</summary>
        static List<long> RemoveTalents(JsonObject troop, int rarity)
        {
            var removed = new List<long>();
            JsonArray talents = Js.Arr(troop, "talents");
            for (int i = talents.Count - 1; i >= 0; i--)
            {
                if (Js.Int((JsonObject)talents[i], "rarity") == rarity)
                {
                    removed.Add(Js.Long((JsonObject)talents[i], "id"));
                    talents.RemoveAt(i);
                }
            }
            return removed;
        }

        /// <summary>The troop in the reply, each removed talent it no longer has listed "deleted": true, as the client's merge drops it.</summary>
        static void ReplyTroop(Call c, JsonObject troop, List<long> removed)
        {
            ReplyTroop(c, troop);
            JsonObject replied = Js.Find(Js.Arr(c.Reply.Root("character"), Js.Str(troop, "clazz") == "Council" ? "council" : "survivors"), Js.Long(troop, "id"));
            foreach (long id in removed)
            {
                if (Js.Find(Js.Arr(troop, "talents"), id) == null)
                {
                    Js.Arr(replied, "talents").Add(new JsonObject { ["id"] = id, ["deleted"] = true });
                }
            }
        }

        /// <summary>talent_remove survivor_id, rarity.</summary>
        static void TalentRemove(Call c)
        {
            JsonObject troop = Game.Survivor(c, c.Long("survivor_id"));
            ReplyTroop(c, troop, RemoveTalents(troop, c.Int("rarity")));
        }

        /// <summary>transfer_shard shard_id: the shard the account is on (there is one server, so only the name changes).</summary>
        static void TransferShard(Call c)
        {
            c.Player.Shard = c.Text("shard_id");
            c.Reply.Set("shard", c.Player.Shard);
            c.Reply.Set("success", true);
        }

        /// <summary>get_shard.</summary>
        static void GetShard(Call c)
        {
            c.Reply.Set("shard", c.Player.Shard);
        }

        /// <summary>alliance_attach parent (a dbid): the caller follows that player.</summary>
        static void AllianceAttach(Call c)
        {
            AccountState parent = c.Store.ByDbid(c.Long("parent"));
            if (parent == null || parent == c.Player)
            {
                throw new Failure(400, new JsonObject { ["ecode"] = 404 });
            }
            c.Player.AllianceParent = parent.Dbid;
            if (!parent.AllianceFollowers.Contains(c.Player.Dbid))
            {
                parent.AllianceFollowers.Add(c.Player.Dbid);
            }
            AllianceInfo(c);
        }

        /// <summary>alliance_detach.</summary>
        static void AllianceDetach(Call c)
        {
            AccountState parent = c.Store.ByDbid(c.Player.AllianceParent);
            if (parent != null)
            {
                parent.AllianceFollowers.Remove(c.Player.Dbid);
            }
            c.Player.AllianceParent = 0;
            AllianceInfo(c);
        }

        /// <summary>alliance_info: alliance{motd, members[]}: the leader and its followers.</summary>
        static void AllianceInfo(Call c)
        {
            AccountState leader = c.Store.ByDbid(c.Player.AllianceParent) ?? c.Player;
            var members = new JsonArray { new JsonObject { ["dbid"] = leader.Dbid, ["display_name"] = leader.DisplayName, ["rank"] = "LEADER" } };
            foreach (long dbid in leader.AllianceFollowers)
            {
                AccountState follower = c.Store.ByDbid(dbid);
                if (follower != null)
                {
                    members.Add(new JsonObject { ["dbid"] = dbid, ["display_name"] = follower.DisplayName, ["rank"] = "MEMBER" });
                }
            }
            c.Reply.Set("alliance", new JsonObject { ["motd"] = string.Empty, ["members"] = members });
        }

        /// <summary>alliance_invite follower (a dbid): that player follows the caller.</summary>
        static void AllianceInvite(Call c)
        {
            AccountState follower = c.Store.ByDbid(c.Long("follower"));
            if (follower == null || follower == c.Player)
            {
                throw new Failure(400, new JsonObject { ["ecode"] = 404 });
            }
            follower.AllianceParent = c.Player.Dbid;
            if (!c.Player.AllianceFollowers.Contains(follower.Dbid))
            {
                c.Player.AllianceFollowers.Add(follower.Dbid);
            }
            AllianceInfo(c);
        }

        /// <summary>client_data tag, data: keeps the client's snapshot under the tag.</summary>
        static void ClientData(Call c)
        {
            string tag = c.Param("tag") ?? "tag";
            c.Player.ClientData[tag] = c.Param("data") ?? c.Body ?? string.Empty;
            c.Reply.Set("stored", tag);
        }

        /// <summary>move_to_next_objective [chain] (a chain symbol, "main" by default).</summary>
        static void MoveToNextObjective(Call c)
        {
            Player.Advance(c, Player.ChainBySymbol(c, c.Param("chain")), null);
        }

        /// <summary>move_to_objective [chain] objective.</summary>
        static void MoveToObjective(Call c)
        {
            Player.Advance(c, Player.ChainBySymbol(c, c.Param("chain")), c.Text("objective"));
        }

        /// <summary>fake_complete_objective [chain]: the active objective's requirements count as met.</summary>
        static void FakeCompleteObjective(Call c)
        {
            JsonObject chain = Player.ChainBySymbol(c, c.Param("chain"));
            var objective = chain["active_objective"] as JsonObject;
            if (objective == null)
            {
                throw Call.Fail(400, 124, "the chain is complete");
            }
            foreach (JsonObject requirement in Js.Arr(objective, "requirements"))
            {
                requirement["_faked"] = true;
                requirement["current_value"] = requirement["target_value"].DeepClone();
            }
            c.Reply.CAdd("objective_chains", chain);
        }
    }
}
