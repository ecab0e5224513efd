// Stand-in for the game server: the push channels the client's PubNub stand-in polls, and the events the server publishes.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Messages by channel, each with a rising timetoken (DateTime ticks, as the chat code reads them). A poll
    /// returns those after "since" on its channels, waiting up to a second for one to arrive.
    /// </summary>
    public class PubSub
    {
        const int Kept = 200;

        class Message
        {
            public string Channel;
            public long Timetoken;
            public string Text;
        }

        readonly object gate = new object();
        readonly List<Message> messages = new List<Message>();
        long last;

        public static void Register(Router r)
        {
            r.Add("game", "GET", "_local/pubsub", Poll, false, false);
            r.Add("game", "POST", "_local/pubsub/publish", Publish, false, false);
        }

        /// <summary>
        /// GET _local/pubsub?channels=a,b&amp;since=N -> {"next": N2, "messages": [{channel, timetoken, message}]}. Each
        /// poll first settles the threats that have come due.
        /// </summary>
        static void Poll(Call c)
        {
            var channels = new HashSet<string>((c.Param("channels") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            long since = c.Long("since", 0);
            lock (c.Store.Gate)
            {
                Map.SettleDue(c.Store);
            }
            c.Reply.Body = c.Store.PubSub.Read(channels, since, 1000);
        }

        /// <summary>POST _local/pubsub/publish channel, message (URL-escaped JSON text, stored as given).</summary>
        static void Publish(Call c)
        {
            long timetoken = c.Store.PubSub.Add(c.Text("channel"), c.Text("message"));
            c.Reply.Set("timetoken", timetoken);
        }

        public long Add(string channel, string text)
        {
            lock (gate)
            {
                last = Math.Max(last + 1, DateTime.UtcNow.Ticks);
                messages.Add(new Message { Channel = channel, Timetoken = last, Text = text });
                if (messages.Count > Kept * 10)
                {
                    messages.RemoveRange(0, messages.Count - Kept * 10);
                }
                Monitor.PulseAll(gate);
                return last;
            }
        }

        public JsonObject Read(HashSet<string> channels, long since, int waitMs)
        {
            DateTime until = DateTime.UtcNow.AddMilliseconds(waitMs);
            lock (gate)
            {
                while (true)
                {
                    var found = new JsonArray();
                    long next = Math.Max(since, 0);
                    foreach (var message in messages)
                    {
                        if (message.Timetoken > since && channels.Contains(message.Channel))
                        {
                            found.Add(new JsonObject { ["channel"] = message.Channel, ["timetoken"] = message.Timetoken, ["message"] = message.Text });
                            next = Math.Max(next, message.Timetoken);
                        }
                    }
                    TimeSpan left = until - DateTime.UtcNow;
                    if (found.Count > 0 || left <= TimeSpan.Zero)
                    {
                        if (found.Count == 0 && since <= 0)
                        {
                            next = last;
                        }
                        return new JsonObject { ["next"] = next, ["messages"] = found };
                    }
                    Monitor.Wait(gate, left);
                }
            }
        }

        /// <summary>
        /// A game event on the player's realm channel: pid is the realm pid (the client drops other pids), no chatType,
        /// routed by context; messageFull, when given, is a reply envelope the client merges.
        /// </summary>
        public static void Event(Store store, AccountState player, string context, JsonObject full, params string[] args)
        {
            var parameters = new JsonArray();
            foreach (string arg in args)
            {
                parameters.Add(arg);
            }
            var message = new JsonObject
            {
                ["pid"] = store.RealmPid,
                ["context"] = context,
                ["messageKey"] = context,
                ["messageParams"] = parameters,
                ["timeSent"] = Js.NowMs,
            };
            if (full != null)
            {
                message["messageFull"] = Js.Text(full);
            }
            store.PubSub.Add(player.RealmChannel(store), Uri.EscapeDataString(Js.Text(message)));
        }

        /// <summary>A chat line: chatType, sender and text, with the sender's name and locale as messageParams[0].</summary>
        public static void Chat(Store store, string channel, AccountState from, string chatType, string text, long severity, long destinationDbid)
        {
            var details = new JsonObject { ["display_name"] = from.DisplayName, ["locale"] = from.Locale };
            var message = new JsonObject
            {
                ["chatType"] = chatType,
                ["sourceDbid"] = from.Dbid,
                ["destinationDbid"] = destinationDbid,
                ["sourceName"] = from.DisplayName,
                ["severity"] = severity,
                ["message"] = text,
                ["messageParams"] = new JsonArray { Js.Text(details) },
                ["timeSent"] = Js.NowMs,
            };
            store.PubSub.Add(channel, Uri.EscapeDataString(Js.Text(message)));
        }
    }
}
