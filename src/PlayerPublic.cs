/*
 * Public profile of another player: ids, language, timezone and locale, guild info and
 * eligibility, friend status and online status, all filled by one keyed Serialize.
 */
using static JsonSerializable;
using TalreRia.Friends;
using TalreRia.Guilds;

[System.Serializable]
public class PlayerPublic : ISerializable
{
	public int id = 0;
	public long dbid = 0;
	
	public string lang = null;
	public string timezone = null;
	public string locale = null;
	/// <summary>
	/// The nested objects start as new instances, so they are non-null before the first Serialize.
	/// </summary>
	public BasicGuildInfo guildInfo = new BasicGuildInfo();
	public bool guild_eligible;
	public FriendStatus friendStatus = new FriendStatus();
	public OnlineStatus onlineStatus = new OnlineStatus();

	public void Serialize(IStreamSerializer s)
	{
		s.Serialize("id", ref id);
		s.Serialize("dbid", ref dbid);
		s.Serialize("lang", ref lang);
		s.Serialize("timezone", ref timezone);
		s.Serialize("locale", ref locale);
		s.Serialize<BasicGuildInfo>("guild", ref guildInfo);
		s.Serialize("guild_eligible", ref guild_eligible);
		s.Serialize<FriendStatus>("friend_status", ref friendStatus);
		s.Serialize<OnlineStatus>("online_status", ref onlineStatus);
	}
}
