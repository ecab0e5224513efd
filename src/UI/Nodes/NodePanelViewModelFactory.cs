using ServerData.GameData;
using ServerData.Map.Characters;
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;

namespace UI.Nodes {
	// Creates the view models used by the node panel.
	// All of the information displayed in the node view
	// is taken from the view model for that node.
	public static class NodePanelViewModelFactory
	{
		// Create a node view model from an node data block.
		public static INodePanelViewModel CreateNodeViewModel( INodeData node )
		{
			switch( node.NodeType )
			{
				case NodeType.Character:
					CharacterNode characterNode = node as CharacterNode;
					// The character description is looked up by id; a missing entry reaches the
					// view model as null.
					return new CharacterNodeViewModel( characterNode, CharacterDataManager.instance.GetCharacter( characterNode.CharacterId ) );

				case NodeType.InfestedCache:
					InfestedCacheNode infestedCacheNode = node as InfestedCacheNode;
					return new InfestedCacheNodeViewModel( infestedCacheNode, GameData.Instance.GetInfestedCacheDescription( infestedCacheNode.InfestedCacheId ) );

				case NodeType.Landmark:
					LandmarkNode landmarkNode = node as LandmarkNode;
					// Landmarks carry their own description instead of using a game data lookup.
					return new LandmarkNodeViewModel( landmarkNode, landmarkNode.GetDescription() );

				case NodeType.Mission:
					MissionNode missionNode = node as MissionNode;
					return new MissionNodeViewModel( missionNode, GameData.Instance.GetMissionDescription( missionNode.MissionId ) );

				case NodeType.Resource:
					// Resource nodes need no description lookup.
					return new ResourceNodeViewModel( node as ResourceNode );
			}

			// Unhandled node types give null, so callers must check before use.
			return null;
		}
	}
}
