using System.Collections.Generic;
using ServerData.Map.Nodes;

namespace UI.Nodes {
	public static class NodePanelUtility
	{
		// Whether the requested node is scavenging right now.
		public static bool IsNodeBeingScavenged(INodeData node)
		{
			List<RaidingParty> parties = Character.Instance.raidingParties;
			for( int i = 0; i < parties.Count; i++ )
			{
				if( parties[i].TargetTile == node.Tile && parties[i].status == RaidingPartyPublic.Status.scavenging )
				{
					return true;
				}
			}

			return false;
		}

		// Whether the requested node can be scavenged right now.
		public static bool CanNodeBeScavenged(INodeData node)
		{
			List<RaidingParty> parties = Character.Instance.raidingParties;
			for( int i = 0; i < parties.Count; i++ )
			{
				if( parties[i].TargetTile == node.Tile )
				{
					if( parties[ i ].status == RaidingPartyPublic.Status.scavenging || parties[ i ].status == RaidingPartyPublic.Status.outbound )
					{
						return false;
					}
				}
			}

			// No parties, or none aimed at this tile, means the node is free to scavenge.
			return true;
		}
		// Return the loadout of the scavenging raid party if
		// it exists.
		public static Loadout GetScavengingPartyLoadout( INodeData node )
		{
			List<RaidingParty> parties = Character.Instance.raidingParties;
			for( int i = 0; i < parties.Count; i++ )
			{
				if( parties[ i ].TargetTile == node.Tile && parties[ i ].status == RaidingPartyPublic.Status.scavenging )
				{
					return parties[i].loadout;
				}
			}

			return null;
		}
	}
}
