using static JsonSerializable;

namespace TalreRia.Alliances
{
	/// <summary>
	/// One member of an alliance's "members" list, under the same keys as a guild member.
	/// </summary>
	public sealed class AllianceMember : ISerializable {
		public long dbid;
		public string displayName;
		public string rank;

		public AllianceMember(){}

		public void Serialize(IStreamSerializer s) {
			s.Serialize("dbid", ref dbid);
			s.Serialize("display_name", ref displayName);
			s.Serialize("rank", ref rank);
		}
	}
}
