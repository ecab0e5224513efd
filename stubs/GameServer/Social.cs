// Stand-in for the game server: guilds and squads, power leaderboards, chat and the notification routes.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// A guild is GuildDetails (id, slabel, sinsignia, sabbr, description, motd, chatchannels, rlevel, cursize,
    /// maxsize, created, enrollment) plus server-only "_members" (dbid -> rank: LEADER, OFFICER, MEMBER), "_queue"
    /// (join requests) and, for a squad, "_parent". A member's account root carries its guild and squad
    /// (BasicGuildInfo with its rank); when another player's change touches them, they get it as GAME.UPDATE.
    /// Guild errors answer {"ecode": N}: 205 not eligible, 206 request queued, 210 already in a guild, 220 already in a
    /// squad, 201 name or abbreviation taken, 404 no such guild or player, 403 not allowed.
    /// </summary>
    public static class Social
    {
        public class Row
        {
            public long Id;
            public long Value;
            public JsonObject Fields;
        }

        public static void Register(Router r)
        {
            r.Post("game", "guild", CreateGuild);
            r.Get("game", "guild", SearchGuilds);
            r.Post("game", "guild/createsquad", CreateSquad);
            r.Post("game", "guild/eligibile", Eligible);
            r.Get("game", "guild/refresh", RefreshGuild);
            r.Get("game", "guild/findsquad", FindSquads);
            r.Get("game", "guild/getsquads", GetSquads);
            r.Get("game", "guild/recommend", Recommend);
            r.Get("game", "guild/availability", NameAvailable);
            r.Get("game", "guild/abbreviation_availability", AbbreviationAvailable);
            r.Get("game", "guild/guildandsquad", GuildAndSquad);
            r.Get("game", "guild/squadleader", SquadLeader);
            r.Get("game", "guild/members_with_rank/{gid}", Members);
            r.Get("game", "guild/members/{gid}", Members);
            r.Get("game", "guild/squadeligible/{gid}", SquadEligible);
            r.Get("game", "guild/{gid}", Details);
            r.Post("game", "guild/disband", Disband);
            r.Post("game", "guild/join", Join);
            r.Post("game", "guild/kick", Kick);
            r.Post("game", "guild/promote", Promote);
            r.Post("game", "guild/demote", Demote);
            r.Post("game", "guild/motd", Motd);
            r.Post("game", "guild/invitedbid", InviteByDbid);
            r.Post("game", "guild/inviteemail", InviteByEmail);
            r.Post("game", "guild/changeestate", ChangeEnrollment);
            r.Get("game", "power_leaderboard/player_leaderboard", PlayerLeaderboard);
            r.Get("game", "power_leaderboard/guild_leaderboard", GuildLeaderboard);
            r.Get("game", "notification/subscriber_details", SubscriberDetails);
            r.Get("game", "notification/refresh_chat", RefreshChat);
            r.Get("game", "notification/monthly_card_info", MonthlyCardInfo);
            r.Post("game", "notification/publish_game_chat", PublishGameChat);
            r.Post("game", "notification/publish_private_chat", PublishPrivateChat);
            r.Post("game", "notification/publish_chat", PublishChat);
        }

        // ---- guilds ----

        static JsonObject Guild(Call c, long id)
        {
            JsonObject guild;
            if (!c.Store.Guilds.TryGetValue(id, out guild))
            {
                throw Call.GuildFail(404);
            }
            return guild;
        }

        static JsonObject Members(JsonObject guild)
        {
            return Js.Obj(guild, "_members");
        }

        static string RankOf(JsonObject guild, long dbid)
        {
            return Js.Str(Members(guild), dbid.ToString());
        }

        static bool IsSquad(JsonObject guild)
        {
            return guild["_parent"] != null;
        }

        static JsonObject Empty()
        {
            return new JsonObject { ["id"] = 0, ["slabel"] = string.Empty, ["sinsignia"] = null, ["rank"] = string.Empty, ["sabbr"] = string.Empty };
        }

        /// <summary>The guild (or squad) as one member's BasicGuildInfo.</summary>
        static JsonObject Basic(JsonObject guild, long dbid)
        {
            return new JsonObject
            {
                ["id"] = Js.Long(guild, "id"),
                ["slabel"] = Js.Copy(guild["slabel"]),
                ["sinsignia"] = Js.Copy(guild["sinsignia"]),
                ["rank"] = RankOf(guild, dbid),
                ["sabbr"] = Js.Copy(guild["sabbr"]),
            };
        }

        static JsonNode View(JsonObject guild)
        {
            var view = (JsonObject)Js.Render(guild);
            view["cursize"] = Members(guild).Count;
            return view;
        }

        /// <summary>Writes a player's guild or squad into their account root, and into the reply (or a push) for them.</summary>
        static void SetMembership(Call c, AccountState player, string key, JsonObject info)
        {
            player.Account[key] = info;
            c.For(player).Reply.Put("account", key, info);
        }

        static void AddMember(Call c, JsonObject guild, AccountState player, string rank)
        {
            Members(guild)[player.Dbid.ToString()] = rank;
            SetMembership(c, player, IsSquad(guild) ? "squad" : "guild", Basic(guild, player.Dbid));
        }

        static void RemoveMember(Call c, JsonObject guild, AccountState player)
        {
            Members(guild).Remove(player.Dbid.ToString());
            SetMembership(c, player, IsSquad(guild) ? "squad" : "guild", Empty());
            if (!IsSquad(guild))
            {
                foreach (JsonObject squad in c.Store.Guilds.Values)
                {
                    if (Js.Long(squad, "_parent") == Js.Long(guild, "id") && RankOf(squad, player.Dbid) != null)
                    {
                        Members(squad).Remove(player.Dbid.ToString());
                        SetMembership(c, player, "squad", Empty());
                    }
                }
            }
        }

        static AccountState Member(Call c, long dbid)
        {
            AccountState player = c.Store.ByDbid(dbid);
            if (player == null || player.Account == null)
            {
                throw Call.GuildFail(404);
            }
            return player;
        }

        static bool NameTaken(Store store, string name, string abbreviation)
        {
            foreach (JsonObject guild in store.Guilds.Values)
            {
                if (IsSquad(guild))
                {
                    continue;
                }
                if ((name != null && string.Equals(Js.Str(guild, "slabel"), name, StringComparison.OrdinalIgnoreCase))
                    || (abbreviation != null && string.Equals(Js.Str(guild, "sabbr"), abbreviation, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        static JsonObject NewGuild(Call c, string name, string abbreviation, long parent)
        {
            long id = c.Store.NextId();
            var guild = new JsonObject
            {
                ["id"] = id,
                ["slabel"] = name,
                ["sinsignia"] = new JsonObject { ["file"] = c.Param("i") ?? "badge1", ["atlas_info"] = null },
                ["rank"] = string.Empty,
                ["sabbr"] = abbreviation,
                ["description"] = c.Param("d") ?? string.Empty,
                ["motd"] = string.Empty,
                ["chatchannels"] = new JsonObject { ["a"] = "guild_" + id + "_all", ["o"] = "guild_" + id + "_officers" },
                ["rlevel"] = 1,
                ["cursize"] = 0,
                ["maxsize"] = (int)c.Store.Setting("guild_max_size", 15),
                ["created"] = Js.NowMs,
                ["enrollment"] = string.IsNullOrEmpty(c.Param("es")) ? "OPEN" : c.Param("es"),
                ["_members"] = new JsonObject(),
                ["_queue"] = new JsonArray(),
            };
            if (parent > 0)
            {
                guild["_parent"] = parent;
            }
            c.Store.Guilds[id] = guild;
            return guild;
        }

        /// <summary>POST guild n, d, i, es, a: a new guild led by the caller (210 already in one, 201 name taken).</summary>
        static void CreateGuild(Call c)
        {
            string name = (c.Param("n") ?? string.Empty).Trim();
            string abbreviation = (c.Param("a") ?? string.Empty).Trim();
            if (Js.Long(Js.Obj(c.Account, "guild"), "id") > 0)
            {
                throw Call.GuildFail(210);
            }
            if (name.Length == 0 || NameTaken(c.Store, name, abbreviation.Length == 0 ? null : abbreviation))
            {
                throw Call.GuildFail(201);
            }
            JsonObject guild = NewGuild(c, name, abbreviation, 0);
            AddMember(c, guild, c.Player, "LEADER");
            c.Reply.Set("guild", View(guild));
        }

        /// <summary>POST guild/createsquad n, d, i, es, gid: a squad of the caller's guild, led by the caller (220 already in one).</summary>
        static void CreateSquad(Call c)
        {
            JsonObject guild = Guild(c, c.Long("gid"));
            if (RankOf(guild, c.Player.Dbid) == null)
            {
                throw Call.GuildFail(403);
            }
            if (Js.Long(Js.Obj(c.Account, "squad"), "id") > 0)
            {
                throw Call.GuildFail(220);
            }
            string name = (c.Param("n") ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                throw Call.GuildFail(201);
            }
            JsonObject squad = NewGuild(c, name, Js.Str(guild, "sabbr"), Js.Long(guild, "id"));
            AddMember(c, squad, c.Player, "LEADER");
            c.Reply.Set("squad", View(squad));
        }

        /// <summary>POST guild/eligibile [l=true]: the caller may be invited (as a leader, with l).</summary>
        static void Eligible(Call c)
        {
            c.Player.GuildEligible = true;
        }

        /// <summary>GET guild/refresh: the caller's guild and squad, into the account root.</summary>
        static void RefreshGuild(Call c)
        {
            c.Reply.Put("account", "guild", c.Account["guild"]);
            c.Reply.Put("account", "squad", c.Account["squad"]);
        }

        static List<JsonObject> Matching(Call c, long parent, string terms, string estates)
        {
            var found = new List<JsonObject>();
            var allowed = new HashSet<string>((estates ?? string.Empty).ToUpperInvariant().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (JsonObject guild in c.Store.Guilds.Values)
            {
                if (Js.Long(guild, "_parent") != parent)
                {
                    continue;
                }
                if (allowed.Count > 0 && !allowed.Contains((Js.Str(guild, "enrollment") ?? string.Empty).ToUpperInvariant()))
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(terms) && (Js.Str(guild, "slabel") ?? string.Empty).IndexOf(terms, StringComparison.OrdinalIgnoreCase) < 0
                    && (Js.Str(guild, "sabbr") ?? string.Empty).IndexOf(terms, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                found.Add(guild);
            }
            found.Sort((a, b) => Members(b).Count.CompareTo(Members(a).Count));
            return found;
        }

        static JsonArray Page(Call c, List<JsonObject> guilds)
        {
            int start = Math.Max(0, c.Int("s", 0));
            int max = Math.Max(1, c.Int("m", 50));
            var list = new JsonArray();
            for (int i = start; i < guilds.Count && i < start + max; i++)
            {
                list.Add(View(guilds[i]));
            }
            return list;
        }

        /// <summary>GET guild s, m, es (enrollment states, comma-separated), st (search terms): guilds[].</summary>
        static void SearchGuilds(Call c)
        {
            c.Reply.Set("guilds", Page(c, Matching(c, 0, c.Param("st"), c.Param("es"))));
        }

        /// <summary>GET guild/recommend s, m, es: the biggest guilds that take members.</summary>
        static void Recommend(Call c)
        {
            c.Reply.Set("guilds", Page(c, Matching(c, 0, null, c.Param("es") ?? "OPEN,RESTRICTED")));
        }

        /// <summary>GET guild/findsquad gid, s, m, es, st: squads[] of that guild.</summary>
        static void FindSquads(Call c)
        {
            c.Reply.Set("squads", Page(c, Matching(c, c.Long("gid"), c.Param("st"), c.Param("es"))));
        }

        /// <summary>GET guild/getsquads gid, s, m: squads[] of that guild.</summary>
        static void GetSquads(Call c)
        {
            c.Reply.Set("squads", Page(c, Matching(c, c.Long("gid"), null, null)));
        }

        /// <summary>GET guild/availability n: 200 when free, ecode 201 when empty or taken (as creating the guild answers).</summary>
        static void NameAvailable(Call c)
        {
            string name = (c.Param("n") ?? string.Empty).Trim();
            if (name.Length == 0 || NameTaken(c.Store, name, null))
            {
                throw Call.GuildFail(201);
            }
            c.Reply.Set("available", true);
        }

        /// <summary>GET guild/abbreviation_availability n, a.</summary>
        static void AbbreviationAvailable(Call c)
        {
            if (NameTaken(c.Store, null, c.Text("a").Trim()))
            {
                throw Call.GuildFail(201);
            }
            c.Reply.Set("available", true);
        }

        /// <summary>GET guild/{gid}: guild (GuildDetails).</summary>
        static void Details(Call c)
        {
            long id;
            long.TryParse(c.Segments["gid"], out id);
            c.Reply.Set("guild", View(Guild(c, id)));
        }

        /// <summary>GET guild/guildandsquad rgid (the guild), gid (the squad): guild and squad details.</summary>
        static void GuildAndSquad(Call c)
        {
            c.Reply.Set("guild", View(Guild(c, c.Long("rgid"))));
            c.Reply.Set("squad", View(Guild(c, c.Long("gid"))));
        }

        /// <summary>GET guild/squadleader dbid: squad{id} of the squad that player leads (0 when none).</summary>
        static void SquadLeader(Call c)
        {
            long dbid = c.Long("dbid");
            long found = 0;
            foreach (JsonObject guild in c.Store.Guilds.Values)
            {
                if (IsSquad(guild) && RankOf(guild, dbid) == "LEADER")
                {
                    found = Js.Long(guild, "id");
                }
            }
            c.Reply.Set("squad", new JsonObject { ["id"] = found });
        }

        static JsonObject MemberView(AccountState player, string rank)
        {
            JsonObject ch = player.Character;
            return new JsonObject
            {
                ["dbid"] = player.Dbid,
                ["display_name"] = player.DisplayName,
                ["pid"] = player.Dbid,
                ["uid"] = player.Dbid,
                ["rank"] = rank,
                ["power"] = Js.Long(ch, "power"),
                ["base_tile"] = ch == null ? null : Map.TileOf(ch).DeepClone(),
                ["avatar"] = Js.Int(ch, "avatar"),
            };
        }

        /// <summary>GET guild/members/{gid} and guild/members_with_rank/{gid} s, m: guild{members[]}.</summary>
        static void Members(Call c)
        {
            long id;
            long.TryParse(c.Segments["gid"], out id);
            WriteMembers(c, Guild(c, id), null);
        }

        /// <summary>GET guild/squadeligible/{gid} s, m: the guild's members in no squad.</summary>
        static void SquadEligible(Call c)
        {
            long id;
            long.TryParse(c.Segments["gid"], out id);
            JsonObject guild = Guild(c, id);
            WriteMembers(c, guild, dbid => Js.Long(Js.Obj(c.Store.ByDbid(dbid).Account, "squad"), "id") == 0);
        }

        static void WriteMembers(Call c, JsonObject guild, Func<long, bool> filter)
        {
            var members = new JsonArray();
            int start = Math.Max(0, c.Int("s", 0));
            int max = Math.Max(1, c.Int("m", 50));
            int index = 0;
            foreach (var pair in Members(guild))
            {
                long dbid = long.Parse(pair.Key);
                AccountState player = c.Store.ByDbid(dbid);
                if (player == null || player.Character == null || (filter != null && !filter(dbid)))
                {
                    continue;
                }
                if (index >= start && index < start + max)
                {
                    members.Add(MemberView(player, pair.Value.ToString().Trim('"')));
                }
                index++;
            }
            c.Reply.Set("guild", new JsonObject { ["motd"] = Js.Copy(guild["motd"]), ["members"] = members });
        }

        static void RequireRank(JsonObject guild, long dbid, params string[] ranks)
        {
            if (Array.IndexOf(ranks, RankOf(guild, dbid)) < 0)
            {
                throw Call.GuildFail(403);
            }
        }

        /// <summary>POST guild/disband id, rgid: the leader ends the guild (and its squads) or a squad.</summary>
        static void Disband(Call c)
        {
            JsonObject guild = Guild(c, c.Long("id"));
            RequireRank(guild, c.Player.Dbid, "LEADER");
            var doomed = new List<JsonObject> { guild };
            foreach (JsonObject squad in c.Store.Guilds.Values)
            {
                if (Js.Long(squad, "_parent") == Js.Long(guild, "id"))
                {
                    doomed.Add(squad);
                }
            }
            foreach (JsonObject each in doomed)
            {
                foreach (var pair in new List<KeyValuePair<string, JsonNode>>(Members(each)))
                {
                    AccountState member = c.Store.ByDbid(long.Parse(pair.Key));
                    if (member != null && member.Account != null)
                    {
                        Members(each).Remove(pair.Key);
                        SetMembership(c, member, IsSquad(each) ? "squad" : "guild", Empty());
                    }
                }
                c.Store.Guilds.Remove(Js.Long(each, "id"));
            }
        }

        /// <summary>
        /// POST guild/join id [rgid]: joins a guild (or, with rgid, a squad of the caller's guild). OPEN lets anyone in,
        /// RESTRICTED queues the request (206) unless invited, others refuse (205); 210/220 when already in one.
        /// </summary>
        static void Join(Call c)
        {
            JsonObject guild = Guild(c, c.Long("id"));
            bool squad = IsSquad(guild);
            if (squad)
            {
                JsonObject parent = Guild(c, Js.Long(guild, "_parent"));
                if (RankOf(parent, c.Player.Dbid) == null)
                {
                    throw Call.GuildFail(205);
                }
                if (Js.Long(Js.Obj(c.Account, "squad"), "id") > 0)
                {
                    throw Call.GuildFail(220);
                }
            }
            else if (Js.Long(Js.Obj(c.Account, "guild"), "id") > 0)
            {
                throw Call.GuildFail(210);
            }
            if (Members(guild).Count >= Js.Int(guild, "maxsize", 15))
            {
                throw Call.GuildFail(205);
            }
            string enrollment = (Js.Str(guild, "enrollment") ?? "OPEN").ToUpperInvariant();
            bool invited = c.Player.Invites.Remove(Js.Long(guild, "id"));
            if (!invited && enrollment == "RESTRICTED")
            {
                Js.Arr(guild, "_queue").Add(c.Player.Dbid);
                throw Call.GuildFail(206);
            }
            if (!invited && enrollment != "OPEN")
            {
                throw Call.GuildFail(205);
            }
            AddMember(c, guild, c.Player, "MEMBER");
            c.Reply.Set(squad ? "squad" : "guild", View(guild));
        }

        /// <summary>POST guild/kick id, dbid, rgid: a member leaves (themselves) or is removed (by an officer or the leader).</summary>
        static void Kick(Call c)
        {
            JsonObject guild = Guild(c, c.Long("id"));
            long dbid = c.Long("dbid");
            AccountState member = Member(c, dbid);
            if (RankOf(guild, dbid) == null)
            {
                throw Call.GuildFail(404);
            }
            if (dbid != c.Player.Dbid)
            {
                RequireRank(guild, c.Player.Dbid, "LEADER", "OFFICER");
                if (RankOf(guild, dbid) == "LEADER")
                {
                    throw Call.GuildFail(403);
                }
            }
            RemoveMember(c, guild, member);
            if (Members(guild).Count == 0)
            {
                c.Store.Guilds.Remove(Js.Long(guild, "id"));
            }
            else if (RankOf(guild, dbid) == null && !HasLeader(guild))
            {
                foreach (var pair in Members(guild))
                {
                    Members(guild)[pair.Key] = "LEADER";
                    AccountState heir = c.Store.ByDbid(long.Parse(pair.Key));
                    SetMembership(c, heir, IsSquad(guild) ? "squad" : "guild", Basic(guild, heir.Dbid));
                    break;
                }
            }
        }

        static bool HasLeader(JsonObject guild)
        {
            foreach (var pair in Members(guild))
            {
                if (pair.Value.ToString().Trim('"') == "LEADER")
                {
                    return true;
                }
            }
            return false;
        }

        static void SetRank(Call c, string rank)
        {
            JsonObject guild = Guild(c, c.Long("id"));
            RequireRank(guild, c.Player.Dbid, "LEADER");
            long dbid = c.Long("dbid");
            if (RankOf(guild, dbid) == null || dbid == c.Player.Dbid)
            {
                throw Call.GuildFail(404);
            }
            Members(guild)[dbid.ToString()] = rank;
            AccountState member = Member(c, dbid);
            SetMembership(c, member, IsSquad(guild) ? "squad" : "guild", Basic(guild, dbid));
        }

        /// <summary>POST guild/promote id, dbid: the leader makes a member an officer.</summary>
        static void Promote(Call c)
        {
            SetRank(c, "OFFICER");
        }

        /// <summary>POST guild/demote id, dbid: back to member.</summary>
        static void Demote(Call c)
        {
            SetRank(c, "MEMBER");
        }

        /// <summary>POST guild/motd id, m: an officer or the leader sets the message of the day.</summary>
        static void Motd(Call c)
        {
            JsonObject guild = Guild(c, c.Long("id"));
            RequireRank(guild, c.Player.Dbid, "LEADER", "OFFICER");
            guild["motd"] = c.Param("m") ?? string.Empty;
            c.Reply.Set("guild", View(guild));
        }

        static void Invite(Call c, AccountState invitee)
        {
            JsonObject guild = Guild(c, c.Long("id"));
            RequireRank(guild, c.Player.Dbid, "LEADER", "OFFICER");
            if (invitee == null || invitee.Account == null)
            {
                throw Call.GuildFail(404);
            }
            string key = IsSquad(guild) ? "squad" : "guild";
            if (Js.Long(Js.Obj(invitee.Account, key), "id") > 0)
            {
                throw Call.GuildFail(IsSquad(guild) ? 220 : 210);
            }
            if (!invitee.GuildEligible)
            {
                throw Call.GuildFail(205);
            }
            JsonArray queue = Js.Arr(guild, "_queue");
            JsonNode queued = null;
            foreach (JsonNode entry in queue)
            {
                if (entry != null && (long)Js.Num(entry) == invitee.Dbid)
                {
                    queued = entry;
                }
            }
            if (queued != null)
            {
                queue.Remove(queued);
                AddMember(c, guild, invitee, "MEMBER");
                return;
            }
            invitee.Invites.Add(Js.Long(guild, "id"));
            Mail.Send(c, invitee, "GAME.MESSAGE", "An invitation from " + Js.Str(guild, "slabel"), c.Player.DisplayName + " invites you to join " + Js.Str(guild, "slabel") + ".", null, null,
                new JsonObject { ["id"] = c.Player.Dbid, ["dbid"] = c.Player.Dbid, ["display_name"] = c.Player.DisplayName });
        }

        /// <summary>POST guild/invitedbid id, dbid: invites a player (a queued request is accepted at once).</summary>
        static void InviteByDbid(Call c)
        {
            Invite(c, c.Store.ByDbid(c.Long("dbid")));
        }

        /// <summary>POST guild/inviteemail id, email.</summary>
        static void InviteByEmail(Call c)
        {
            Invite(c, c.Store.ByName(c.Text("email")));
        }

        /// <summary>POST guild/changeestate id, estate: OPEN, RESTRICTED or CLOSED.</summary>
        static void ChangeEnrollment(Call c)
        {
            JsonObject guild = Guild(c, c.Long("id"));
            RequireRank(guild, c.Player.Dbid, "LEADER");
            guild["enrollment"] = c.Text("estate").ToUpperInvariant();
            c.Reply.Set("guild", View(guild));
        }

        // ---- leaderboards ----

        /// <summary>
        /// A LeaderboardResponse: center, offset, leaderboard_view{lbid, size, leaderboard[{rank, value, identifier,
        /// ...}], outlier (the caller's row when not on the page)}, ranked by value. With center, the page is around the
        /// caller; otherwise it starts at offset.
        /// </summary>
        public static void Leaderboard(Call c, string lbid, List<Row> rows, bool center, int offset, long self = -1)
        {
            rows.Sort((a, b) => b.Value != a.Value ? b.Value.CompareTo(a.Value) : a.Id.CompareTo(b.Id));
            int page = (int)c.Store.Setting("leaderboard_page", 50);
            long me = self >= 0 ? self : c.Player.Dbid;
            int mine = rows.FindIndex(row => row.Id == me);
            int start = center && mine >= 0 ? Math.Max(0, mine - page / 2) : Math.Max(0, offset);
            var list = new JsonArray();
            JsonObject outlier = null;
            for (int i = 0; i < rows.Count; i++)
            {
                var entry = (JsonObject)rows[i].Fields.DeepClone();
                entry["rank"] = i + 1;
                entry["value"] = rows[i].Value;
                entry["identifier"] = rows[i].Id;
                if (i >= start && i < start + page)
                {
                    list.Add(entry);
                }
                else if (i == mine)
                {
                    outlier = entry;
                }
            }
            c.Reply.Set("center", center);
            c.Reply.Set("offset", start);
            c.Reply.Set("leaderboard_view", new JsonObject { ["lbid"] = lbid, ["size"] = rows.Count, ["leaderboard"] = list, ["outlier"] = outlier });
        }

        /// <summary>GET power_leaderboard/player_leaderboard center=T|F, offset: players by character power.</summary>
        static void PlayerLeaderboard(Call c)
        {
            var rows = new List<Row>();
            foreach (AccountState player in c.Store.Players.Values)
            {
                if (player.Character == null)
                {
                    continue;
                }
                JsonObject guild = Js.Obj(player.Account, "guild");
                rows.Add(new Row
                {
                    Id = player.Dbid,
                    Value = Js.Long(player.Character, "power"),
                    Fields = new JsonObject { ["name"] = player.DisplayName, ["guild_abbreviation"] = Js.Str(guild, "sabbr"), ["guild_name"] = Js.Str(guild, "slabel"), ["avatar"] = Js.Int(player.Character, "avatar") },
                });
            }
            Leaderboard(c, "player_power", rows, c.Flag("center"), c.Int("offset", 0));
        }

        /// <summary>GET power_leaderboard/guild_leaderboard center=T|F, offset: guilds by their members' power.</summary>
        static void GuildLeaderboard(Call c)
        {
            var rows = new List<Row>();
            foreach (JsonObject guild in c.Store.Guilds.Values)
            {
                if (IsSquad(guild))
                {
                    continue;
                }
                long power = 0;
                foreach (var pair in Members(guild))
                {
                    AccountState member = c.Store.ByDbid(long.Parse(pair.Key));
                    power += member == null ? 0 : Js.Long(member.Character, "power");
                }
                rows.Add(new Row { Id = Js.Long(guild, "id"), Value = power, Fields = new JsonObject { ["name"] = Js.Copy(guild["slabel"]), ["guild_abbreviation"] = Js.Copy(guild["sabbr"]) } });
            }
            Leaderboard(c, "guild_power", rows, c.Flag("center"), c.Int("offset", 0), Js.Long(Js.Obj(c.Account, "guild"), "id"));
        }

        // ---- notifications and chat ----

        /// <summary>
        /// GET notification/subscriber_details: the flat object the push client reads, its subscribeKey being this
        /// server's pub/sub route.
        /// </summary>
        static void SubscriberDetails(Call c)
        {
            string pid = c.Store.RealmPid;
            c.Reply.Set("subscribeKey", c.Store.BaseUrl + "game/_local/pubsub");
            c.Reply.Set("gameNotificationChannel", "game_" + pid);
            c.Reply.Set("gameGlobalNotificationChannel", "game_global");
            c.Reply.Set("playerChannel", c.Player.PlayerChannel);
            c.Reply.Set("playerForRealmChannel", c.Player.RealmChannel(c.Store));
            c.Reply.Set("customChannelPrefix", pid + "_");
            c.Reply.Set("authenticationKey", c.Bearer);
        }

        /// <summary>GET notification/refresh_chat: the chat channels (account chats, and the guild's).</summary>
        static void RefreshChat(Call c)
        {
            c.Reply.Put("account", "chats", c.Account["chats"]);
        }

        /// <summary>GET notification/monthly_card_info: no monthly card is sold here, so no windows.</summary>
        static void MonthlyCardInfo(Call c)
        {
            c.Reply.Set("renewals", new JsonArray());
            c.Reply.Set("dailies", new JsonArray());
        }

        static string Text(Call c)
        {
            string text = c.Text("message").Trim();
            if (text.Length == 0 || text.Length > 500)
            {
                throw Call.Fail(400, 2, "a chat line must have 1 to 500 characters");
            }
            return text;
        }

        /// <summary>POST notification/publish_game_chat channel, message, severity: a game chat line on that channel.</summary>
        static void PublishGameChat(Call c)
        {
            PubSub.Chat(c.Store, c.Text("channel"), c.Player, "DBENGINE.GAME", Text(c), c.Long("severity", 0), 0);
        }

        /// <summary>POST notification/publish_private_chat destinationDbid, message, severity: to both players' realm channels.</summary>
        static void PublishPrivateChat(Call c)
        {
            AccountState to = c.Store.ByDbid(c.Long("destinationDbid"));
            if (to == null)
            {
                throw Call.Fail(404, 104, "no player " + c.Param("destinationDbid"));
            }
            string text = Text(c);
            PubSub.Chat(c.Store, to.RealmChannel(c.Store), c.Player, "DBENGINE.PRIVATE", text, c.Long("severity", 0), to.Dbid);
            if (to != c.Player)
            {
                PubSub.Chat(c.Store, c.Player.RealmChannel(c.Store), c.Player, "DBENGINE.PRIVATE", text, c.Long("severity", 0), to.Dbid);
            }
        }

        /// <summary>POST notification/publish_chat channel, message, chatType, severity.</summary>
        static void PublishChat(Call c)
        {
            PubSub.Chat(c.Store, c.Text("channel"), c.Player, c.Param("chatType") ?? "DBENGINE.GAME", Text(c), c.Long("severity", 0), 0);
        }
    }
}
