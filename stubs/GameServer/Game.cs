// Stand-in for the game server: the plain rules the routes share (resources, items, costs, rewards, power, timers).
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Game
    {
        /// <summary>The resources a character holds, as top-level keys of the character.</summary>
        public static readonly string[] Stockpile = { "salvage", "fuel", "food", "lumber", "ammo" };

        public static bool IsStockpiled(string symbol)
        {
            return Array.IndexOf(Stockpile, symbol) >= 0;
        }

        public static long Amount(JsonObject ch, string symbol)
        {
            return Js.Long(ch, symbol);
        }

        /// <summary>Adds (or with a negative quantity takes) a stockpiled resource or an item, by symbol.</summary>
        public static void Give(Call c, string symbol, long quantity)
        {
            JsonObject ch = c.Character;
            if (IsStockpiled(symbol))
            {
                ch[symbol] = Math.Max(0, Amount(ch, symbol) + quantity);
                c.Reply.C(symbol, ch[symbol]);
                return;
            }
            JsonObject archetype = c.Store.Archetype(symbol);
            if (archetype == null)
            {
                throw Call.Fail(400, 104, "unknown symbol " + symbol);
            }
            GiveItem(c, archetype, quantity);
        }

        public static void GiveItem(Call c, JsonObject archetype, long quantity)
        {
            JsonArray items = Js.Arr(c.Character, "items");
            long archetypeId = Js.Long(archetype, "id");
            JsonObject item = Js.Find(items, archetypeId, "archetype_id");
            if (item == null)
            {
                if (quantity <= 0)
                {
                    return;
                }
                item = new JsonObject { ["type"] = Js.Int(archetype, "type"), ["id"] = c.Store.NextId(), ["quantity"] = 0, ["archetype_id"] = archetypeId, ["expiration"] = null };
                items.Add(item);
            }
            long left = Js.Long(item, "quantity") + quantity;
            if (left <= 0)
            {
                items.Remove(item);
                c.Reply.CGone("items", Js.Long(item, "id"));
                return;
            }
            item["quantity"] = left;
            c.Reply.CAdd("items", item);
        }

        /// <summary>The item of that archetype symbol the character holds, or null.</summary>
        public static JsonObject Item(Call c, string symbol)
        {
            JsonObject archetype = c.Store.Archetype(symbol);
            return archetype == null ? null : Js.Find(c.Character["items"] as JsonArray, Js.Long(archetype, "id"), "archetype_id");
        }

        /// <summary>
        /// Charges costs given as [{resource: id, amount}]: all or nothing, 400 code 124 when one is short. Time costs
        /// are not charged; their seconds are returned.
        /// </summary>
        public static int Pay(Call c, JsonArray costs, long times = 1)
        {
            JsonObject ch = c.Character;
            int seconds = 0;
            if (costs == null)
            {
                return 0;
            }
            foreach (JsonObject cost in costs)
            {
                JsonObject resource = c.Store.Resource(Js.Long(cost, "resource"));
                string symbol = resource == null ? null : Js.Str(resource, "symbol");
                long amount = Js.Long(cost, "amount") * times;
                if (symbol == "time")
                {
                    seconds += (int)amount;
                }
                else if (IsStockpiled(symbol) && Amount(ch, symbol) < amount)
                {
                    throw Call.Fail(400, 124, "not enough " + symbol);
                }
            }
            foreach (JsonObject cost in costs)
            {
                JsonObject resource = c.Store.Resource(Js.Long(cost, "resource"));
                string symbol = resource == null ? null : Js.Str(resource, "symbol");
                if (IsStockpiled(symbol))
                {
                    Give(c, symbol, -Js.Long(cost, "amount") * times);
                }
            }
            return seconds;
        }

        /// <summary>
        /// Ammo to finish the given seconds at once, as the client's TimerFormulae.premium_cost_for_speedup prices them:
        /// 5% of the whole seconds, rounded up.
        /// </summary>
        public static long AmmoForSeconds(double seconds)
        {
            return ((long)Math.Ceiling(Math.Max(0, seconds)) + 19) / 20;
        }

        /// <summary>
        /// Ammo for costs [{resource: id, amount}] bought outright, as the client's instant buttons convert them: each
        /// resource but time at its per_ammo_conversion, rounded up.
        /// </summary>
        public static long AmmoForCosts(Store store, JsonArray costs, long times = 1)
        {
            long ammo = 0;
            if (costs == null)
            {
                return 0;
            }
            foreach (JsonObject cost in costs)
            {
                JsonObject resource = store.Resource(Js.Long(cost, "resource"));
                if (Js.Str(resource, "symbol") != "time")
                {
                    ammo += (long)Math.Ceiling(Js.Long(cost, "amount") * times / Math.Max(1, Js.Dbl(resource, "per_ammo_conversion", 1)));
                }
            }
            return ammo;
        }

        public static void SpendAmmo(Call c, long ammo)
        {
            if (Amount(c.Character, "ammo") < ammo)
            {
                throw Call.Fail(400, 124, "not enough ammo");
            }
            Give(c, "ammo", -ammo);
        }

        /// <summary>Grants rewards [{type, symbol, quantity}] and returns them as the client's Reward list.</summary>
        public static JsonArray Reward(Call c, JsonArray rewards)
        {
            var given = new JsonArray();
            if (rewards == null)
            {
                return given;
            }
            foreach (JsonObject reward in rewards)
            {
                Give(c, Js.Str(reward, "symbol"), Js.Long(reward, "quantity"));
                given.Add(reward.DeepClone());
            }
            return given;
        }

        public static JsonObject RewardOf(string symbol, long quantity)
        {
            return new JsonObject { ["type"] = IsStockpiled(symbol) ? "Resource" : "Item", ["symbol"] = symbol, ["quantity"] = quantity };
        }

        public static JsonObject Building(Call c, long id)
        {
            JsonObject building = Js.Find(c.Character["buildings"] as JsonArray, id);
            if (building == null)
            {
                throw Call.Fail(404, 104, "no building " + id);
            }
            return building;
        }

        public static JsonObject BuildingBySymbol(JsonObject ch, string symbol)
        {
            return Js.FindStr(ch["buildings"] as JsonArray, "symbol", symbol);
        }

        /// <summary>The description's entry for a level, or null past the last level.</summary>
        public static JsonObject DescLevel(Store store, JsonObject building, int level)
        {
            JsonObject desc = store.BuildingDesc(Js.Long(building, "desc_id"));
            return desc == null ? null : Js.Find(desc["levels"] as JsonArray, level, "level");
        }

        public static double Effect(Store store, JsonObject building, string key, double fallback)
        {
            JsonObject level = building == null ? null : DescLevel(store, building, Js.Int(building, "level"));
            return level == null ? fallback : Js.Dbl(level["effects"] as JsonObject, key, fallback);
        }

        /// <summary>A survivor or council member of the character by id (council also by instance_id), or null.</summary>
        public static JsonObject Troop(JsonObject ch, long id)
        {
            return Js.Find(ch["survivors"] as JsonArray, id) ?? Js.Find(ch["council"] as JsonArray, id) ?? Js.Find(ch["council"] as JsonArray, id, "instance_id");
        }

        public static JsonObject Survivor(Call c, long id)
        {
            JsonObject survivor = Troop(c.Character, id);
            if (survivor == null)
            {
                throw Call.Fail(404, 104, "no survivor " + id);
            }
            return survivor;
        }

        public static int Level(JsonObject troop)
        {
            return Js.Int(Js.Obj(troop, "level_progress"), "level");
        }

        public static double Stat(JsonObject troop, int stat)
        {
            return Js.Dbl(Js.Find(troop["stats"] as JsonArray, stat), "value");
        }

        /// <summary>Sets a troop's damage, keeping its Health stat's value at max - damage: the health the client reads.</summary>
        public static void SetDamage(JsonObject troop, long damage)
        {
            troop["damage"] = damage;
            JsonObject health = Js.Find(troop["stats"] as JsonArray, 4);
            health["value"] = Math.Max(0, Js.Long(health, "max") - damage);
        }

        /// <summary>Adds xp, raising the level each time next_level_xp is reached (up to the given cap).</summary>
        public static void GrantXp(JsonObject troop, long xp, int maxLevel)
        {
            JsonObject progress = Js.Obj(troop, "level_progress");
            long total = Js.Long(progress, "xp") + xp;
            int level = Js.Int(progress, "level");
            long next = Js.Long(progress, "next_level_xp", 100);
            while (total >= next && level < maxLevel)
            {
                level++;
                progress["min_xp"] = next;
                next = next + 100L * level;
            }
            progress["xp"] = total;
            progress["level"] = level;
            progress["next_level_xp"] = next;
            progress["last_level"] = level >= maxLevel;
        }

        /// <summary>Power is the buildings' level power plus each owned troop's level and rarity; level is the RV's.</summary>
        public static void UpdatePower(Call c)
        {
            JsonObject ch = c.Character;
            long power = 0;
            foreach (JsonObject building in Js.Arr(ch, "buildings"))
            {
                power += Js.Long(DescLevel(c.Store, building, Js.Int(building, "level")), "power");
            }
            foreach (JsonObject troop in Js.Arr(ch, "survivors"))
            {
                power += 5L * Level(troop) * Math.Max(1, Js.Int(troop, "rarity"));
            }
            foreach (JsonObject troop in Js.Arr(ch, "council"))
            {
                if (Js.Bool(troop, "owned"))
                {
                    power += 10L * Level(troop) * Math.Max(1, Js.Int(troop, "rarity"));
                }
            }
            if (Js.Long(ch, "power") != power)
            {
                ch["power"] = power;
                c.Reply.C("power", power);
            }
            JsonObject rv = BuildingBySymbol(ch, "rv");
            int level = rv == null ? 1 : Js.Int(rv, "level");
            if (Js.Int(ch, "level") != level)
            {
                ch["level"] = level;
                c.Reply.C("level", level);
            }
        }

        /// <summary>A new timer in the character's list, ending after the given seconds.</summary>
        public static JsonObject NewTimer(Call c, string ownerType, long ownerId, double seconds, string speedupKey, JsonObject data)
        {
            double now = Js.Now;
            var timer = new JsonObject
            {
                ["id"] = c.Store.NextId(),
                ["owner_type"] = ownerType,
                ["owner_id"] = ownerId,
                ["seconds_remaining@"] = now + seconds,
                ["start_time@"] = now,
                ["original_duration"] = (int)Math.Ceiling(seconds),
                ["supports_free_speedup"] = true,
                ["speedup_key"] = speedupKey,
                ["data"] = data,
            };
            Js.Arr(c.Character, "timers").Add(timer);
            c.Reply.CAdd("timers", timer);
            return timer;
        }

        public static double SecondsLeft(JsonObject timer)
        {
            return Js.Dbl(timer, "seconds_remaining@") - Js.Now;
        }

        public static void RemoveTimer(Call c, JsonObject timer)
        {
            Js.Arr(c.Character, "timers").Remove(timer);
            c.Reply.CGone("timers", Js.Long(timer, "id"));
        }

        public static JsonObject TimerFor(JsonObject ch, string ownerType, long ownerId)
        {
            foreach (JsonObject timer in Js.Arr(ch, "timers"))
            {
                if (Js.Str(timer, "owner_type") == ownerType && Js.Long(timer, "owner_id") == ownerId)
                {
                    return timer;
                }
            }
            return null;
        }

        /// <summary>The builder timer working on a building, or null.</summary>
        public static JsonObject BuildTimer(JsonObject ch, long buildingId)
        {
            foreach (JsonObject timer in Js.Arr(ch, "timers"))
            {
                if (Js.Str(timer, "owner_type") == "Builder" && Js.Long(timer["data"] as JsonObject, "building_id") == buildingId)
                {
                    return timer;
                }
            }
            return null;
        }
    }
}
