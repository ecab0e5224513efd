/*
 * Holds saved chat channel descriptions that JsonSerializable reads and writes, and sends the
 * resulting channel list to ChatManager whenever the list is serialized. ChatInfo copies its
 * strings with string.Copy, so every argument must be non-null or ArgumentNullException is thrown.
 */
using System.Collections.Generic;

namespace TalreRia
{
	/// <summary>
	/// A class holding basic serializable chat details.
	/// </summary>
	public class ChatInfo : JsonSerializable.ISerializable
	{
		public string chatName;
		public string channel;	
		public string chatType;
		public bool presence;

		public ChatInfo()
		{
		}

        public ChatInfo(string name, string channel, string type, bool presence)
		{
            this.chatName = string.Copy(name);
            this.channel = string.Copy(channel);
			this.chatType = string.Copy(type);
			this.presence = presence;
		}

		public ChatInfo(ChatInfo other)
		{
            this.chatName = string.Copy(other.chatName);
			this.channel = string.Copy(other.channel);
			this.chatType = string.Copy(other.chatType);
			this.presence = other.presence;
		}

		#region ISerializable implementation

		public virtual void Serialize (JsonSerializable.IStreamSerializer s)
		{
				s.Serialize("name", ref chatName);
				s.Serialize("channel", ref channel);
				s.Serialize("chatType", ref chatType);
				s.Serialize ("presence", ref presence);
		}

		#endregion

	}
	
	
	/// <summary>
	/// A class holding a list of ChatInfos.
	/// </summary>
	public class ChatInfoList : JsonSerializable.ISerializable
	{
		public List<ChatInfo> chatInfoList = new List<ChatInfo>();

		public ChatInfoList()
		{

		}
		#region ISerializable implementation

		public virtual void Serialize (JsonSerializable.IStreamSerializer s)
		{
			s.SerializeList( "chatInfoList", ref chatInfoList );

			// Runs after the list field is serialized. It rebuilds a ChatChannel for each entry
			// and passes the full list to ChatManager.instance.ChatUpdate, so every Serialize call
			// also updates the chat manager.
			List<ChatChannel> tmp = new List<ChatChannel>();
			for(int i = 0; i < chatInfoList.Count; i++)
			{
				ChatInfo serial = chatInfoList[i];

				tmp.Add( new ChatChannel(serial.channel, serial.chatType, serial.presence) );
			}

			ChatManager.instance.ChatUpdate( tmp );
		}

		#endregion
	}
} // TalreRia
