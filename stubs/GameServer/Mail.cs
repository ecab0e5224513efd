// Stand-in for the game server: the mailbox: paging, reading, deleting, attachments, and mail the server sends.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Mail lives in the account root's mailbox categories, newest id highest. A message's category is its category's
    /// store name; its body is text (a report is JSON text with a report_type). Counts are worked out from the
    /// messages each time something changes.
    /// </summary>
    public static class Mail
    {
        public static void Register(Router r)
        {
            r.Get("game", "mailbox", List);
            r.Get("game", "mailbox/count", Count);
            r.Get("game", "mailbox/{id}", One);
            r.Post("game", "mailbox/mark_as_read", MarkAsRead);
            r.Post("game", "mailbox/delete", Delete);
            r.Post("game", "mailbox/accept_attachment", AcceptAttachment);
        }

        static JsonArray Categories(AccountState player)
        {
            return Js.Arr(Js.Obj(player.Account, "mailbox"), "categories");
        }

        /// <summary>Recomputes every category's counts and the totals from the messages.</summary>
        public static void Recount(AccountState player)
        {
            JsonObject mailbox = Js.Obj(player.Account, "mailbox");
            long all = 0, unread = 0, read = 0, deleted = 0;
            foreach (JsonObject category in Categories(player))
            {
                long cAll = 0, cUnread = 0, cRead = 0;
                foreach (JsonObject message in Js.Arr(category, "messages"))
                {
                    cAll++;
                    if (Js.Str(message, "state") == "read")
                    {
                        cRead++;
                    }
                    else
                    {
                        cUnread++;
                    }
                }
                long cDeleted = Js.Long(category, "_deleted");
                category["counts"] = new JsonObject { ["sent"] = 0, ["received"] = new JsonObject { ["all"] = cAll, ["unread"] = cUnread, ["read"] = cRead, ["deleted"] = cDeleted } };
                all += cAll;
                unread += cUnread;
                read += cRead;
                deleted += cDeleted;
            }
            mailbox["totals"] = new JsonObject { ["sent"] = 0, ["received"] = new JsonObject { ["all"] = all, ["unread"] = unread, ["read"] = read, ["deleted"] = deleted } };
        }

        /// <summary>The mailbox counts as an account-root change (no messages key, so the client's messages stay).</summary>
        static void ReplyCounts(Call c, AccountState player)
        {
            JsonObject mailbox = Js.Obj(c.Reply.Root("account"), "mailbox");
            JsonObject own = Js.Obj(player.Account, "mailbox");
            mailbox["totals"] = Js.Render(own["totals"]);
            JsonArray categories = Js.Arr(mailbox, "categories");
            foreach (JsonObject category in Categories(player))
            {
                JsonObject entry = Js.Find(categories, Js.Long(category, "id"));
                if (entry == null)
                {
                    entry = new JsonObject { ["id"] = Js.Long(category, "id"), ["store"] = Js.Str(category, "store") };
                    categories.Add(entry);
                }
                entry["counts"] = Js.Render(category["counts"]);
            }
        }

        /// <summary>Messages of a category in the reply (merged by id into the client's category).</summary>
        static JsonArray ReplyMessages(Call c, JsonObject category)
        {
            JsonArray categories = Js.Arr(Js.Obj(c.Reply.Root("account"), "mailbox"), "categories");
            JsonObject entry = Js.Find(categories, Js.Long(category, "id"));
            if (entry == null)
            {
                entry = new JsonObject { ["id"] = Js.Long(category, "id"), ["store"] = Js.Str(category, "store") };
                categories.Add(entry);
            }
            return Js.Arr(entry, "messages");
        }

        /// <summary>
        /// Delivers a message to a player (the caller or another) and tells them with MAILBOX.UPDATE, whose envelope
        /// carries the event and the new counts.
        /// </summary>
        public static JsonObject Send(Call c, AccountState to, string store, string subject, string body, JsonArray attachments, JsonArray rewards, JsonObject from)
        {
            if (to.Account == null)
            {
                return null;
            }
            JsonObject category = Js.FindStr(Categories(to), "store", store) ?? (JsonObject)Categories(to)[0];
            long id = c.Store.NextId();
            var message = new JsonObject
            {
                ["id"] = id,
                ["senderGamerTag"] = from == null ? 0 : Js.Long(from, "dbid"),
                ["category"] = Js.Str(category, "store"),
                ["subject"] = subject,
                ["sent"] = Js.NowMs,
                ["expires"] = Js.NowMs + 30L * 86400 * 1000,
                ["state"] = "new",
                ["body"] = body,
                ["attachments"] = attachments ?? new JsonArray(),
                ["player"] = from,
                ["rewards"] = rewards ?? new JsonArray(),
            };
            Js.Arr(category, "messages").Add(message);
            Recount(to);
            Call call = c.For(to);
            ReplyCounts(call, to);
            var full = new JsonObject
            {
                ["events"] = new JsonArray { new JsonObject { ["mailId"] = id, ["category"] = Js.Str(category, "store"), ["event"] = "sent" } },
                ["account"] = call.Reply.Root("account").DeepClone(),
            };
            PubSub.Event(c.Store, to, "MAILBOX.UPDATE", full);
            return message;
        }

        /// <summary>A report (JSON body with report_type) in the reports category.</summary>
        public static void Report(Call c, AccountState to, string subject, JsonObject report)
        {
            Send(c, to, "GAME.REPORT", subject, Js.Text(report), null, null, null);
        }

        /// <summary>Attachments granting resources or items: {id, wrapped{symbol, specialization, action, quantity}, state}.</summary>
        public static JsonArray Attachments(Store store, IEnumerable<KeyValuePair<string, long>> gifts)
        {
            var list = new JsonArray();
            foreach (var gift in gifts)
            {
                list.Add(new JsonObject
                {
                    ["id"] = store.NextId().ToString(),
                    ["wrapped"] = new JsonObject { ["symbol"] = gift.Key, ["specialization"] = null, ["action"] = "grant", ["quantity"] = gift.Value },
                    ["state"] = "New",
                });
            }
            return list;
        }

        /// <summary>
        /// GET mailbox s (older than this id; 0 = newest), m (max), t (type), r (the category's store), body=true/false:
        /// a page of messages newest first, with first/last/count of the page.
        /// </summary>
        static void List(Call c)
        {
            long start = c.Long("s", 0);
            int max = Math.Max(1, c.Int("m", 15));
            string store = c.Param("r");
            bool withBody = c.Param("body") != "false";
            var found = new List<KeyValuePair<JsonObject, JsonObject>>();
            foreach (JsonObject category in Categories(c.Player))
            {
                if (!string.IsNullOrEmpty(store) && !string.Equals(Js.Str(category, "store"), store, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                foreach (JsonObject message in Js.Arr(category, "messages"))
                {
                    if (start <= 0 || Js.Long(message, "id") < start)
                    {
                        found.Add(new KeyValuePair<JsonObject, JsonObject>(category, message));
                    }
                }
            }
            if (c.Param("t") == "sent")
            {
                found.Clear();
            }
            found.Sort((a, b) => Js.Long(b.Value, "id").CompareTo(Js.Long(a.Value, "id")));
            if (found.Count > max)
            {
                found.RemoveRange(max, found.Count - max);
            }
            foreach (var pair in found)
            {
                var view = (JsonObject)Js.Render(pair.Value);
                if (!withBody)
                {
                    view.Remove("body");
                }
                ReplyMessages(c, pair.Key).Add(view);
            }
            ReplyCounts(c, c.Player);
            c.Reply.Set("first", found.Count == 0 ? 0 : Js.Long(found[0].Value, "id"));
            c.Reply.Set("last", found.Count == 0 ? 0 : Js.Long(found[found.Count - 1].Value, "id"));
            c.Reply.Set("count", found.Count);
        }

        /// <summary>GET mailbox/count: the totals and each category's counts.</summary>
        static void Count(Call c)
        {
            Recount(c.Player);
            ReplyCounts(c, c.Player);
        }

        static JsonObject Find(Call c, long id, out JsonObject category)
        {
            foreach (JsonObject each in Categories(c.Player))
            {
                JsonObject message = Js.Find(each["messages"] as JsonArray, id);
                if (message != null)
                {
                    category = each;
                    return message;
                }
            }
            throw Call.Fail(404, 134, "no message " + id);
        }

        /// <summary>GET mailbox/{id}: that message with its body.</summary>
        static void One(Call c)
        {
            long id;
            long.TryParse(c.Segments["id"], out id);
            JsonObject category;
            JsonObject message = Find(c, id, out category);
            ReplyMessages(c, category).Add(Js.Render(message));
        }

        static List<long> Ids(Call c)
        {
            var ids = new List<long>();
            foreach (string text in c.Array("ids"))
            {
                long id;
                if (long.TryParse(text, out id))
                {
                    ids.Add(id);
                }
            }
            if (ids.Count == 0)
            {
                ids.Add(c.Long("id"));
            }
            return ids;
        }

        /// <summary>POST mailbox/mark_as_read category, id [ids[]]: the messages are read.</summary>
        static void MarkAsRead(Call c)
        {
            foreach (long id in Ids(c))
            {
                JsonObject category;
                JsonObject message = Find(c, id, out category);
                message["state"] = "read";
                ReplyMessages(c, category).Add(new JsonObject { ["id"] = id, ["state"] = "read" });
            }
            Recount(c.Player);
            ReplyCounts(c, c.Player);
        }

        /// <summary>POST mailbox/delete category, id [ids[]]: the messages are gone (answered deleted).</summary>
        static void Delete(Call c)
        {
            foreach (long id in Ids(c))
            {
                JsonObject category;
                JsonObject message = Find(c, id, out category);
                Js.Arr(category, "messages").Remove(message);
                category["_deleted"] = Js.Long(category, "_deleted") + 1;
                ReplyMessages(c, category).Add(new JsonObject { ["id"] = id, ["deleted"] = true });
            }
            Recount(c.Player);
            ReplyCounts(c, c.Player);
        }

        /// <summary>
        /// POST mailbox/accept_attachment mail_id [attachment_id]: the new attachments (or that one) are granted and
        /// marked Accepted; 135 when there is nothing to accept.
        /// </summary>
        static void AcceptAttachment(Call c)
        {
            JsonObject category;
            JsonObject message = Find(c, c.Long("mail_id"), out category);
            string only = c.Param("attachment_id");
            int accepted = 0;
            foreach (JsonObject attachment in Js.Arr(message, "attachments"))
            {
                if (Js.Str(attachment, "state") != "New" || (only != null && Js.Str(attachment, "id") != only))
                {
                    continue;
                }
                JsonObject wrapped = Js.Obj(attachment, "wrapped");
                Game.Give(c, Js.Str(wrapped, "symbol"), Js.Long(wrapped, "quantity"));
                attachment["state"] = "Accepted";
                accepted++;
            }
            if (accepted == 0)
            {
                throw Call.Fail(400, 135, "nothing to accept");
            }
            message["state"] = "read";
            ReplyMessages(c, category).Add(new JsonObject { ["id"] = Js.Long(message, "id"), ["state"] = "read", ["attachments"] = Js.Render(message["attachments"]) });
            Recount(c.Player);
            ReplyCounts(c, c.Player);
        }
    }
}
