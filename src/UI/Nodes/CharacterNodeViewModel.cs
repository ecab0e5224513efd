/*
 * Node panel data for a character's map tile. Title and target name come from the character data,
 * or empty text when it is null. Scouting and attacking are allowed only when the tile is not the
 * player's home, none of the player's parties is scavenging it, and the character is not a
 * guildmate. Reinforcing, scavenging and rewards are always off.
 */
using System.Collections.Generic;
using ServerData.Map.Characters;
using ServerData.Map.Nodes;

namespace UI.Nodes {

	// View model for a character node.
	public class CharacterNodeViewModel : INodePanelViewModel
	{
		public CharacterNode Node;
		public CharacterData Description;

		public CharacterNodeViewModel( CharacterNode node, CharacterData description )
		{
			Node = node;
			Description = description;
		}

		public string Title { get { return Description != null ? Description.Name : string.Empty; } }
		public string TargetName { get { return Description != null ? Description.Name : string.Empty; } }
		public bool IsHome { get { return Character.Instance.worldTile == Node.Tile; } }
		/// <summary>
		/// Missing character data counts as not a guildmate, so the tile can still be targeted.
		/// </summary>
		public bool IsScoutable { get { return IsTargetable && (Description == null || !Description.IsGuildmate); } }
		public bool IsAttackable { get { return IsTargetable && (Description == null || !Description.IsGuildmate); } }
		public bool IsReinforceable { get { return false; } }
		public bool IsScavengeable { get { return false; } }
		public NodeType NodeType { get { return NodeType.Character; } }
		public WorldTile Tile { get { return Node.Tile; } }
		public int Level { get { return Node.Level; } }
		public bool HasRewards { get { return false; } }
		public List<ServerData.Reward> Rewards { get { return null; } }
		/// <summary>
		/// Reads the player's character and raiding parties each time, so the answer follows their
		/// current state.
		/// </summary>
		private bool IsTargetable { get { return !IsHome && !NodePanelUtility.IsNodeBeingScavenged( Node ); } }

	}
}
