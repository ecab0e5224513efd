/*
 * Turns JSON dictionaries that have already been parsed from the PubNub chat service into plain
 * data objects: chat messages, presence events, channel occupancy, channel history, subscriber
 * channel names and a friend's channel list. Each constructor looks up known keys with TryGetValue
 * and casts the values directly. A value of an unexpected type therefore throws
 * InvalidCastException instead of being skipped. Whole-number fields are unboxed as long, so the
 * parser must supply them as long. The channel classes carry only names and flags and have no
 * behaviour.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SmallerJSON;

namespace TalreRia
{
    public class PubnubMessage
    {
        public long pubnubTime;
        public string channel;
        public IDictionary<string, object> parsedJson;

        public string pid;
        public string chatType;
        public string locale;

        public string messageKey;
        public string[] messageParams;
        public string messageFull;

        public string context;
        
        /// <summary>
        /// pubnubTime and channel come from the caller rather than from the dictionary. The whole
        /// dictionary is kept in parsedJson so callers can read keys that are not copied into
        /// fields. Each known key that is absent leaves its field null.
        /// </summary>
        public PubnubMessage(IDictionary<string, object> dict, long pubnubTime, string channel)
        {
            this.pubnubTime = pubnubTime;
            this.channel = channel;
            this.parsedJson = dict;

            object tempObj = null;
            if (dict.TryGetValue("pid", out tempObj) == true)
            {
                pid = (string)tempObj;
            }
            else
            {
                pid = null;
            }

            if (dict.TryGetValue("chatType", out tempObj) == true)
            {
                chatType = (string)tempObj;
            }
            else
            {
                chatType = null;
            }

            if (dict.TryGetValue("locale", out tempObj) == true)
            {
                locale = (string)tempObj;
            }
            else
            {
                locale = null;
            }

            if (dict.TryGetValue("messageKey", out tempObj) == true)
            {
                messageKey = (string)tempObj;
            }
            else
            {
                messageKey = null;
            }

            if (dict.TryGetValue("messageParams", out tempObj) == true)
            {
                // messageParams must be a JSON array. Each element is turned into text with
                // ToString, so a number 3 becomes "3", and every element must be non-null. An
                // empty array gives an empty, non-null messageParams.
                List<object> jsonMessageParams = (List<object>)tempObj;
                List<string> tmpParams = new List<string>();
                for (int i = 0; i < jsonMessageParams.Count; ++i)
                {
                    tmpParams.Add(jsonMessageParams[i].ToString());
                }
                this.messageParams = tmpParams.ToArray();
            }
            else
            {
                this.messageParams = null;
            }

            if (dict.TryGetValue("messageFull", out tempObj) == true)
            {
                messageFull = (string)tempObj;
            }
            else
            {
                messageFull = null;
            }

            if (dict.TryGetValue("context", out tempObj) == true)
            {        
                context = (string)tempObj;
            }
            else
            {
                context = null;
            }
        }
    }


    /// <summary>
    /// Holds only the channel name; PresenceChannel and ChatChannel derive from it so either can be
    /// passed where a Channel is expected.
    /// </summary>
    public class Channel
    {
        public string channel;

        public Channel( string channel )
        {
            this.channel = channel;
        }
    }

    public class PresenceChannel : Channel
    {
        public PresenceChannel( string channel ) : base( channel ) {   }
    }

    /// <summary>
    /// Adds the chat type and the presence flag, which ChatInfoList copies from each saved
    /// ChatInfo.
    /// </summary>
    public class ChatChannel : Channel
    {
        public string chatType;
        public bool presence;

        public ChatChannel( string channel, string chatType, bool presence ) : base( channel ) 
        {
            this.chatType = chatType;
            this.presence = presence;
        }
    }
    

    /// <summary>
    /// Decodes one presence event. An event without an "action" key keeps action at 0, which is
    /// ACTION_UNKNOWN, and leaves actionStr null.
    /// </summary>
    public class PresenceInfo
    {
        public const int ACTION_UNKNOWN = 0;
        public const int ACTION_ONLINE = 1;
        public const int ACTION_OFFLINE = 2;
        public const int ACTION_TIMEOUT = 3;
        public const int ACTION_STATE_CHANGE = 4;
        public const int ACTION_CHANNEL = 5;

        // The names the presence handlers switch on.
        public const int JOIN = ACTION_ONLINE;
        public const int LEAVE = ACTION_OFFLINE;
        public const int TIMEOUT = ACTION_TIMEOUT;
        public const int STATE_CHANGE = ACTION_STATE_CHANGE;
        public const int OCCUPANCY = ACTION_CHANNEL;

        public string actionStr;    // actual action string
        public int action;          // these are the ACTION_* constants
        public long timestamp;
        public string uuid;
        public long occupancy;
        public object data;

        //Details Here
        //https://www.pubnub.com/blog/2014-09-05-realtime-presence-api/



        //Example JSON from Pubnub.
        //{
        //    "action": "join",
        //    "timestamp": 1411413950,
        //    "uuid": "abc123_uuid",
        //    "occupancy": 4,
        //    "data": ...(Optional JSON Object: Can either contain the UUID data or a HASH)
        //}
        public PresenceInfo( IDictionary<string, object> presenceJson )
        {
            object tempObj;
            if ( presenceJson.TryGetValue( "action", out tempObj ) )
            {
                actionStr = (string)tempObj;

                // Matching is case-sensitive against the lowercase names. Any other string, such
                // as "Join", maps to ACTION_UNKNOWN, while actionStr still holds the raw text.
                if ( 0 == string.Compare("join", actionStr) )
                {
                    action = ACTION_ONLINE;
                }
                else if ( 0 == string.Compare("leave", actionStr) )
                {
                    action = ACTION_OFFLINE;
                }
                else if ( 0 == string.Compare("timeout", actionStr) )
                {
                    action = ACTION_TIMEOUT;
                }
                else if ( 0 == string.Compare("state_change", actionStr) )
                {
                    action = ACTION_STATE_CHANGE;
                }
                else if ( 0 == string.Compare("channel", actionStr) )
                {
                    action = ACTION_CHANNEL;
                }
                else
                {
                    action = ACTION_UNKNOWN;
                }
            }

            // An absent timestamp or occupancy leaves 0. A value that is present must be a boxed
            // long, because an int or double would fail the unboxing cast.
            if ( presenceJson.TryGetValue( "timestamp", out tempObj ) )
            {
                timestamp = (long)tempObj;
            }

            if ( presenceJson.TryGetValue( "uuid", out tempObj ) )
            {
                uuid = (string)tempObj;
            }

            if ( presenceJson.TryGetValue( "occupancy", out tempObj ) )
            {
                occupancy = (long)tempObj;
            }

            // data is kept as whatever object the parser produced, with no conversion.
            if ( presenceJson.TryGetValue( "data", out tempObj ) )
            {
                data = tempObj;
            }
        }
    }

    /**
     * Contains the details concerning the occupancy of a channel.
     */
    public class ChannelStatus
    {
        public bool okay;

        public Dictionary<string,string> uuidDict;
        public long occupancy;

        /// <summary>
        /// okay is true only when "status" is present and equals 200. A missing status gives false
        /// without throwing, because &amp;&amp; stops before the cast.
        /// </summary>
        public ChannelStatus( IDictionary<string,object> presenceJson )
        {
            object tempObj;
            okay = ( presenceJson.TryGetValue( "status", out tempObj ) && 200 == (long)tempObj );

            uuidDict = new Dictionary<string, string>();
            // uuidDict maps each listed uuid to its state as text. Entries without a "uuid" key
            // are skipped, and a repeated uuid makes Dictionary.Add throw.
            if ( presenceJson.TryGetValue("uuids", out tempObj) )
            {
                // uuids = [
                //   {
                //     uuid: 'b81ec0f7-d513-42c1-ac73-382fdaf800d7',
                //     state: { statex: 'dccd4afd' }
                //   }
                // ]
                List<object> uuidList = (List<object>)tempObj;
                for ( int i = 0; i < uuidList.Count; ++i )
                {
                    object singleUUID = uuidList[i];
                    IDictionary<string,object> singleUUIDDict = (IDictionary<string,object>)singleUUID;
                    if ( singleUUIDDict.TryGetValue("uuid", out tempObj) )
                    {
                        string uuid = (string)tempObj;
                        if ( singleUUIDDict.TryGetValue("state", out tempObj) )
                        {
                            // A string or null state is stored unchanged. An object state is
                            // re-serialized with MiniJSON, so a dictionary state becomes its JSON
                            // text. An entry without "state" maps to an empty string.
                            uuidDict.Add( uuid, ( tempObj == null || tempObj is string ) ? (string)tempObj : MiniJSON.Json.Serialize( tempObj ) );
                        }
                        else
                        {
                            uuidDict.Add( uuid, string.Empty );
                        }
                    }
                }
            }

            // occupancy falls back to 0 when absent, so 0 alone does not distinguish an empty
            // channel from a reply without the field.
            if ( presenceJson.TryGetValue("occupancy", out tempObj) )
            {
                occupancy = (long)tempObj;
            }
            else
            {
                occupancy = 0;
            }
        }
    }



    /**
     * Contains the full channel history of a single channel, packaged into a chat list.
     */
    public class ChannelHistory
    {
        public List<ChatMsg> chatList;

        /// <summary>
        /// Each history entry must be a dictionary; entries without a "message" string are skipped.
        /// </summary>
        public ChannelHistory( List<object> historyJsonArray )
        {
            chatList = new List<ChatMsg>();

            for( int i = 0; i < historyJsonArray.Count; ++i )
            {
                IDictionary<string,object> dict = (IDictionary<string,object>)historyJsonArray[i];
                
                object tempObj;
                if ( dict.TryGetValue("message", out tempObj) )
                {
                    string chatStr = (string)tempObj;
                    
                    // The stored message is URL-escaped JSON, so it is unescaped and parsed a second time.
                    string unescapedEncodedStr = WWW.UnEscapeURL( chatStr );
                    IDictionary<string, object> innerMessageJson = Json.Deserialize( unescapedEncodedStr ) as IDictionary<string, object>;
                    // One entry that fails to parse ends the whole constructor, so chatList keeps
                    // only the entries read before it.
                    if ( innerMessageJson == null )
                    {
                        Debug.LogError("ChannelHistory: ERROR deserializing json");
                        return;
                    }
                    
                    // Both lookups share tempObj. The first only checks that the inner message has
                    // a chatType. The second overwrites tempObj with the outer timetoken, which
                    // becomes the ChatMsg timestamp.
                    if ( innerMessageJson.TryGetValue("chatType", out tempObj) &&
                         dict.TryGetValue("timetoken", out tempObj) )
                    {
                        long timestamp = (long)tempObj;
                        chatList.Add( new ChatMsg( timestamp, innerMessageJson ) );
                    }
                }
            }
        }
    }

    /**
     * Subscriber details.
     */

    public class SubscriberDetails
    {
        /// <summary>
        /// The readonly fields are assigned only in this constructor, so a key missing from the
        /// JSON leaves its field null for the object's lifetime. gameChatChannel has no JSON key
        /// and can only be set through its setter.
        /// </summary>
        public readonly string subscribeKey;

        public readonly string gameNotificationChannel;
        public readonly string gameGlobalNotificationChannel;
        public readonly string playerChannel;
        public readonly string playerForRealmChannel;
        public readonly string customChannelPrefix;
        public readonly string authenticationKey;

        public string gameChatChannel { get; set; }

        
        public SubscriberDetails( IDictionary<string, object> json )
        {
            object tempObj;

            if ( json.TryGetValue("subscribeKey", out tempObj) )
            {
                subscribeKey = (string)tempObj;
            }

            if ( json.TryGetValue("gameNotificationChannel", out tempObj) )
            {
                gameNotificationChannel = (string)tempObj;
            }

            if ( json.TryGetValue("gameGlobalNotificationChannel", out tempObj) )
            {
                gameGlobalNotificationChannel = (string)tempObj;
            }

            if ( json.TryGetValue("playerChannel", out tempObj) )
            {
                playerChannel = (string)tempObj;
            }

            if ( json.TryGetValue("playerForRealmChannel", out tempObj) )
            {
                playerForRealmChannel = (string)tempObj;
            }

            if ( json.TryGetValue("customChannelPrefix", out tempObj) )
            {
                customChannelPrefix = (string)tempObj;
            }

            if ( json.TryGetValue("authenticationKey", out tempObj) )
            {
                authenticationKey = (string)tempObj;
            }
        }
    }

    //
    //
    // FRIENDS
    //
    //
    

    public class FriendStatus
    {
        public bool okay;

        public List<string> channelList;

        /// <summary>
        /// okay starts false and becomes true only for a status of 200. Without "payload" or its
        /// "channels" list, channelList stays empty rather than null.
        /// </summary>
        public FriendStatus( IDictionary<string,object> presenceJson )
        {
            this.okay = false;

            object tempObj;
            if ( presenceJson.TryGetValue("status", out tempObj) )
            {
        		this.okay = (200 == (long)tempObj);
            }

            channelList = new List<string>();
            if ( presenceJson.TryGetValue("payload", out tempObj) )
            {
                IDictionary<string,object> payload = (IDictionary<string,object>) tempObj;
                if ( payload.TryGetValue("channels", out tempObj) )
                {
                    List<object> channels = (List<object>)tempObj;
                    for ( int i = 0; i < channels.Count; ++i )
                    {
                        // Each channel entry is cast to string, so a non-string element throws
                        // InvalidCastException.
                        channelList.Add( (string)channels[i] );
                    }
                }
            }
        }
    }
} // TalreRia
