/*
 * Sends guild and squad requests through NetMsg. Each method builds a path under "guild", a
 * boolean flag, the caller's success and error callbacks, and a flat list of alternating key and
 * value strings, with numbers converted by ToString. The flag is true for calls that change state
 * and false for lookups. The squad create, search and list calls reject a guild ID of zero or
 * less: they log an error and return without sending, so neither callback runs. Calls that need a
 * root guild ID get it from GuildRootID, which reads the current account's squad and guild info.
 */
using UnityEngine;

public static class GuildMessages
{
	public const string BASE_PATH = "guild";

	public static void CreateGuild(
		string guildName, string guildDesc, string guildInsignia, string guildType, string guildAbbr,
		NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		// Posts to the base path itself. guildType goes under the same "es" key that searches and
		// recommendations use.
		NetMsg.Send(
			BASE_PATH,
			true,
			success, error,
			"n", guildName,
			"d", guildDesc,
			"i", guildInsignia,
			"es", guildType,
			"a", guildAbbr
		);
	}

	/// <summary>
	/// Sends the same fields as CreateGuild, except that the abbreviation is replaced by the owning
	/// guild's ID under "gid".
	/// </summary>
	public static void CreateSquad(long guildID, string guildName, string guildDesc, string guildInsignia, string guildType,
		NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		if (guildID <= 0)
		{
			Debug.LogError("ERROR: Attempt to create a squad when not a member of a guild");
			return;
		}

		NetMsg.Send(
			BASE_PATH + "/createsquad",
			true,
			success, error,
			"n", guildName,
			"d", guildDesc,
			"i", guildInsignia,
			"es", guildType,
			"gid", guildID.ToString()
		);
	}

	/// <summary>
	/// Both callbacks are null, so the outcome is never reported. The "l" pair is sent only for
	/// leaders, and non-leaders send no key/value pairs at all.
	/// </summary>
	public static void MakeEligible(bool leader)
	{
		if (leader)
			NetMsg.Send(BASE_PATH + "/eligibile", true, null, null, "l", "true");
		else
			NetMsg.Send(BASE_PATH + "/eligibile", true, null, null);
	}

	public static void RefreshGuild()
	{
		// Success is ignored. A failure only logs the raw request error.
		NetMsg.SendAndGetLast(BASE_PATH + "/refresh", false, response => { }, response => { Debug.LogError("Warning: Failed to refresh guilds: " + response.rawRequest.error); });
	}

	/// <summary>
	/// start and max go under "s" and "m", the same pair that every paged lookup here sends.
	/// </summary>
	public static void SearchGuild(int start, int max, string terms, string guildType, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			BASE_PATH,
			false,
			success, error,
			"s", start.ToString(),
			"m", max.ToString(),
			"es", guildType,
			"st", terms
		);
	}

	public static void SearchSquad(long guildID, int start, int max, string terms, string guildType, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		if(guildID <= 0)
		{
			Debug.LogError("ERROR: Attempt to search squads when not a member of a guild");
			return;
		}

		NetMsg.Send(
			BASE_PATH + "/findsquad",
			false,
			success, error,
			"gid", guildID.ToString(),
			"s", start.ToString(),
			"m", max.ToString(),
			"es", guildType,
			"st", terms
		);
	}

	public static void GetSquads(long guildID, int start, int max, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		if (guildID <= 0)
		{
			Debug.LogError("ERROR: Attempt to get squads when not a member of a guild");
			return;
		}

		NetMsg.Send(
			BASE_PATH + "/getsquads",
			false,
			success, error,
			"gid", guildID.ToString(),
			"s", start.ToString(),
			"m", max.ToString()
		);
	}

	public static void RecommendGuild(int start, int max, string guildType, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			BASE_PATH + "/recommend",
			false,
			success, error,
			"s", start.ToString(),
			"m", max.ToString(),
			"es", guildType
		);
	}

	public static void CheckName(string name, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			BASE_PATH + "/availability",
			false,
			success, error,
			"n", name
		);
	}

	public static void CheckAbbreviation(string name, string abbreviation, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			BASE_PATH + "/abbreviation_availability",
			false,
			success, error,
			"n", name,
			"a", abbreviation
		);
	}

	/// <summary>
	/// The ID is part of the path, and no key/value pairs are sent.
	/// </summary>
	public static void GetGuildDetails(long gid, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/" + gid,
			false,
			success, error
		);
	}

	public static void GetGuildAndSquadDetails(long rgid, long gid, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/guildandsquad",
			false,
			success, error,
			"gid", gid.ToString(),
			"rgid", rgid.ToString()
		);
	}

	public static void GetGuildMembersWithRank(long gid, int start, int max, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/members_with_rank/" + gid,
			false,
			success, error,
			"s", start.ToString(),
			"m", max.ToString()
		);
	}

	public static void GetGuildMembers(long gid, int start, int max, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/members/" + gid,
			false,
			success, error,
			"s", start.ToString(),
			"m", max.ToString()
		);
	}

	public static void GetSquadEligibleMembers(long gid, int start, int max, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/squadeligible/" + gid,
			false,
			success, error,
			"s", start.ToString(),
			"m", max.ToString()
		);
	}

	/// <summary>
	/// rgid is 0 unless gid is the account's current squad; see GuildRootID.
	/// </summary>
	public static void DisbandGuild(long gid, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/disband",
			true,
			success, error,
			"id", gid.ToString(),
			"rgid", GuildRootID(gid).ToString()
		);
	}

	public static void JoinGuild(long gid, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/join",
			true,
			success, error,
			"id", gid.ToString()
		);
	}

	/// <summary>
	/// Uses the same path as JoinGuild, and differs only by adding rgid.
	/// </summary>
	public static void JoinSquad(long gid, long rgid, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/join",
			true,
			success, error,
			"id", gid.ToString(),
			 "rgid", rgid.ToString()
		);
	}

	/// <summary>
	/// One request covers removing another player and leaving, with the member chosen by
	/// playerDBID.
	/// </summary>
	public static void KickOrLeave(long gid, long playerDBID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/kick",
			true,
			success, error,
			"id", gid.ToString(),
			"dbid", playerDBID.ToString(),
			"rgid", GuildRootID(gid).ToString()
		);
	}

	public static void PromoteOfficer(long gid, long playerDBID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/promote",
			true,
			success, error,
			"id", gid.ToString(),
			"dbid", playerDBID.ToString()
		);
	}

	public static void DemoteOfficer(long gid, long playerDBID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/demote",
			true,
			success, error,
			"id", gid.ToString(),
			"dbid", playerDBID.ToString()
		);
	}

	/// <summary>
	/// Here "m" carries the message text rather than the page size it holds in paged lookups.
	/// </summary>
	public static void SetMotd(long gid, string motd, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/motd",
			true,
			success, error,
			"id", gid.ToString(),
			"m", motd
		);
	}

	public static void InviteByDbid(long gid, long playerDBID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/invitedbid",
			true,
			success, error,
			"id", gid.ToString(),
			"dbid", playerDBID.ToString()
		);
	}

	public static void InviteByEmail(long gid, string playerEmail, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/inviteemail",
			true,
			success, error,
			"id", gid.ToString(),
			"email", playerEmail
		);
	}

	/// <summary>
	/// estate is sent exactly as given, with no checking.
	/// </summary>
	public static void ChangeEnrollmentState(long gid, string estate, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/changeestate",
			true,
			success, error,
			"id", gid.ToString(),
			"estate", estate
		);
	}

	public static void SquadLeader(long playerDBID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Send(
			"guild/squadleader",
			false,
			success, error,
			"dbid", playerDBID.ToString()
		);
	}

	/// <summary>
	/// Example: if the account's squad guildID is 42 and gid is 42, this returns guildInfo.guildID;
	/// for any other gid it returns 0, which is sent as "0".
	/// </summary>
	static long GuildRootID(long gid)
	{
		return Account.Instance.squadInfo.guildID == gid ? Account.Instance.guildInfo.guildID : 0;
	}
}
