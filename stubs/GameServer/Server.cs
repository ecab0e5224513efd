// Stand-in for the game server: the HTTP listener on 127.0.0.1 and the dispatch of each request to its route.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// One listener with three prefixes: /platform/ (accounts, tokens, analytics), /game/ (the game routes and the
    /// pub/sub route) and /assets/ (asset bundles, and the files read at launch). Tests start it in process on a free
    /// port; Program starts it for the command line.
    /// </summary>
    public class Server
    {
        readonly Router router = new Router();
        HttpListener listener;

        public readonly Store Store;

        public int Port
        {
            get { return Store.Port; }
        }

        /// <summary>A server seeded from the Data folder beside this assembly.</summary>
        public Server() : this(Path.Combine(AppContext.BaseDirectory, "Data"))
        {
        }

        public Server(string dataDir)
        {
            Store = new Store(dataDir);
            Auth.Register(router);
            Player.Register(router);
            Base.Register(router);
            Survivors.Register(router);
            Map.Register(router);
            Social.Register(router);
            Mail.Register(router);
            Commerce.Register(router);
            Admin.Register(router);
            PubSub.Register(router);
            Assets.Register(router);
        }

        /// <summary>Starts listening on the port (0 = a free one) and returns the port taken.</summary>
        public int Start(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                int tried = port != 0 ? port : FreePort();
                listener = new HttpListener();
                foreach (string prefix in new[] { "platform", "game", "assets" })
                {
                    listener.Prefixes.Add("http://127.0.0.1:" + tried + "/" + prefix + "/");
                }
                try
                {
                    listener.Start();
                    Store.Port = tried;
                    break;
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (port != 0 || attempt >= 10)
                    {
                        throw;
                    }
                }
            }
            Task.Run(Loop);
            return Store.Port;
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Stop();
                listener.Close();
                listener = null;
            }
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Loop()
        {
            HttpListener current = listener;
            while (current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    break;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var call = new Call { Store = Store, Method = context.Request.HttpMethod };
            try
            {
                string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split(new[] { '/' }, 2);
                string prefix = parts[0];
                call.Path = parts.Length > 1 ? parts[1].Trim('/') : string.Empty;
                call.ParseForm(context.Request.Url.Query.TrimStart('?'));
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    call.Body = reader.ReadToEnd();
                }
                string contentType = context.Request.ContentType ?? string.Empty;
                if (contentType.Contains("x-www-form-urlencoded") || (contentType.Length == 0 && !call.Body.StartsWith("[") && !call.Body.StartsWith("{")))
                {
                    call.ParseForm(call.Body);
                }
                string authorization = context.Request.Headers["Authorization"];
                if (authorization != null && authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    call.Bearer = authorization.Substring(7).Trim();
                }

                Router.Route route = router.Find(prefix, call.Method, call.Path, call);
                if (route == null)
                {
                    throw new Failure(404, new JsonObject { ["message"] = "not implemented" });
                }
                if (route.Locked)
                {
                    lock (Store.Gate)
                    {
                        Run(route, call);
                    }
                }
                else
                {
                    Run(route, call);
                }
                Write(context, call.Reply.Status, call.Reply.ContentType, call.Reply.Bytes ?? (call.Reply.Status == 204 ? new byte[0] : Encoding.UTF8.GetBytes(Js.Text(call.Reply.Body))));
            }
            catch (Failure failure)
            {
                Write(context, failure.Status, "application/json", Encoding.UTF8.GetBytes(Js.Text(failure.Body)));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + context.Request.Url.AbsolutePath + ": " + e);
                Write(context, 500, "application/json", Encoding.UTF8.GetBytes(Js.Text(new JsonObject { ["message"] = e.Message, ["code"] = 500 })));
            }
        }

        void Run(Router.Route route, Call call)
        {
            if (route.Auth)
            {
                call.Player = Store.ByToken(call.Bearer);
                if (call.Player == null)
                {
                    throw Call.Fail(401, 401, "unauthorized");
                }
                call.Player.LastSeen = Js.Now;
            }
            route.Handler(call);
            if (call.Player != null && call.Player.Character != null)
            {
                Game.UpdatePower(call);
                Player.RefreshObjectives(call, false);
            }
            foreach (Call side in call.Sides.Values)
            {
                if (side.Player.Character != null)
                {
                    Game.UpdatePower(side);
                    Player.RefreshObjectives(side, false);
                }
                if (side.Reply.Body.Count > 0)
                {
                    PubSub.Event(Store, side.Player, "GAME.UPDATE", side.Reply.Body);
                }
            }
        }

        static void Write(HttpListenerContext context, int status, string contentType, byte[] bytes)
        {
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
            {
                // The client went away; nothing to answer.
            }
        }
    }
}
