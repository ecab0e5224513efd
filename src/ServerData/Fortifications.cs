/*
 * Tracks fortification points and the repair timer from server data and raises Changed after every
 * Serialize pass. IsDamaged compares current with max, and InRepairCooldown follows
 * nextRepairAt.IsIncomplete.
 */
using SmallerJSON;
using static JsonSerializable;
using System;

namespace ServerData {
	public class Fortifications : ISerializable {
		public int current;
		public int max;
		public Timestamp nextRepairAt;
		public bool IsDamaged { get { return current < max; } }
		public bool InRepairCooldown { get { return nextRepairAt.IsIncomplete; } }

		public event Action Changed;

		public Fortifications () {}

		public void Serialize(IStreamSerializer s) {
			s.Serialize ("current", ref current);
			s.Serialize ("max", ref max);
			s.SerializeTimestamp ("next_repair_in", ref nextRepairAt);
			if (Changed != null)
				Changed ();
		}
	}
}
