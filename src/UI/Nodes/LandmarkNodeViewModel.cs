/*
 * Node panel data for a landmark. The title comes from the landmark description and there are no
 * rewards. Scouting and attacking are allowed only when none of the player's parties is scavenging
 * the tile and the tile's occupying character, looked up in the tile data, is not a guildmate.
 */
using System.Collections.Generic;
using ServerData.Landmark;
using ServerData.Map.Characters;
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;

namespace UI.Nodes {

	// Node view model for a LandmarkNode
	public class LandmarkNodeViewModel : INodePanelViewModel
	{
		public LandmarkNode Node;
		public Landmark Description;

		public LandmarkNodeViewModel( LandmarkNode node, Landmark description )
		{
			Node = node;
			Description = description;
		}

		public string Title { get { return Description.name; } }
		public string TargetName { get { return "Landmark"; } }
		public bool IsHome { get { return false; } }
		public bool IsScoutable { get { return NotOccupiedBySelf && !IsOccupiedByGuildmate(); } }
		/// <summary>
		/// Attack permission mirrors scout permission exactly.
		/// </summary>
		public bool IsAttackable { get { return IsScoutable; } }
		public bool IsReinforceable { get { return false; } }
		public bool IsScavengeable { get { return false; } }
		public NodeType NodeType { get { return NodeType.Landmark; } }
		public WorldTile Tile { get { return Node.Tile; } }
		public int Level { get { return Node.Level; } }
		public bool HasRewards { get { return false; } }
		public List<ServerData.Reward> Rewards { get { return null; } }
		/// <summary>
		/// True unless one of the player's raiding parties is scavenging this tile.
		/// </summary>
		private bool NotOccupiedBySelf { get { return !NodePanelUtility.IsNodeBeingScavenged( Node ); } }

		// A guildmate is occupying the landmark.
		private bool IsOccupiedByGuildmate()
		{
			CharacterData occupyingCharacter = FindOccupyingCharacter();
			return occupyingCharacter != null && occupyingCharacter.IsGuildmate;
		}

		private CharacterData FindOccupyingCharacter()
		{
			// A tile with no tile data, or with no occupant, counts as unoccupied, so the landmark
			// stays targetable.
			TileData tileData = TileDataManager.instance.GetTileData( Tile );
			return tileData != null ? tileData.OccupyingCharacter : null;
		}
	}
}
