// Stand-in for the game server: the platform's account and OAuth service, and its analytics intake.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Accounts are guests (email "{dbid}@jalvolio.com") or registered with a username and password. A token pair is
    /// issued on every sign-in; expires_in is in milliseconds, as the client reads it.
    /// </summary>
    public static class Auth
    {
        public static void Register(Router r)
        {
            r.Post("platform", "api/user", Provision, false);
            r.Get("platform", "api/user", UserInfo);
            r.Post("platform", "api/user/update", Update);
            r.Post("platform", "oauth2/token", Token, false);
            r.Post("platform", "report/custom_batch/{cid}/{pid}/{dbid}", ReportBatch, false);
            r.Post("platform", "report/custom/{cid}/{pid}/{gt}", Report, false);
        }

        public static string GuestEmail(long dbid)
        {
            return dbid + "@jalvolio.com";
        }

        /// <summary>POST api/user: a new guest (dummy=) or a new registered account (username, password).</summary>
        static void Provision(Call c)
        {
            string username = c.Param("username");
            string password = c.Param("password");
            var player = new AccountState { Dbid = c.Store.NextDbid() };
            if (username != null && password != null)
            {
                if (username.Length == 0 || password.Length == 0)
                {
                    throw Call.Fail(400, 2, "username and password are required");
                }
                if (c.Store.ByName(username) != null)
                {
                    throw Call.Fail(409, 409, "username already taken");
                }
                player.Username = username;
                player.Email = username.Contains("@") ? username : string.Empty;
                player.Password = password;
            }
            else
            {
                player.Guest = true;
                player.Username = "guest" + player.Dbid;
                player.Email = GuestEmail(player.Dbid);
            }
            c.Store.Players[player.Dbid] = player;
            IssueTokens(c, player);
        }

        /// <summary>POST oauth2/token: grant_type password or refresh_token; Facebook sign-in (third_party) is unavailable.</summary>
        static void Token(Call c)
        {
            string grant = c.Param("grant_type");
            AccountState player;
            if (grant == "password")
            {
                player = c.Store.ByName(c.Param("username") ?? string.Empty);
                if (player == null || player.Password != c.Param("password"))
                {
                    throw Call.Fail(400, 400, "invalid username or password");
                }
            }
            else if (grant == "refresh_token")
            {
                if (!c.Store.RefreshTokens.TryGetValue(c.Param("refresh_token") ?? string.Empty, out player))
                {
                    throw Call.Fail(400, 400, "invalid refresh token");
                }
            }
            else if (grant == "third_party")
            {
                throw Call.Fail(400, 400, "sign-in with " + (c.Param("third_party.third_party") ?? "a third party") + " is not available");
            }
            else
            {
                throw Call.Fail(400, 400, "unsupported grant_type");
            }
            IssueTokens(c, player);
        }

        static void IssueTokens(Call c, AccountState player)
        {
            string access = "at-" + Guid.NewGuid().ToString("N");
            c.Store.Tokens[access] = player;
            if (player.RefreshToken != null)
            {
                c.Store.RefreshTokens.Remove(player.RefreshToken);
            }
            player.RefreshToken = "rt-" + Guid.NewGuid().ToString("N");
            c.Store.RefreshTokens[player.RefreshToken] = player;
            c.Reply.Set("access_token", access);
            c.Reply.Set("refresh_token", player.RefreshToken);
            c.Reply.Set("expires_in", (long)c.Store.Setting("token_lifetime_ms", 2592000000));
            c.Reply.Set("token_type", "bearer");
        }

        /// <summary>GET api/user: the five fields the client reads, none of them null.</summary>
        static void UserInfo(Call c)
        {
            WriteUser(c, c.Player);
        }

        static void WriteUser(Call c, AccountState player)
        {
            c.Reply.Set("id", player.Dbid);
            c.Reply.Set("email", player.Email ?? string.Empty);
            c.Reply.Set("username", player.Username ?? string.Empty);
            c.Reply.Set("firstName", string.Empty);
            c.Reply.Set("lastName", string.Empty);
        }

        /// <summary>
        /// POST api/user/update: email with password.password1/2 turns a guest into a registered account. Errors are
        /// a field -> [messages] object (the client lists them); Facebook linking is unavailable.
        /// </summary>
        static void Update(Call c)
        {
            AccountState player = c.Player;
            if (c.Param("thirdparty.name") != null)
            {
                throw FieldError("thirdparty.name", "linking " + c.Param("thirdparty.name") + " is not available");
            }
            string email = c.Param("email");
            string password = c.Param("password.password1");
            if (string.IsNullOrEmpty(email) || !email.Contains("@"))
            {
                throw FieldError("email", "enter a valid email address");
            }
            AccountState other = c.Store.ByName(email);
            if (other != null && other != player)
            {
                throw FieldError("email", "this email is already in use");
            }
            if (password != null)
            {
                if (password.Length < 4)
                {
                    throw FieldError("password.password1", "the password is too short");
                }
                if (password != c.Param("password.password2"))
                {
                    throw FieldError("password.password2", "the passwords do not match");
                }
                player.Password = password;
            }
            else if (player.Password == null)
            {
                throw FieldError("password.password1", "a password is required");
            }
            player.Email = email;
            player.Username = email;
            player.Guest = false;
            WriteUser(c, player);
        }

        static Failure FieldError(string field, string message)
        {
            return new Failure(400, new JsonObject { [field] = new JsonArray { message } });
        }

        /// <summary>POST report/custom_batch/{cid}/{pid}/{dbid}: a JSON array of events, kept in memory.</summary>
        static void ReportBatch(Call c)
        {
            JsonNode events = null;
            try
            {
                events = JsonNode.Parse(c.Body);
            }
            catch (System.Text.Json.JsonException)
            {
                throw Call.Fail(400, 2, "the batch is not JSON");
            }
            if (events is JsonArray list)
            {
                foreach (JsonNode e in list)
                {
                    c.Store.Analytics.Add(e == null ? null : e.DeepClone());
                }
            }
            c.Reply.Status = 204;
        }

        /// <summary>POST report/custom/{cid}/{pid}/{gt}?e=..&amp;c=..: one event.</summary>
        static void Report(Call c)
        {
            var e = new JsonObject();
            foreach (var pair in c.Params)
            {
                e[pair.Key] = pair.Value;
            }
            e["gt"] = c.Segments["gt"];
            c.Store.Analytics.Add(e);
            c.Reply.Status = 204;
        }
    }
}
