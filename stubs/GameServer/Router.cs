// Stand-in for the game server: the table of routes, matched by prefix, verb and path ("{name}" takes one segment).
using System.Collections.Generic;

namespace GameServer
{
    public delegate void Handler(Call c);

    public class Router
    {
        public class Route
        {
            public string Prefix;
            public string Method;
            public string[] Parts;
            public Handler Handler;
            /// <summary>Whether the caller must send a valid bearer token.</summary>
            public bool Auth;
            /// <summary>Whether the route runs holding the store's lock (all but the pub/sub poll, which waits).</summary>
            public bool Locked;
        }

        readonly List<Route> routes = new List<Route>();

        public void Get(string prefix, string pattern, Handler handler, bool auth = true)
        {
            Add(prefix, "GET", pattern, handler, auth);
        }

        public void Post(string prefix, string pattern, Handler handler, bool auth = true)
        {
            Add(prefix, "POST", pattern, handler, auth);
        }

        public void Add(string prefix, string method, string pattern, Handler handler, bool auth, bool locked = true)
        {
            routes.Add(new Route { Prefix = prefix, Method = method, Parts = pattern.Split('/'), Handler = handler, Auth = auth, Locked = locked });
        }

        /// <summary>
        /// The matching route with the fewest "{name}" segments (so "mailbox/count" wins over "mailbox/{id}"),
        /// or null; the captured segments go into the call.
        /// </summary>
        public Route Find(string prefix, string method, string path, Call call)
        {
            string[] parts = path.Split('/');
            Route best = null;
            int bestCaptures = int.MaxValue;
            foreach (var route in routes)
            {
                if (route.Prefix != prefix || route.Method != method || route.Parts.Length != parts.Length)
                {
                    continue;
                }
                int captures = 0;
                bool match = true;
                for (int i = 0; i < parts.Length && match; i++)
                {
                    if (route.Parts[i].StartsWith("{"))
                    {
                        captures++;
                    }
                    else
                    {
                        match = route.Parts[i] == parts[i];
                    }
                }
                if (match && captures < bestCaptures)
                {
                    best = route;
                    bestCaptures = captures;
                }
            }
            if (best != null)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    if (best.Parts[i].StartsWith("{"))
                    {
                        call.Segments[best.Parts[i].Trim('{', '}')] = parts[i];
                    }
                }
            }
            return best;
        }
    }
}
