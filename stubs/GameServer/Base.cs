// Stand-in for the game server: the base: building upgrades and builders, plots, timers, production, fortifications, wellness.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Base
    {
        public static void Register(Router r)
        {
            r.Post("game", "building/upgrade", Upgrade);
            r.Post("game", "building/extend_builder_rent_time", ExtendRent);
            r.Post("game", "plot/mutate", Mutate);
            r.Post("game", "plot/revert", Revert);
            r.Post("game", "timer/complete", Complete);
            r.Post("game", "timer/force_complete", ForceComplete);
            r.Post("game", "resource_production/claim", Claim);
            r.Post("game", "fortifications/repair", Repair);
            r.Post("game", "wellness/produce", Produce);
            r.Post("game", "wellness/eject", Eject);
        }

        /// <summary>
        /// POST building/upgrade building_id [immediate=t] [extend_builder_rental=t]: charges the next level's resources
        /// and starts a builder timer for its time cost or, with immediate, charges its time and resources in ammo
        /// instead and levels up.
        /// Errors: 104 no such building, 124 requirements (level, buildings, resources, a free builder) not met.
        /// </summary>
        static void Upgrade(Call c)
        {
            JsonObject ch = c.Character;
            JsonObject building = Game.Building(c, c.Long("building_id"));
            if (Game.BuildTimer(ch, Js.Long(building, "id")) != null)
            {
                throw Call.Fail(400, 0, "the building is already being upgraded");
            }
            JsonObject next = Game.DescLevel(c.Store, building, Js.Int(building, "level") + 1);
            if (next == null)
            {
                throw Call.Fail(400, 124, "the building is at its highest level");
            }
            foreach (JsonObject requirement in Js.Arr(next, "building_requirements"))
            {
                JsonObject other = Game.BuildingBySymbol(ch, Js.Str(requirement, "building"));
                if (other == null || Js.Int(other, "level") < Js.Int(requirement, "level"))
                {
                    throw Call.Fail(400, 124, "requires " + Js.Str(requirement, "building") + " level " + Js.Int(requirement, "level"));
                }
            }
            JsonArray costs = Js.Arr(next, "resource_requirements");
            int seconds = (int)AmountOf(c.Store, costs, "time");
            if (c.Flag("immediate"))
            {
                Game.SpendAmmo(c, Game.AmmoForSeconds(seconds) + Game.AmmoForCosts(c.Store, costs));
                SetLevel(c, building, Js.Int(building, "level") + 1);
            }
            else
            {
                JsonObject builder = FreeBuilder(c, seconds, c.Flag("extend_builder_rental"));
                Game.Pay(c, costs);
                StartBuild(c, builder, building, seconds);
            }
            c.Reply.Set("building", building);
            c.Reply.Set("cost", costs);
        }

        /// <summary>The amount of the resource with this symbol ("time", "ammo") among the costs.</summary>
        static long AmountOf(Store store, JsonArray costs, string symbol)
        {
            long amount = 0;
            foreach (JsonObject cost in costs)
            {
                if (Js.Str(store.Resource(Js.Long(cost, "resource")), "symbol") == symbol)
                {
                    amount += Js.Long(cost, "amount");
                }
            }
            return amount;
        }

        /// <summary>
        /// A builder with no timer: a standard one, or a rented one with rent left for the work (rent is extended
        /// first when asked, at builder_config's price). 400 code 124 when there is none.
        /// </summary>
        static JsonObject FreeBuilder(Call c, int seconds, bool extend)
        {
            JsonObject ch = c.Character;
            JsonObject rented = null;
            foreach (JsonObject builder in Js.Arr(ch, "builders"))
            {
                if (Game.TimerFor(ch, "Builder", Js.Long(builder, "id")) != null)
                {
                    continue;
                }
                if (Js.Str(builder, "builder_type") != "Rented")
                {
                    return builder;
                }
                if (Js.Dbl(builder, "rent_seconds_remaining@") - Js.Now > seconds)
                {
                    return builder;
                }
                rented = rented ?? builder;
            }
            if (rented != null && extend)
            {
                JsonObject config = Js.Obj(c.Store.GameData, "builder_config");
                double interval = Math.Max(1, Js.Dbl(config, "builder_rent_interval", 3600));
                double from = Math.Max(Js.Now, Js.Dbl(rented, "rent_seconds_remaining@"));
                long intervals = (long)Math.Ceiling((Js.Now + seconds + 1 - from) / interval);
                Game.SpendAmmo(c, intervals * Js.Long(config, "builder_rent_interval_cost"));
                rented["rent_seconds_remaining@"] = from + intervals * interval;
                c.Reply.CAdd("builders", rented);
                return rented;
            }
            throw Call.Fail(400, 124, "no free builder");
        }

        static void StartBuild(Call c, JsonObject builder, JsonObject building, int seconds)
        {
            if (seconds <= 0)
            {
                SetLevel(c, building, Js.Int(building, "level") + 1);
                return;
            }
            var data = new JsonObject { ["action"] = "upgrade", ["desc_id"] = building["desc_id"].DeepClone(), ["building_id"] = building["id"].DeepClone() };
            Game.NewTimer(c, "Builder", Js.Long(builder, "id"), seconds, "building", data);
        }

        public static void SetLevel(Call c, JsonObject building, int level)
        {
            building["level"] = level;
            building["level_prefab"] = Js.Str(building, "symbol") + "_" + level;
            c.Reply.CAdd("buildings", building);
        }

        /// <summary>POST building/extend_builder_rent_time builder_id: one more rent interval for ammo.</summary>
        static void ExtendRent(Call c)
        {
            JsonObject builder = Js.Find(c.Character["builders"] as JsonArray, c.Long("builder_id"));
            if (builder == null || Js.Str(builder, "builder_type") != "Rented")
            {
                throw Call.Fail(404, 104, "no rented builder " + c.Param("builder_id"));
            }
            JsonObject config = Js.Obj(c.Store.GameData, "builder_config");
            Game.SpendAmmo(c, Js.Long(config, "builder_rent_interval_cost"));
            builder["rent_seconds_remaining@"] = Math.Max(Js.Now, Js.Dbl(builder, "rent_seconds_remaining@")) + Js.Dbl(config, "builder_rent_interval", 3600);
            c.Reply.CAdd("builders", builder);
        }

        static JsonObject Plot(Call c, out JsonObject owner)
        {
            owner = Game.Building(c, c.Long("id"));
            JsonObject plot = Js.Find(owner["plots"] as JsonArray, c.Long("plot_id"));
            if (plot == null)
            {
                throw Call.Fail(404, 104, "no plot " + c.Param("plot_id"));
            }
            return plot;
        }

        /// <summary>A new building of a description, at a level, as the client's Building (and subclass) keys.</summary>
        public static JsonObject NewBuilding(Store store, JsonObject desc, int level)
        {
            string symbol = Js.Str(desc, "symbol");
            var building = new JsonObject
            {
                ["type"] = Js.Int(desc, "_type"),
                ["id"] = store.NextId(),
                ["symbol"] = symbol,
                ["desc_id"] = desc["id"].DeepClone(),
                ["level"] = level,
                ["building_icon"] = Js.Copy(desc["building_icon"]),
                ["action_icon"] = Js.Copy(desc["action_icon"]),
                ["level_prefab"] = symbol + "_" + level,
            };
            if (desc["_resource_type"] != null)
            {
                building["resource_type"] = desc["_resource_type"].DeepClone();
                building["generation_basis@"] = Js.Now;
            }
            return building;
        }

        /// <summary>
        /// POST plot/mutate id (the plot's owner), plot_id, symbol: an empty plot becomes a new building of that
        /// symbol (one of the owner's valid_plots, below the cap its level's constraints set, none without one), built to
        /// level 1 at level 1's cost by a free builder.
        /// </summary>
        static void Mutate(Call c)
        {
            JsonObject ch = c.Character;
            JsonObject owner;
            JsonObject plot = Plot(c, out owner);
            string symbol = c.Text("symbol");
            if (!Contains(owner["valid_plots"] as JsonArray, symbol))
            {
                throw Call.Fail(400, 124, "cannot build " + symbol + " here");
            }
            int built = 0;
            foreach (JsonObject other in Js.Arr(ch, "buildings"))
            {
                built += Js.Str(other, "symbol") == symbol ? 1 : 0;
            }
            if (built >= Js.Dbl(Game.DescLevel(c.Store, owner, Js.Int(owner, "level"))["constraints"] as JsonObject, symbol, -1))
            {
                throw Call.Fail(400, 124, "max capacity reached for " + symbol);
            }
            if (Js.Str(plot, "state") != "Unlocked")
            {
                throw Call.Fail(400, 0, "the plot is not empty");
            }
            JsonObject desc = c.Store.BuildingDesc(symbol);
            if (desc == null)
            {
                throw Call.Fail(404, 104, "no building " + symbol);
            }
            JsonArray costs = Js.Arr(Js.Find(desc["levels"] as JsonArray, 1, "level"), "resource_requirements");
            int seconds = (int)AmountOf(c.Store, costs, "time");
            JsonObject builder = seconds > 0 ? FreeBuilder(c, seconds, false) : null;
            Game.Pay(c, costs);

            RemoveBuilding(c, Js.Long(plot, "building_id"));
            JsonObject building = NewBuilding(c.Store, desc, 0);
            Js.Arr(ch, "buildings").Add(building);
            c.Reply.CAdd("buildings", building);
            plot["building_id"] = building["id"].DeepClone();
            plot["state"] = "Filled";
            c.Reply.CAdd("buildings", owner);
            if (builder == null)
            {
                SetLevel(c, building, 1);
            }
            else
            {
                StartBuild(c, builder, building, seconds);
            }
        }

        static bool Contains(JsonArray list, string value)
        {
            if (list != null)
            {
                foreach (JsonNode item in list)
                {
                    if (item != null && Js.Text(item).Trim('"') == value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        static void RemoveBuilding(Call c, long id)
        {
            JsonObject ch = c.Character;
            JsonObject old = Js.Find(ch["buildings"] as JsonArray, id);
            if (old == null)
            {
                return;
            }
            JsonObject timer = Game.BuildTimer(ch, id) ?? Game.TimerFor(ch, "Building", id);
            if (timer != null)
            {
                Game.RemoveTimer(c, timer);
            }
            Js.Arr(ch, "buildings").Remove(old);
            c.Reply.CGone("buildings", id);
        }

        /// <summary>POST plot/revert id, plot_id: the plot's building is torn down and the plot is empty again.</summary>
        static void Revert(Call c)
        {
            JsonObject owner;
            JsonObject plot = Plot(c, out owner);
            if (Js.Str(plot, "state") != "Filled")
            {
                throw Call.Fail(400, 0, "the plot is empty");
            }
            RemoveBuilding(c, Js.Long(plot, "building_id"));
            JsonObject building = NewBuilding(c.Store, c.Store.BuildingDesc("empty_plot"), 1);
            Js.Arr(c.Character, "buildings").Add(building);
            c.Reply.CAdd("buildings", building);
            plot["building_id"] = building["id"].DeepClone();
            plot["state"] = "Unlocked";
            c.Reply.CAdd("buildings", owner);
        }

        static JsonObject Timer(Call c)
        {
            JsonObject timer = Js.Find(c.Character["timers"] as JsonArray, c.Long("id"));
            if (timer == null)
            {
                throw Call.Fail(404, 104, "no timer " + c.Param("id"));
            }
            return timer;
        }

        /// <summary>
        /// POST timer/complete id [talent_id]: finishes a timer whose end has passed (or is within the character's
        /// free_timer_speedup_seconds when it supports free speedup).
        /// </summary>
        static void Complete(Call c)
        {
            JsonObject timer = Timer(c);
            double left = Game.SecondsLeft(timer);
            double free = Js.Bool(timer, "supports_free_speedup") ? Js.Dbl(c.Character, "free_timer_speedup_seconds") : 0;
            if (left > free)
            {
                throw Call.Fail(400, 0, "the timer has not finished");
            }
            Finish(c, timer);
        }

        /// <summary>POST timer/force_complete id [talent_id]: finishes a timer now for ammo (premium_cost_for_speedup's rate).</summary>
        static void ForceComplete(Call c)
        {
            JsonObject timer = Timer(c);
            Game.SpendAmmo(c, Game.AmmoForSeconds(Game.SecondsLeft(timer)));
            Finish(c, timer);
        }

        static void Finish(Call c, JsonObject timer)
        {
            Game.RemoveTimer(c, timer);
            var data = timer["data"] as JsonObject;
            if (Js.Str(timer, "owner_type") == "Builder")
            {
                JsonObject building = Js.Find(c.Character["buildings"] as JsonArray, Js.Long(data, "building_id"));
                if (building != null)
                {
                    SetLevel(c, building, Js.Int(building, "level") + 1);
                }
            }
            else
            {
                JsonObject building = Js.Find(c.Character["buildings"] as JsonArray, Js.Long(timer, "owner_id"));
                if (building != null)
                {
                    Treated(c, building, Js.Long(timer, "_points"), c.Long("talent_id", 0));
                }
            }
        }

        /// <summary>POST resource_production/claim building_id: what the building made since its basis, up to capacity.</summary>
        static void Claim(Call c)
        {
            JsonObject building = Game.Building(c, c.Long("building_id"));
            string type = Js.Str(building, "resource_type");
            if (type == null)
            {
                throw Call.Fail(400, 104, "the building produces nothing");
            }
            double perSecond = Game.Effect(c.Store, building, "production_rate", 3600) / 3600;
            double capacity = Game.Effect(c.Store, building, "capacity", 500);
            double now = Js.Now;
            long amount = (long)Math.Min(capacity, Math.Floor(perSecond * (now - Js.Dbl(building, "generation_basis@", now))));
            amount = Math.Max(0, amount);
            Game.Give(c, type.ToLowerInvariant(), amount);
            building["generation_basis@"] = now;
            c.Reply.CAdd("buildings", building);
            c.Reply.Set("production_claim", new JsonObject { ["resource_type"] = type, ["amount"] = amount });
        }

        /// <summary>POST fortifications/repair: back to max, then a cooldown ("_server".fortification_repair_seconds).</summary>
        static void Repair(Call c)
        {
            JsonObject fortifications = Js.Obj(c.Character, "fortifications");
            if (Js.Dbl(fortifications, "next_repair_in@") > Js.Now)
            {
                throw Call.Fail(400, 0, "the fortifications cannot be repaired yet");
            }
            if (Js.Long(fortifications, "current") >= Js.Long(fortifications, "max"))
            {
                throw Call.Fail(400, 0, "the fortifications are not damaged");
            }
            fortifications["current"] = fortifications["max"].DeepClone();
            fortifications["next_repair_in@"] = Js.Now + c.Store.Setting("fortification_repair_seconds", 300);
            c.Reply.C("fortifications", fortifications);
        }

        static JsonObject WellnessCenter(Call c)
        {
            JsonObject building = Game.Building(c, c.Long("id"));
            if (building["wellness_symbol"] == null)
            {
                throw Call.Fail(400, 104, "the building is not a wellness center");
            }
            return building;
        }

        /// <summary>
        /// POST wellness/produce id, survivor=id or council=id, [immediate=t]: training (Xp: the xp to the next level)
        /// or healing (Health: the damage), charged per point from game_data's wellness_config and taking
        /// points * 3600 / wellness_rate seconds (the rate is per hour, as the client's WellnessCenter reads it);
        /// immediate pays the time and the costs in ammo, as the client's WellnessCenter.ImmediateProductionCost prices
        /// them.
        /// </summary>
        static void Produce(Call c)
        {
            JsonObject building = WellnessCenter(c);
            JsonObject occupant = Js.Obj(building, "occupant");
            if (Js.Str(occupant, "type") != "Invalid" && occupant["type"] != null)
            {
                throw Call.Fail(400, 0, "the building is occupied");
            }
            bool council = c.Has("council");
            JsonObject troop = Game.Survivor(c, council ? c.Long("council") : c.Long("survivor"));
            bool health = Js.Str(building, "wellness_symbol") == "Health";
            string status = Js.Str(troop, "status");
            if (status != "unassigned" && !(health && status == "critically_wounded"))
            {
                throw Call.Fail(400, 0, "the survivor is busy");
            }
            JsonObject progress = Js.Obj(troop, "level_progress");
            long points = health ? Js.Long(troop, "damage") : Js.Long(progress, "next_level_xp") - Js.Long(progress, "xp");
            if (points <= 0)
            {
                throw Call.Fail(400, 0, health ? "the survivor is not hurt" : "the survivor cannot train further");
            }
            JsonObject config = Js.Obj(Js.Obj(c.Store.GameData, "wellness_config"), health ? "health" : "xp");
            JsonObject costs = Js.Obj(config, council ? "council" : "survivors");
            JsonObject levelCosts = Js.Find(costs["levels"] as JsonArray, Game.Level(troop), "level");
            double rate = Math.Max(1, Game.Effect(c.Store, building, "wellness_rate", 60));
            int seconds = (int)Math.Ceiling(points * 3600 / rate);
            bool immediate = c.Flag("immediate");
            JsonArray paid = levelCosts == null ? null : levelCosts["costs"] as JsonArray;
            long times = Js.Str(config, "type") == "per_point" ? points : 1;
            if (immediate)
            {
                Game.SpendAmmo(c, Game.AmmoForSeconds(seconds) + Game.AmmoForCosts(c.Store, paid, times));
                Treat(c, building, troop, council, health, points);
                return;
            }
            Game.Pay(c, paid, times);
            troop["status"] = health ? "healing" : "training";
            Occupy(building, council ? "Council" : "Survivor", Js.Long(troop, "id"));
            c.Reply.CAdd("buildings", building);
            c.Reply.CAdd(council ? "council" : "survivors", troop);
            JsonObject timer = Game.NewTimer(c, "Building", Js.Long(building, "id"), seconds, "wellness", new JsonObject { ["action"] = health ? "heal" : "train" });
            timer["_points"] = points;
        }

        static void Occupy(JsonObject building, string type, long id)
        {
            JsonObject occupant = Js.Obj(building, "occupant");
            building["occupant"] = new JsonObject { ["version"] = Js.Int(occupant, "version") + 1, ["type"] = type, ["id"] = id };
        }

        /// <summary>The wellness timer of a building ran out: its occupant gets the points.</summary>
        static void Treated(Call c, JsonObject building, long points, long talentId)
        {
            JsonObject occupant = Js.Obj(building, "occupant");
            bool council = Js.Str(occupant, "type") == "Council";
            JsonObject troop = Game.Troop(c.Character, Js.Long(occupant, "id"));
            if (troop == null)
            {
                Occupy(building, "Invalid", 0);
                c.Reply.CAdd("buildings", building);
                return;
            }
            if (talentId > 0)
            {
                Survivors.AddTalent(c, troop, talentId);
            }
            Treat(c, building, troop, council, Js.Str(building, "wellness_symbol") == "Health", points);
        }

        static void Treat(Call c, JsonObject building, JsonObject troop, bool council, bool health, long points)
        {
            if (health)
            {
                Game.SetDamage(troop, Math.Max(0, Js.Long(troop, "damage") - points));
            }
            else
            {
                Survivors.GrantXp(c, troop, points);
            }
            troop["status"] = "unassigned";
            Occupy(building, "Invalid", 0);
            c.Reply.CAdd("buildings", building);
            c.Reply.CAdd(council ? "council" : "survivors", troop);
        }

        /// <summary>POST wellness/eject id: the occupant leaves untreated and the timer is dropped.</summary>
        static void Eject(Call c)
        {
            JsonObject building = WellnessCenter(c);
            JsonObject occupant = Js.Obj(building, "occupant");
            JsonObject troop = Game.Troop(c.Character, Js.Long(occupant, "id"));
            if (Js.Str(occupant, "type") == "Invalid" || troop == null)
            {
                throw Call.Fail(400, 0, "the building is empty");
            }
            JsonObject timer = Game.TimerFor(c.Character, "Building", Js.Long(building, "id"));
            if (timer != null)
            {
                Game.RemoveTimer(c, timer);
            }
            bool council = Js.Str(occupant, "type") == "Council";
            troop["status"] = Js.Long(troop, "damage") > 0 && Js.Str(building, "wellness_symbol") == "Health" ? "critically_wounded" : "unassigned";
            Occupy(building, "Invalid", 0);
            c.Reply.CAdd("buildings", building);
            c.Reply.CAdd(council ? "council" : "survivors", troop);
        }
    }
}
