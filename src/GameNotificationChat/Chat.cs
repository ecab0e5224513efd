/*
 * A static front end for chat. Reading and sending chats go through the TalreRia.ChatManager
 * singleton, which is created on first request. Update refreshes chat info through
 * NotificationChatMessages. The chat type constants are the strings passed as chatType when
 * sending.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameNotificationChat
{
	public static class Chat
	{
		/// <summary>
		/// The guild and squad pairs differ only in their GENERAL or OFFICER suffix, while private
		/// and game chats share the DBENGINE prefix.
		/// </summary>
		public const string ChatTypeGuildGeneral = "GUILD.GENERAL";
		public const string ChatTypeGuildOfficer = "GUILD.OFFICER";
		public const string ChatTypeSquadGeneral = "SQUAD.GENERAL";
		public const string ChatTypeSquadOfficer = "SQUAD.OFFICER";
		public const string ChatTypePrivate = "DBENGINE.PRIVATE";
		public const string ChatTypeGame = "DBENGINE.GAME";

		public static void ProcessChat( MonoBehaviour owner, string channel, string chatType )
		{
		}

		public static TalreRia.ChatMsg[] GetNewChats( string channel )
		{
			return SingletonMonoBehaviour<TalreRia.ChatManager, CreateOnRequest>.instance.GetNewChats( channel );
		}

		public static TalreRia.ChatMsg[] GetAllChats( string channel )
		{
			return SingletonMonoBehaviour<TalreRia.ChatManager, CreateOnRequest>.instance.GetAllChats( channel );
		}

		/// <summary>
		/// The severity defaults to 0 and is passed through to ChatManager unchanged, along with
		/// channel, type and text.
		/// </summary>
		public static void SendChat( string channel, string chatType, string message, int severity = 0 )
		{
			//Send one!!!
			SingletonMonoBehaviour<TalreRia.ChatManager, CreateOnRequest>.instance.SendChat( channel, chatType, message, severity );
		}

		public static void Update()
		{
			NotificationChatMessages.RefreshChatInfo();
		}

		/// <summary>
		/// Returns a new list on every call. It first copies each entry of the account's chat info
		/// list, then ChatManager appends private chats to that same list, so account chats always
		/// come before private ones.
		/// </summary>
		public static List<TalreRia.ChatInfo> GetChatList()
		{
			//This is a completely legacy method!!!
			List<TalreRia.ChatInfo> chats = new List<TalreRia.ChatInfo>();
			for( int i = 0; i < Account.Instance.chats.chatInfoList.Count; i++ )
			{
				chats.Add( new TalreRia.ChatInfo( Account.Instance.chats.chatInfoList[ i ] ) );
			}

			SingletonMonoBehaviour<TalreRia.ChatManager, CreateOnRequest>.instance.AppendPrivateChatList( chats );

			return chats;
		}

		public static void ProcessPresence( MonoBehaviour owner, string channel, TalreRia.PresenceInfo pInfo )
		{
			switch( pInfo.action )
			{
			case TalreRia.PresenceInfo.OCCUPANCY:
				break;              
			    
			case TalreRia.PresenceInfo.JOIN:
				break;
			    
			case TalreRia.PresenceInfo.LEAVE:
				break;
			    
			case TalreRia.PresenceInfo.TIMEOUT:
				break;
			    
			case TalreRia.PresenceInfo.STATE_CHANGE:
				break;
			}
		}

		public static void ProcessFriendStatus( MonoBehaviour owner, long dbid, bool online, bool playing )
		{
		}

		public static void ProcessChannelStatus( MonoBehaviour owner, string channel, TalreRia.ChannelStatus status )
		{
		}
	}
}
