/*
 * Server-sent environment settings: the background idle period, whether squadrons are enabled, and
 * the minimum objective priority for featured offers.
 */
using static JsonSerializable;

namespace TalreRia
{
    public class PlayerEnvironment : ISerializable
    {
		public int background_idle_period;
		public bool squadronsEnabled = false;
		public int featuredOfferMinimumObjPriority = 0;

		public void Serialize(IStreamSerializer s)
		{
			s.Serialize("background_idle_period", ref background_idle_period);
			s.Serialize("squadrons_enabled", ref squadronsEnabled);
			s.Serialize("featured_offer_minimum_obj_priority", ref featuredOfferMinimumObjPriority);
		}
    }
}
