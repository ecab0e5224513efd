/*
 * Node panel data for a mission. Name and rewards come from the mission description, the target
 * name is fixed, and scouting, attacking, reinforcing and scavenging are all off.
 */
using System.Collections.Generic;
using ServerData.GameData;
using ServerData.Map.Nodes;

namespace UI.Nodes {

	// Node view model for a MissionNode.
	public class MissionNodeViewModel : INodePanelViewModel
	{
		public MissionNode Node;
		public MissionDescription Description;

		public MissionNodeViewModel( MissionNode node, MissionDescription description )
		{
			Node = node;
			Description = description;
		}
		/// <summary>
		/// Title and Rewards read through Description, so the mission id must resolve in game data.
		/// </summary>
		public string Title { get { return Description.Name; } }
		public string TargetName { get { return "Mission"; } }
		public bool IsHome { get { return false; } }
		public bool IsScoutable { get { return false; } }
		public bool IsAttackable { get { return false; } }
		public bool IsReinforceable { get { return false; } }
		public bool IsScavengeable { get { return false; } }
		public NodeType NodeType { get { return NodeType.Mission; } }
		public WorldTile Tile { get { return Node.Tile; } }
		public int Level { get { return Node.Level; } }
		public bool HasRewards { get { return true; } }
		public List<ServerData.Reward> Rewards { get { return Description.Rewards; } }
	}
}
