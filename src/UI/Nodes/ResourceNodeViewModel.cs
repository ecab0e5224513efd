/*
 * Node panel data for a resource tile. Title and target name are fixed, scavenging is allowed and
 * every other action is off, and no rewards are listed. Only tile and level come from the node.
 */
using System.Collections.Generic;
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;

namespace UI.Nodes {

	// Node view model for a ResourceNode.
	public class ResourceNodeViewModel : INodePanelViewModel
	{
		public ResourceNode Node;

		public ResourceNodeViewModel( ResourceNode node )
		{
			Node = node;
		}

		public string Title { get { return "Abandoned Cache"; } }
		public string TargetName { get { return "Resources"; } }
		public bool IsHome { get { return false; } }
		public bool IsScoutable { get { return false; } }
		public bool IsAttackable { get { return false; } }
		public bool IsReinforceable { get { return false; } }
		public bool IsScavengeable { get { return true; } }
		public NodeType NodeType { get { return NodeType.Resource; } }
		public WorldTile Tile { get { return Node.Tile; } }
		public int Level { get { return Node.Level; } }
		/// <summary>
		/// HasRewards is false and Rewards is null together, so the panel has no reward list to
		/// show for this node.
		/// </summary>
		public bool HasRewards { get { return false; } }
		public List<ServerData.Reward> Rewards { get { return null; } }
	}
}
