// Stand-in for the game server: one account, its sign-in and its game state.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class AccountState
    {
        public long Dbid;
        public string Username;
        public string Email;
        public string Password;
        public bool Guest;
        public string RefreshToken;

        /// <summary>The account and character roots; null until GET player makes the player.</summary>
        public JsonObject Account;
        public JsonObject Character;

        /// <summary>The recruits offered by the last search of each tier.</summary>
        public readonly Dictionary<int, JsonArray> Recruits = new Dictionary<int, JsonArray>();
        /// <summary>The latest scouting report of each node.</summary>
        public readonly Dictionary<long, JsonObject> ScoutReports = new Dictionary<long, JsonObject>();
        /// <summary>Purchases of each offer, against its purchase_limit.</summary>
        public readonly Dictionary<string, int> Purchases = new Dictionary<string, int>();
        /// <summary>Guilds that invited this player.</summary>
        public readonly HashSet<long> Invites = new HashSet<long>();
        public bool GuildEligible = true;
        public string Shard = "local";
        public long AllianceParent;
        public readonly List<long> AllianceFollowers = new List<long>();
        public readonly Dictionary<string, string> ClientData = new Dictionary<string, string>();
        public double LastSeen;
        public string Locale = "en";
        public int UtcOffset;

        /// <summary>The player's own channel and the one for this realm, where game events and private chat go.</summary>
        public string PlayerChannel
        {
            get { return "player_" + Dbid; }
        }

        public string RealmChannel(Store store)
        {
            return "player_" + Dbid + "_" + store.RealmPid;
        }

        public string DisplayName
        {
            get { return Character == null ? Username : Js.Str(Character, "display_name"); }
        }
    }
}
