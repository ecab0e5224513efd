/*
 * Value type naming who occupies a wellness slot by occupant type and id, and resolving that to a
 * survivor or council member through the character.
 */
using static JsonSerializable;

namespace ServerData.Buildings {
	public struct WellnessSlot : ISerializable {
		public int version;
		public OccupantType type;
		public int id;

		public void Serialize(IStreamSerializer s) {
			int incomingVersion = -1;
			// Skips the update when the stream carries a version lower than the version field.
			// With no version key, type and id are read regardless.
			if(s.Serialize("version", ref incomingVersion) && incomingVersion < version) {
				return;
			}

			s.SerializeEnum("type", ref type);
			s.Serialize("id", ref id);
		}

		public bool IsOccupied {
			get { return type != OccupantType.Invalid; }
		}

		public SurvivorBase GetOccupant() {
			if(type == OccupantType.Survivor) {
				return Character.Instance.FindSurvivor(id);
			} else if(type == OccupantType.Council) {
				return Character.Instance.FindCouncilMemberByInstanceId(id);
			}
			return null;
		}
	}
}
