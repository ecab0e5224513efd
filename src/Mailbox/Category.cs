/*
 * Holds one mailbox category: its server identity, its message counts and the messages loaded so
 * far. Serialize fills the fields from the stream. When a message list arrives, it points every
 * message back at this category and raises MessagesUpdated. InboxSize, NotLoaded and FullyLoaded
 * compare the server counts against the number of messages held in the list.
 */
using System.Collections.Generic;
using static JsonSerializable;
using ServerData.Items;
using TalreRia;
using ServerData.GameData;

namespace Mailbox
{
	public class Category : ISerializable, ISerializeIdentifiable
	{
        public int id;
        public string store;
        public string name;
        public ImageRef icon;
        public Counts counts;
        public List<MessageDetails> messages;

        public event System.Action MessagesUpdated;

		#region Queries

		#region ISerializeIdentifiable

		/// <summary>
		/// The category id doubles as the identity the serializer uses to match entries.
		/// </summary>
		public long SerializationID { get { return id; } }

		#endregion
		public int InboxSize
        {
            // Counts only received messages that are unread or read, and ignores the all and
            // deleted totals. For example, unread 3 and read 2 give 5, and a category with no
            // counts gives 0.
            get { return counts == null ? 0 : counts.received.unread + counts.received.read; }
        }

        public bool NotLoaded
        {
            // True when the server reports messages but none have been fetched yet, which marks
            // the category as needing its first page.
            get { return InboxSize > 0 && messages.Count == 0; }
        }

        public bool FullyLoaded
        { 
            // Equality with the list length means every counted message is held. For example, 5
            // counted and 5 loaded gives true.
            get { return InboxSize == messages.Count; }
        }

        /// <summary>
        /// Scans the list in order and returns the first message with a matching id, or null when
        /// none matches.
        /// </summary>
        public MessageDetails FindMessageById(long mId)
        {
            for(int i = 0; i < messages.Count; ++i)
            {
                if(messages[i].msgId == mId)
                {
                    return messages[i];
                }
            }

            return null;
        }
		
		#endregion

		#region ISerializable

		public virtual void Serialize(IStreamSerializer s)
		{
			s.Serialize("id", ref id);
			s.Serialize("store", ref store);
			s.Serialize("name", ref name);
            s.Serialize<ImageRef>("icon", ref icon);
			s.Serialize<Counts>("counts", ref counts);

            // The block runs only when the serializer reports that it touched the message list.
            if (s.SerializeList<List<MessageDetails>>("messages", ref messages))
            {
                for (int i = 0; i < messages.Count; ++i)
                {
                    // Gives each message its parent, so that MessageDetails.HeaderText can fall
                    // back to the category name.
                    messages[i].SetCategory(this);
                }

                if (MessagesUpdated != null)
                {
                    // Listeners are told only after every message has its category set.
                    MessagesUpdated();
                }
            }
        }

        #endregion
    }
}
