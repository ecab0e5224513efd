// Stand-in for the game server: survivors and council: recruiting, acquiring, promoting, letting go.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Survivors
    {
        public static void Register(Router r)
        {
            r.Post("game", "survivor/find_recruits", FindRecruits);
            r.Post("game", "survivor/steal_from_recruit", Steal);
            r.Post("game", "survivor/acquire", Acquire);
            r.Post("game", "survivor/acquire_council", AcquireCouncil);
            r.Post("game", "survivor/delete", Delete);
            r.Post("game", "survivor/upgrade", Upgrade);
        }

        /// <summary>A survivor made from a game_data "_survivor_templates" entry.</summary>
        public static JsonObject Make(Store store, JsonObject template, int level, int rarity, string status)
        {
            var survivor = (JsonObject)template.DeepClone();
            survivor["id"] = store.NextId();
            survivor["rarity"] = rarity;
            survivor["next_rank_level"] = (level / 5 + 1) * 5;
            survivor["next_rarity_cost"] = 0;
            survivor["status"] = status;
            survivor["level_progress"] = new JsonObject { ["level"] = 1, ["min_xp"] = 0, ["xp"] = 0, ["next_level_xp"] = 100, ["last_level"] = false };
            survivor["talents"] = new JsonArray();
            survivor["talent_options"] = new JsonArray();
            survivor["damage"] = 0;
            if (level > 1)
            {
                Game.GrantXp(survivor, XpForLevel(level), level);
            }
            return survivor;
        }

        static long XpForLevel(int level)
        {
            long xp = 0;
            long next = 100;
            for (int l = 1; l < level; l++)
            {
                xp = next;
                next += 100L * (l + 1);
            }
            return xp;
        }

        public static JsonObject Template(Store store, string name)
        {
            return Js.FindStr(store.GameData["_survivor_templates"] as JsonArray, "template_name", name);
        }

        /// <summary>Xp up to the level cap of the survivor management building (council: the council hall's); at a rank, talent options appear.</summary>
        public static void GrantXp(Call c, JsonObject troop, long xp)
        {
            JsonObject ch = c.Character;
            bool council = Js.Str(troop, "clazz") == "Council";
            JsonObject hall = Game.BuildingBySymbol(ch, council ? "council_management" : "survivor_management");
            int cap = (int)Game.Effect(c.Store, hall, council ? "council_max_level" : "survivor_max_level", 10);
            Game.GrantXp(troop, xp, cap);
            if (!council && Game.Level(troop) >= Js.Int(troop, "next_rank_level") && Js.Arr(troop, "talent_options").Count == 0)
            {
                var options = new JsonArray();
                foreach (JsonObject talent in Js.Arr(c.Store.GameData, "_talents"))
                {
                    if (Js.Int(talent, "rarity") == Js.Int(troop, "rarity") + 1)
                    {
                        options.Add(talent.DeepClone());
                    }
                }
                troop["talent_options"] = options;
            }
        }

        public static void AddTalent(Call c, JsonObject troop, long talentId)
        {
            JsonObject talent = Js.Find(c.Store.GameData["_talents"] as JsonArray, talentId);
            if (talent == null)
            {
                throw Call.Fail(404, 104, "no talent " + talentId);
            }
            JsonArray talents = Js.Arr(troop, "talents");
            if (Js.Find(talents, talentId) == null)
            {
                talents.Add(talent.DeepClone());
            }
        }

        static JsonObject Tier(Call c)
        {
            JsonObject tier = Js.Find(c.Character["recruit_tiers"] as JsonArray, c.Long("tier"));
            if (tier == null)
            {
                throw Call.Fail(404, 104, "no recruit tier " + c.Param("tier"));
            }
            if (Js.Dbl(tier, "day_reset_in@") <= Js.Now)
            {
                tier["searches_today"] = 0;
                tier["day_reset_in@"] = Js.Now + 86400;
            }
            return tier;
        }

        /// <summary>
        /// POST survivor/find_recruits tier, [templates[] = class names]: pays the tier's search cost and offers
        /// recruits of those classes (any, when none are named), levels min_level..max_level. The tier's daily count
        /// and cooldown apply.
        /// </summary>
        static void FindRecruits(Call c)
        {
            JsonObject ch = c.Character;
            JsonObject tier = Tier(c);
            int tierId = Js.Int(tier, "id");
            if (Js.Dbl(tier, "cooldown_in@") > Js.Now)
            {
                throw Call.Fail(400, 0, "searching again too soon");
            }
            if (Js.Int(tier, "searches_today") >= Js.Int(tier, "searches_per_day"))
            {
                throw Call.Fail(400, 0, "no searches left today");
            }
            if (Js.Int(ch, "level") < Js.Int(tier, "unlock_level"))
            {
                throw Call.Fail(400, 124, "the tier is locked");
            }
            var classes = c.Array("templates");
            var pool = new List<JsonObject>();
            foreach (JsonObject template in Js.Arr(c.Store.GameData, "_survivor_templates"))
            {
                if (classes.Count == 0 || classes.Exists(name => string.Equals(name, Js.Str(template, "clazz"), StringComparison.OrdinalIgnoreCase)))
                {
                    pool.Add(template);
                }
            }
            if (pool.Count == 0)
            {
                throw Call.Fail(400, 2, "no survivors of those classes");
            }
            Game.Pay(c, tier["search_cost"] as JsonArray);

            var random = new Random((int)(c.Player.Dbid * 7919 + c.Store.NextId()));
            var recruits = new JsonArray();
            int count = (int)c.Store.Setting("recruits_per_search", 3);
            for (int i = 0; i < count; i++)
            {
                int level = random.Next(Js.Int(tier, "min_level", 1), Js.Int(tier, "max_level", 1) + 1);
                recruits.Add(Make(c.Store, pool[random.Next(pool.Count)], level, 1, "recruit"));
            }
            c.Player.Recruits[tierId] = recruits;
            tier["searches_today"] = Js.Int(tier, "searches_today") + 1;
            tier["cooldown_in@"] = Js.Now + Js.Dbl(tier, "cooldown");
            c.Reply.CAdd("recruit_tiers", tier);
            c.Reply.Set("recruits", recruits);
        }

        static JsonObject Recruit(Call c, out JsonArray offered)
        {
            long id = c.Long("id");
            if (!c.Player.Recruits.TryGetValue(c.Int("tier"), out offered) || Js.Find(offered, id) == null)
            {
                throw Call.Fail(404, 104, "no such recruit");
            }
            return Js.Find(offered, id);
        }

        /// <summary>POST survivor/acquire id, tier: an offered recruit joins, while the barracks have room (max_owned_survivors).</summary>
        static void Acquire(Call c)
        {
            JsonArray offered;
            JsonObject recruit = Recruit(c, out offered);
            JsonObject ch = c.Character;
            int room = (int)Game.Effect(c.Store, Game.BuildingBySymbol(ch, "survivor_management"), "max_owned_survivors", 10);
            if (Js.Arr(ch, "survivors").Count >= room)
            {
                throw Call.Fail(400, 124, "no room for more survivors");
            }
            offered.Remove(recruit);
            recruit["status"] = "unassigned";
            Js.Arr(ch, "survivors").Add(recruit);
            c.Reply.CAdd("survivors", recruit);
        }

        /// <summary>POST survivor/steal_from_recruit id, tier: the recruit is turned away for supplies (sent as "rewards").</summary>
        static void Steal(Call c)
        {
            JsonArray offered;
            JsonObject recruit = Recruit(c, out offered);
            int level = Game.Level(recruit);
            offered.Remove(recruit);
            var rewards = new JsonArray { Game.RewardOf("salvage", 50L * level), Game.RewardOf("food", 50L * level) };
            c.Reply.Set("rewards", Game.Reward(c, rewards));
            c.Reply.Set("recruits", offered);
        }

        /// <summary>POST survivor/acquire_council id: a council member not yet owned joins at level 1.</summary>
        static void AcquireCouncil(Call c)
        {
            JsonObject member = Js.Find(c.Character["council"] as JsonArray, c.Long("id"));
            if (member == null)
            {
                throw Call.Fail(404, 104, "no council member " + c.Param("id"));
            }
            if (Js.Bool(member, "owned"))
            {
                throw Call.Fail(400, 0, "already on the council");
            }
            member["owned"] = true;
            Js.Obj(member, "level_progress")["level"] = 1;
            c.Reply.CAdd("council", member);
        }

        /// <summary>POST survivor/delete id: an idle survivor leaves the camp.</summary>
        static void Delete(Call c)
        {
            JsonObject survivor = Js.Find(c.Character["survivors"] as JsonArray, c.Long("id"));
            if (survivor == null)
            {
                throw Call.Fail(404, 104, "no survivor " + c.Param("id"));
            }
            string status = Js.Str(survivor, "status");
            if (status != "unassigned" && status != "critically_wounded")
            {
                throw Call.Fail(400, 0, "the survivor is busy");
            }
            Js.Arr(c.Character, "survivors").Remove(survivor);
            c.Reply.CGone("survivors", Js.Long(survivor, "id"));
        }

        /// <summary>
        /// POST survivor/upgrade id, commander=t/f, talent_id: a survivor at its rank level gains a rarity and the
        /// chosen talent (one of its talent_options); a council member (commander=t) spends next_rarity_cost of its
        /// manuals for a level, and a rarity every five levels.
        /// </summary>
        static void Upgrade(Call c)
        {
            long id = c.Long("id");
            if (c.Flag("commander"))
            {
                JsonObject member = Js.Find(c.Character["council"] as JsonArray, id);
                if (member == null || !Js.Bool(member, "owned"))
                {
                    throw Call.Fail(404, 104, "no council member " + id);
                }
                int cap = (int)Game.Effect(c.Store, Game.BuildingBySymbol(c.Character, "council_management"), "council_max_level", 5);
                if (Game.Level(member) >= cap)
                {
                    throw Call.Fail(400, 124, "at the highest level the council hall allows");
                }
                JsonObject manual = null;
                foreach (JsonObject archetype in Js.Arr(c.Store.Archetypes, "archetypes"))
                {
                    if (Js.Int(archetype, "type") == 1 && Js.Long(archetype, "council") == id)
                    {
                        manual = archetype;
                    }
                }
                long cost = Js.Long(member, "next_rarity_cost");
                JsonObject held = manual == null ? null : Js.Find(c.Character["items"] as JsonArray, Js.Long(manual, "id"), "archetype_id");
                if (cost > 0 && (held == null || Js.Long(held, "quantity") < cost))
                {
                    throw Call.Fail(400, 124, "not enough manuals");
                }
                if (cost > 0)
                {
                    Game.GiveItem(c, manual, -cost);
                }
                int level = Game.Level(member) + 1;
                Js.Obj(member, "level_progress")["level"] = level;
                if (level >= Js.Int(member, "next_rank_level"))
                {
                    member["rarity"] = Js.Int(member, "rarity") + 1;
                    member["next_rank_level"] = Js.Int(member, "next_rank_level") + 5;
                }
                member["next_rarity_cost"] = cost + 1;
                c.Reply.CAdd("council", member);
                return;
            }
            JsonObject survivor = Game.Survivor(c, id);
            if (Game.Level(survivor) < Js.Int(survivor, "next_rank_level"))
            {
                throw Call.Fail(400, 124, "not ready to promote");
            }
            long talentId = c.Long("talent_id", 0);
            if (talentId > 0)
            {
                if (Js.Find(survivor["talent_options"] as JsonArray, talentId) == null && Js.Arr(survivor, "talent_options").Count > 0)
                {
                    throw Call.Fail(400, 2, "that talent is not offered");
                }
                AddTalent(c, survivor, talentId);
            }
            survivor["rarity"] = Js.Int(survivor, "rarity") + 1;
            survivor["next_rank_level"] = Js.Int(survivor, "next_rank_level") + 5;
            survivor["talent_options"] = new JsonArray();
            c.Reply.CAdd("survivors", survivor);
        }
    }
}
