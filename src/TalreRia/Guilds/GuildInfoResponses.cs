/*
 * Wraps the server's guild query replies: search results for guilds and squads as GuildDetails
 * lists, one guild's details, its member list nested under "guild", a combined guild-and-squad
 * reply and a leader check.
 */
using System.Collections.Generic;
using static JsonSerializable;

namespace TalreRia.Guilds
{
	public sealed class SearchGuildResponse : ISerializable {
		public List<GuildDetails> guilds;
		public SearchGuildResponse(){}
		public void Serialize(IStreamSerializer s) {
			s.SerializeList ("guilds", ref guilds);
		}
	}

	public sealed class SearchSquadResponse : ISerializable {
		public List<GuildDetails> squads;
		public SearchSquadResponse(){}
		public void Serialize(IStreamSerializer s) {
			s.SerializeList ("squads", ref squads);
		}
	}

	/// <summary>
	/// Adds nothing to GuildDetails, so it reads exactly the same keys.
	/// </summary>
	public class GetGuildDetailsResponse : GuildDetails {
		public GetGuildDetailsResponse () : base() {}
	}

	public sealed class InnerGuildMembersResponse : ISerializable {
		public List<GuildMember> members;
		public InnerGuildMembersResponse(){}
		public void Serialize(IStreamSerializer s) {
			s.SerializeList ("members", ref members);
		}
	}

	/// <summary>
	/// Members sit one level down, inside the "guild" object, so this type reads the list through
	/// InnerGuildMembersResponse.
	/// </summary>
	public sealed class GetGuildMembersResponse : ISerializable {
		public InnerGuildMembersResponse guild;
		public GetGuildMembersResponse(){}
		public void Serialize(IStreamSerializer s) {
			s.Serialize ("guild", ref guild);
		}
	}

	public class GetGuildAndSquadResponse : ISerializable {
		public GuildDetails guildInfo;
		public GuildDetails squadInfo;

		/// <summary>
		/// Squads use the same GuildDetails type as guilds, so both are read with identical keys.
		/// </summary>
		public void Serialize(IStreamSerializer s) {
			s.Serialize ("guild", ref guildInfo);
			s.Serialize ("squad", ref squadInfo);
		}
	}

	public sealed class GuildLeaderResponse : ISerializable {
		public long id;

		public GuildLeaderResponse() {}

		public void Serialize(IStreamSerializer s) {
			s.Serialize("id", ref id);
		}
		
		/// <summary>
		/// Any nonzero id counts as a leader, whether it is positive or negative.
		/// </summary>
		public bool IsLeader() {
			return (id != 0);
		}
	}
}
