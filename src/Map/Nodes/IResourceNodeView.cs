/*
 * View contract that shows a resource node's amount and its ResourceNode resource type.
 */
using UnityEngine;
using ServerData.Map.Nodes;

namespace Map.Nodes
{
	public interface IResourceNodeView
	{
		void SetResources(int value);
		void SetResourceType(ResourceNode.ResourceType nodeType);
	}
}
