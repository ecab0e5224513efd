/*
 * One received mail message and its client-side state. Serialize reads the server fields and sets
 * the read flag from the state string. It builds the body through MessageBody.Factory, which needs
 * categoryName to be read first, and sets the claimed-rewards flag from attachment states. The
 * display helpers merge body, subject and parent category into header text. ShowToast raises a
 * notification whose click opens this message, plus a collect effect for scavenge reports.
 */
using System;
using ServerData.Items;
using ServerData.GameData;
using TalreRia;
using static JsonSerializable;
using Core.Utility.GameEvents;
using UI.HUD;
using UI.Notifications;

namespace Mailbox
{
    public class MessageDetails : ISerializable, ISerializeIdentifiable
    {
        public long msgId;
        public long fromGt;
        public string fromScreenName;
        public string subject;
        public string categoryName;
        public long created;
        public long expires;
        public Attachment[] attachments;
        public PlayerBrief player;
        public MessageBody body;
        public ServerData.Reward[] rewards;

        public Category category;

        private bool isRead;
        private bool allRewardsClaimed;


        #region ISerializeIdentifiable

        public long SerializationID { get { return msgId; } }
        public bool IsRead { get { return isRead; } }
        public bool IsUnread { get { return !isRead; } }
        /// <summary>
        /// Stored inverted: setting true clears allRewardsClaimed.
        /// </summary>
        public bool IncludesUnclaimedRewards { get { return !allRewardsClaimed; } set { allRewardsClaimed = !value; } }
        public DateTime CreatedTime { get { return TimeUtil.TimeSinceEpoch(created); } }
        public DateTime CreatedLocalTime { get { return CreatedTime.ToLocalTime(); } }

        #endregion

        #region ISerializable

        public virtual void Serialize(IStreamSerializer s)
        {
            s.Serialize("id", ref msgId);
            s.Serialize("senderGamerTag", ref fromGt);
            s.Serialize("category", ref categoryName);
            s.Serialize("subject", ref subject);
            s.Serialize("sent", ref created);
            s.Serialize("expires", ref expires);

            string state = null;
            // Only a present state field changes isRead. Any value other than "read", in any
            // letter case, marks the message unread.
            if (s.Serialize("state", ref state))
            {
                isRead = string.Equals(state, "read", StringComparison.OrdinalIgnoreCase);
            }
            
            string bodyText = null;
            if (s.Serialize("body", ref bodyText))
            {
                // categoryName was read a few lines above. Factory uses it as the fallback when
                // the body has no usable report_type.
                body = MessageBody.Factory(categoryName, bodyText);
            }

            // An absent attachment array leaves the flag untouched, while an empty array counts as
            // all claimed.
            if (s.SerializeArray("attachments", ref attachments) && attachments != null)
            {
                allRewardsClaimed = true;
                for (int i = 0; i < attachments.Length; i++)
                {
                    // The match is exact and case-sensitive. A single "New" attachment is enough
                    // to mark rewards as unclaimed.
                    if (attachments[i].state == "New")
                    {
                        allRewardsClaimed = false;
                        break;
                    }
                }
            }

            s.Serialize("player", ref player);
            s.SerializeArray("rewards", ref rewards);
        }

        #endregion

        public string GetDateString()
        {
            // Uses UTC creation time in 24-hour format.
            return CreatedTime.ToString("yyyy-MM-dd HH:mm");
        }

        public void SetCategory(Category parent)
        {
            category = parent;
        }

        #region Queries

        /// <summary>
        /// Order of preference is the body header, then the subject, then the category name. The
        /// fallbacks apply only once a category is set. For example, with no body and no category
        /// the result is "", even when a subject exists.
        /// </summary>
        public string HeaderText
        {
            get
            {
                string ret = null;

                if (body != null) ret = body.HeaderText;
                if(string.IsNullOrEmpty(ret) && category != null) ret = subject ?? category.name;

                return ret ?? string.Empty;
            }
        }

        public PrefabKey PrefabKey
        {
            get { return body == null ? PrefabKey.SimpleText : body.PrefabKey; }
        }
        #endregion

        public void ShowToast()
        {
            if (body != null)
            {
                // A null toast, as from a SimpleTextBody, falls back to the subject. An empty
                // result shows nothing.
                string notif = body.ToToast() ?? subject;

                if (string.IsNullOrEmpty(notif) == false)
                {
                    // Looks up the live category whose store equals this message's category
                    // string. Without a match there is no click handler.
                    Category cat = Account.Instance.mailbox.categories.Find(c => c.store == categoryName);
                    NotificationClickedHandler onClick = null;
                    if (cat != null)
                    {
                        SetCategory(cat);
                        onClick = delegate(INotification _notification) { 
                            DetailsMailPanel.Open(this, delegate(bool _) { 
                                // The details panel's back callback returns to the mail list
                                // panel.
                                UIMgr.Instance.GotoPanel(typeof(MailPanel));
                            }); // back button.
                        };
                    }
                    GameEventManager.Raise(new NotificationGameEvent(notif, body.icon, onClick));

                    // Only scavenge reports also spawn a collect effect for their spoils at the
                    // mailbox.
                    ScavengeReport report = TryGetReport<ScavengeReport>();
                    if(report != null)
                        GameEventManager.Raise(new SpawnCollectEffectAtLocationEvent(report.spoils, CollectSpawnLocation.MAILBOX));
                }
            }
        }

        #region Read/Unread Management
        public void MarkAsRead()
        {
            isRead = true;
        }

        public void MarkAsUnread()
        {
            isRead = false;
        }
        #endregion

        #region Report Accessors

        public T TryGetReport<T>() where T : BaseReport
        {
            var jsonBody = body as JsonBody;
            // Returns null when the body is not JSON-backed or its report is not of type T.
            return jsonBody == null ? null : jsonBody.report as T;
        }

        public T GetReport<T>() where T : BaseReport
        {
            T ret = TryGetReport<T>();
            // Throws where TryGetReport would return null.
            if(ret == null) throw new Exception(string.Format("Report of type {0} was not found", typeof(T)));
            return ret;
        }
        #endregion
    }
}
