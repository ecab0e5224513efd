/*
 * Reads an alliance-info reply. GetAllianceInfoResponse holds the nested "alliance" object, and
 * its InnerAllianceMembersResponse holds the message of the day and the list of members.
 */
using System.Collections.Generic;
using static JsonSerializable;

namespace TalreRia.Alliances
{
	public sealed class InnerAllianceMembersResponse : ISerializable {
		public List<AllianceMember> members;
		public string motd;
		public InnerAllianceMembersResponse(){}
		public void Serialize(IStreamSerializer s) {
			s.Serialize("motd", ref motd);
			s.SerializeList("members", ref members);
		}
	}

	public sealed class GetAllianceInfoResponse : ISerializable {
		public InnerAllianceMembersResponse alliance;
		public GetAllianceInfoResponse(){}
		public void Serialize(IStreamSerializer s) {
			s.Serialize("alliance", ref alliance);
		}
	}
}
