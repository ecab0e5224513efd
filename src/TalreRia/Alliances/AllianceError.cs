/*
 * Carries an alliance error reply, whose numeric code is read from the "ecode" key.
 */
using static JsonSerializable;

namespace TalreRia.Alliances
{
	// Error codes from server
	public sealed class AllianceError : ISerializable {
		public int code;

		public AllianceError(){}

		public void Serialize(IStreamSerializer s) {
			s.Serialize("ecode", ref code);
		}
	}
}
