/*
 * Map node for an infested cache, adding the cache id read from "infested_cache_id".
 */
using Core.Utility.GameEvents;
using static JsonSerializable;
using UI.Notifications;

namespace ServerData.Map.Nodes
{
	public class InfestedCacheNode : NodeData
    {
        public int InfestedCacheId;
		
		public override void Serialize(IStreamSerializer s)
		{
            base.Serialize(s);
			s.Serialize("infested_cache_id", ref InfestedCacheId);
		}
	
		/// <summary>
		/// Like other nodes, base OnRecycle is called here.
		/// </summary>
		public override void OnRecycle()
		{
            // The base fields are reset before the cache id is cleared.
            base.OnRecycle();
            InfestedCacheId = 0;
		}
	}
}
