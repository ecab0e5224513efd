/*
 * Node panel data for an infested cache. It can only be scavenged, and it takes its title, rewards
 * and scavenge time from its description and shows a fixed target name.
 */
using System.Collections.Generic;
using ServerData.GameData;
using ServerData.Map.Nodes;

namespace UI.Nodes {

	// Node View model for an InfestedCacheNode
	public class InfestedCacheNodeViewModel : INodePanelViewModel
	{
		public InfestedCacheNode Node;
		public InfestedCacheDescription Description;

		public InfestedCacheNodeViewModel( InfestedCacheNode node, InfestedCacheDescription description )
		{
			Node = node;
			Description = description;
		}

		/// <summary>
		/// Title, Rewards and ScavengeTime all read through Description, so the factory has to find
		/// a description for the cache id.
		/// </summary>
		public string Title { get { return Description.Name; } }
		public string TargetName { get { return "Infested Cache"; } }
		public bool IsHome { get { return false; } }
		public bool IsScoutable { get { return false; } }
		public bool IsAttackable { get { return false; } }
		public bool IsReinforceable { get { return false; } }
		public bool IsScavengeable { get { return true; } }
		public NodeType NodeType { get { return NodeType.InfestedCache; } }
		public WorldTile Tile { get { return Node.Tile; } }
		public int Level { get { return Node.Level; } }
		public bool HasRewards { get { return true; } }
		public List<ServerData.Reward> Rewards { get { return Description.Rewards; } }
		public int ScavengeTime { get { return Description.ScavengeTime; } }
	}
}
