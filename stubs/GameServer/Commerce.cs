// Stand-in for the game server: offers bought with in-game currency, items and consumables, the payment routes (never paid) and entitlements.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Commerce
    {
        public static void Register(Router r)
        {
            r.Get("game", "commerce/player_offers", Offers);
            r.Post("game", "commerce/buy_offer_in_game", BuyOffer);
            r.Post("game", "item/exchange_resources", ExchangeResources);
            r.Get("game", "item/description", Description);
            r.Post("game", "consumable/use_consumable", UseConsumable);
            r.Get("game", "thorium/iapnonce", Nonce);
            r.Post("game", "thorium/payment/{platform}", Payment);
            r.Get("game", "entitlement", Entitlements);
        }

        /// <summary>The account's offers, less those bought up to their purchase_limit.</summary>
        static JsonNode OffersView(AccountState player)
        {
            var view = (JsonObject)Js.Render(player.Account["offers"]);
            foreach (JsonObject store in Js.Arr(view, "stores"))
            {
                foreach (JsonObject listing in Js.Arr(store, "listings"))
                {
                    JsonArray offers = Js.Arr(listing, "offers");
                    for (int i = offers.Count - 1; i >= 0; i--)
                    {
                        var offer = (JsonObject)offers[i];
                        int limit = Js.Int(offer, "purchase_limit", -1);
                        int bought;
                        player.Purchases.TryGetValue(Js.Str(offer, "symbol"), out bought);
                        if (limit > 0 && bought >= limit)
                        {
                            offers.RemoveAt(i);
                        }
                    }
                }
            }
            return view;
        }

        /// <summary>GET commerce/player_offers: account offers{stores[{symbol, listings[{symbol, offers[...]}]}]}.</summary>
        static void Offers(Call c)
        {
            c.Reply.Root("account")["offers"] = OffersView(c.Player);
        }

        /// <summary>
        /// POST commerce/buy_offer_in_game listing, offer: an offer priced in a stockpiled resource (type "resource") is
        /// paid and its obtain list granted; one priced in money (type "sku") answers 402 unpaid.
        /// </summary>
        static void BuyOffer(Call c)
        {
            string listingSymbol = c.Text("listing");
            string offerSymbol = c.Text("offer");
            JsonObject found = null;
            foreach (JsonObject store in Js.Arr(Js.Obj(c.Account, "offers"), "stores"))
            {
                JsonObject listing = Js.FindStr(store["listings"] as JsonArray, "symbol", listingSymbol);
                found = found ?? (listing == null ? null : Js.FindStr(listing["offers"] as JsonArray, "symbol", offerSymbol));
            }
            if (found == null)
            {
                throw Call.Fail(404, 104, "no offer " + offerSymbol + " in " + listingSymbol);
            }
            JsonObject price = Js.Obj(found, "price");
            if (Js.Str(price, "type") != "resource" || !Game.IsStockpiled(Js.Str(price, "symbol")))
            {
                throw new Failure(402, new JsonObject { ["message"] = "this offer is paid with money; no payment was made", ["code"] = 402, ["error"] = "unpaid" });
            }
            int limit = Js.Int(found, "purchase_limit", -1);
            int bought;
            c.Player.Purchases.TryGetValue(offerSymbol, out bought);
            if (limit > 0 && bought >= limit)
            {
                throw Call.Fail(400, 0, "the offer is sold out");
            }
            string currency = Js.Str(price, "symbol");
            long amount = Js.Long(price, "amount");
            if (Game.Amount(c.Character, currency) < amount)
            {
                throw Call.Fail(400, 124, "not enough " + currency);
            }
            foreach (JsonObject obtain in Js.Arr(found, "obtain"))
            {
                string symbol = Js.Str(obtain, "ent");
                if (!Game.IsStockpiled(symbol) && c.Store.Archetype(symbol) == null)
                {
                    throw Call.Fail(400, 104, "unknown item " + symbol);
                }
            }
            Game.Give(c, currency, -amount);
            foreach (JsonObject obtain in Js.Arr(found, "obtain"))
            {
                Game.Give(c, Js.Str(obtain, "ent"), Math.Max(1, Js.Long(obtain, "count")));
            }
            c.Player.Purchases[offerSymbol] = bought + 1;
            if (limit > 0 && bought + 1 >= limit)
            {
                c.Reply.Root("account")["offers"] = OffersView(c.Player);
            }
        }

        /// <summary>
        /// POST item/exchange_resources targets[][symbol], targets[][amount]: buys stockpiled resources with ammo, at each
        /// resource's per_ammo_conversion per ammo.
        /// </summary>
        static void ExchangeResources(Call c)
        {
            var targets = c.Records("targets");
            if (targets.Count == 0)
            {
                throw Call.Fail(400, 209, "missing parameter targets");
            }
            long ammo = 0;
            foreach (var target in targets)
            {
                string symbol;
                string text;
                long amount;
                target.TryGetValue("symbol", out symbol);
                if (!target.TryGetValue("amount", out text) || !long.TryParse(text, out amount) || amount <= 0 || !Game.IsStockpiled(symbol) || symbol == "ammo")
                {
                    throw Call.Fail(400, 2, "invalid exchange target");
                }
                ammo += (long)Math.Ceiling(amount / Math.Max(1, Js.Dbl(c.Store.Resource(symbol), "per_ammo_conversion", 1)));
            }
            Game.SpendAmmo(c, ammo);
            foreach (var target in targets)
            {
                Game.Give(c, target["symbol"], long.Parse(target["amount"]));
            }
            c.Reply.Set("resources_remaining", Game.Amount(c.Character, "ammo"));
        }

        /// <summary>GET item/description ids[] (ids or symbols): those archetypes, into the item_archetype_cache root.</summary>
        static void Description(Call c)
        {
            var list = new JsonArray();
            foreach (string key in c.Array("ids"))
            {
                long id;
                JsonObject archetype = long.TryParse(key, out id)
                    ? Js.Find(c.Store.Archetypes["archetypes"] as JsonArray, id)
                    : c.Store.Archetype(key);
                if (archetype != null && Js.Find(list, Js.Long(archetype, "id")) == null)
                {
                    list.Add(Js.Render(archetype));
                }
            }
            c.Reply.Root("item_archetype_cache")["archetypes"] = list;
        }

        /// <summary>
        /// POST consumable/use_consumable symbol, amount and, by the item's type, timer_id (speedup), raiding_party_id
        /// (march boost, recall), x and y (placement teleport; without them a random one): the effect, then the items
        /// are used up. 124 when fewer are held.
        /// </summary>
        static void UseConsumable(Call c)
        {
            string symbol = c.Text("symbol");
            int amount = Math.Max(1, c.Int("amount", 1));
            JsonObject archetype = c.Store.Archetype(symbol);
            if (archetype == null)
            {
                throw Call.Fail(404, 104, "no item " + symbol);
            }
            JsonObject held = Game.Item(c, symbol);
            if (held == null || Js.Long(held, "quantity") < amount)
            {
                throw Call.Fail(400, 124, "not enough " + symbol);
            }
            JsonObject ch = c.Character;
            switch (Js.Int(archetype, "type"))
            {
                case 2:
                    JsonObject timer = Js.Find(ch["timers"] as JsonArray, c.Long("timer_id"));
                    if (timer == null)
                    {
                        throw Call.Fail(404, 104, "no timer " + c.Param("timer_id"));
                    }
                    timer["seconds_remaining@"] = Js.Dbl(timer, "seconds_remaining@") - Js.Dbl(archetype, "seconds") * amount;
                    c.Reply.CAdd("timers", timer);
                    break;
                case 3:
                    Map.Boost(c, Map.PartyOf(c, c.Long("raiding_party_id")), Math.Min(90, Js.Dbl(archetype, "boost_amount") * amount));
                    break;
                case 4:
                    Map.Recall(c, Map.PartyOf(c, c.Long("raiding_party_id")));
                    amount = 1;
                    break;
                case 5:
                    if (c.Has("x") && c.Has("y"))
                    {
                        Map.MoveBase(c, c.Int("x"), c.Int("y"));
                    }
                    else
                    {
                        Map.MoveBaseRandom(c);
                    }
                    amount = 1;
                    break;
                case 6:
                    Game.Give(c, (Js.Str(archetype, "resource") ?? string.Empty).ToLowerInvariant(), Js.Long(archetype, "denomination") * amount);
                    break;
                case 7:
                    JsonObject shield = Js.Obj(ch, "base_node_protectable");
                    shield["protected_until@"] = Math.Max(Js.Now, Js.Dbl(shield, "protected_until@")) + Js.Dbl(archetype, "duration") * amount;
                    c.Reply.C("base_node_protectable", shield);
                    break;
                default:
                    throw Call.Fail(400, 0, Js.Str(archetype, "name") + " cannot be used this way");
            }
            Game.GiveItem(c, archetype, -amount);
        }

        /// <summary>GET thorium/iapnonce: a nonce and transaction id for a store purchase.</summary>
        static void Nonce(Call c)
        {
            c.Reply.Set("nonce", Guid.NewGuid().ToString("N"));
            c.Reply.Set("txid", c.Store.NextId().ToString());
        }

        /// <summary>GET entitlement: account entitlements{granted[], claimed[]}, the account's own (none until granted).</summary>
        static void Entitlements(Call c)
        {
            JsonObject entitlements = Js.Obj(c.Account, "entitlements");
            Js.Arr(entitlements, "granted");
            Js.Arr(entitlements, "claimed");
            c.Reply.Put("account", "entitlements", entitlements);
        }

        /// <summary>
        /// POST thorium/payment/{ios|google|facebook|test|v2_offer_purchase}: no receipt is accepted and nothing is
        /// bought; 402 with an error.
        /// </summary>
        static void Payment(Call c)
        {
            throw new Failure(402, new JsonObject { ["message"] = "payments are not taken here; nothing was purchased", ["code"] = 402, ["error"] = "unpaid" });
        }
    }
}
