/*
 * Counts of available and total reinforcement slots, read from the "available" and "total" keys.
 */
using static JsonSerializable;

namespace ServerData
{
	public class ReinforcementSlots : ISerializable
	{
		public int available;
		public int total;

		public void Serialize(IStreamSerializer s)
		{
			s.Serialize("available", ref available);
			s.Serialize("total", ref total);
		}
	}
}
