using System.Collections.Generic;
using Core.Utility;


namespace ServerData.Map.Nodes
{
    public class NodeFactory
    {
        /// <summary>
        /// Builds an empty pooled node of the right subclass from an entry's node_type. The caller
        /// then fills in its fields.
        /// </summary>
        public static INodeData SerealizeNode(IDictionary<string, object> dict)
        {
            object nodeType;
            if (dict.TryGetValue("node_type", out nodeType))
            {
                // Enum.ToObject converts the raw numeric JSON value into the enum.
                NodeType type = (NodeType)System.Enum.ToObject(typeof(NodeType), nodeType);                                
			switch(type)
			{
				// Invalid, any unlisted type and a missing node_type all return null, so no node
				// is built for that entry.
				case NodeType.Invalid:
                        return null;
				case NodeType.Resource:	
                        return StaticClassPool.Spawn<ResourceNode>();
				case NodeType.Character:
                        return StaticClassPool.Spawn<CharacterNode>();
				case NodeType.Landmark:
                        return StaticClassPool.Spawn<LandmarkNode>();
				case NodeType.Mission:
                        return StaticClassPool.Spawn<MissionNode>();
                case NodeType.InfestedCache:
                        return StaticClassPool.Spawn<InfestedCacheNode>();
                    
			}
            }
            return null;
        }
    }
}
