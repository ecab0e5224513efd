using static NetMsg;
using TalreRia;
using TalreRia.Guilds;

/// <summary>
/// The signed-in player's account, kept in sync from the "account" object of server replies: its
/// ids, language, guild and squad, mailbox, store offers, chat channels, entitlements and message of
/// the day.
/// </summary>
[NetMsgRegister("account")]
public class Account : RootObject, JsonSerializable.ISerializable
{
	public int							id;
	public long							dbid;
	public string						lang;

	public GuildInfo					guildInfo = new GuildInfo();
	public GuildInfo					squadInfo = new GuildInfo();

	public PlayerEnvironment			environment = new PlayerEnvironment();
	public Mailbox.Mailbox				mailbox = new Mailbox.Mailbox();
	public PlayerOffers					offers = new PlayerOffers();
	public ChatInfoList					chats = new ChatInfoList();
	public Entitlements.EntitlementInfo	entitlements = new Entitlements.EntitlementInfo();

	/// <summary>
	/// Null unless the server has sent one.
	/// </summary>
	public ServerData.MessageOfTheDay	motd;

	private bool						admin;

	static private Account sInstance;
	static public Account Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = NetMsg.GetFirstAvailableInstance<Account>("account");
			}
			return sInstance;
		}
	}

	public bool HasAdmin()
	{
		return admin;
	}

	public bool InGuild()
	{
		return guildInfo.IsMember();
	}

	public bool InSquadron()
	{
		return squadInfo.IsMember();
	}

	public long GetGuildId()
	{
		return guildInfo.guildID;
	}

	public long GetSquadId()
	{
		return squadInfo.guildID;
	}

	public bool IsGuildLeader()
	{
		return guildInfo.IsLeader();
	}

	public bool IsSquadLeader()
	{
		return squadInfo.IsLeader();
	}

	public void Serialize(JsonSerializable.IStreamSerializer s)
	{
		s.Serialize("id", ref id);
		s.Serialize("dbid", ref dbid);
		s.Serialize("lang", ref lang);
		s.Serialize("admin", ref admin);
		s.Serialize("guild", ref guildInfo);
		s.Serialize("squad", ref squadInfo);
		s.Serialize("environment", ref environment);
		s.Serialize("mailbox", ref mailbox);
		s.Serialize("offers", ref offers);
		s.Serialize("chats", ref chats);
		s.Serialize("entitlements", ref entitlements);
		s.Serialize("motd", ref motd);
	}
}
