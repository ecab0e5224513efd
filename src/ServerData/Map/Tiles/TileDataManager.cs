/*
 * Keeps a pooled TileData snapshot, keyed by WorldTile, for each visible tile that has a node, and
 * tells listeners when snapshots appear, change, move, hide or unload. Events from TileManager,
 * NodeDataManager, RaidingPartyManager and CharacterDataManager all funnel into a few tile
 * handlers. Visible and updated events discard any existing snapshot and rebuild it from the three
 * managers. Hidden and unloaded events notify first, then recycle it. Snapshots handed to
 * listeners are recycled when their tile is rebuilt or removed, so they should not be kept past
 * that point.
 */
using System.Collections.Generic;
using Map.Tiles;
using ServerData.Map.Characters;
using ServerData.Map.Nodes;
using ServerData.Map.RaidingParties;

namespace ServerData.Map.Tiles
{
    public class TileDataManager : SingletonMonoBehaviour<TileDataManager, DontCreateOnRequest>
    {
        public delegate void NodeDataChangedHandler(TileData nodeData);
        public delegate void NodeDataMovedHandler(TileData nodeData, WorldTile oldTile);

        public NodeDataChangedHandler TileDataVisible;
        public NodeDataChangedHandler TileDataUpdated;
        public NodeDataChangedHandler TileDataHidden;
        public NodeDataChangedHandler TileDataUnloaded;
        public NodeDataMovedHandler TileDataMoved;
        
        public NodeDataManager NodeManager;
        public RaidingPartyManager RaidManager;
        public CharacterDataManager CharacterManager;
        public TileManager TileManager;

        /// <summary>
        /// Owns every snapshot it holds; entries leave only through RemoveTileData or OnTileMoved.
        /// </summary>
        private Dictionary<WorldTile, TileData> LoadedNodes = new Dictionary<WorldTile, TileData>();

        /// <summary>
        /// Handlers are added on enable and removed on disable, as NodeObjectManager does with this
        /// manager's own events.
        /// </summary>
        private void OnEnable()
        {
            TileManager.WorldTileVisible += OnTileVisible;
            TileManager.WorldTileHidden += OnTileHidden;
            TileManager.WorldTileUnloaded += OnTileUnloaded;
            NodeManager.NodeDataLoaded += OnNodeDataLoaded;
            NodeManager.NodeDataUpdated += OnNodeDataUpdated;
            NodeManager.NodeDataUnloaded += OnNodeDataUnloaded;
            NodeManager.NodeDataDeleted += OnNodeDataDeleted;
            NodeManager.NodeDataMoved += OnNodeDataMoved;
            RaidManager.RaidingPartyUpdated += OnRaidingPartyUpdated;
            CharacterManager.CharacterUpdated += OnCharacterDataUpdated;
        }

        /// <summary>
        /// This must mirror OnEnable exactly, or disabled managers keep receiving callbacks.
        /// </summary>
        private void OnDisable()
        {
            TileManager.WorldTileVisible -= OnTileVisible;
            TileManager.WorldTileHidden -= OnTileHidden;
            TileManager.WorldTileUnloaded -= OnTileUnloaded;
            NodeManager.NodeDataLoaded -= OnNodeDataLoaded;
            NodeManager.NodeDataUpdated -= OnNodeDataUpdated;
            NodeManager.NodeDataUnloaded -= OnNodeDataUnloaded;
            NodeManager.NodeDataDeleted -= OnNodeDataDeleted;
            NodeManager.NodeDataMoved -= OnNodeDataMoved;
            RaidManager.RaidingPartyUpdated -= OnRaidingPartyUpdated;
            CharacterManager.CharacterUpdated -= OnCharacterDataUpdated;
        }

        private void OnNodeDataLoaded(INodeData nodeData)
        {
            // A node that loads outside a loaded, visible region gets no snapshot; one is built
            // later when OnTileVisible fires for its tile.
            VirtualizeScene.Region region = TileManager.Scene.GetLoadedRegion(nodeData.Tile.ToRegionVector());
            if (region != null)
            {
              if (region.isVisible)
              {
                OnTileVisible(nodeData.Tile);
              }
            }
        }

        void OnNodeDataUpdated(INodeData nodeData)
        {
            OnTileUpdated(nodeData.Tile);
        }

        private void OnNodeDataUnloaded(INodeData nodeData)
        {
            // An unloaded node is treated like a hidden tile, and a deleted node like an unloaded
            // tile.
            OnTileHidden(nodeData.Tile);
        }

        private void OnNodeDataDeleted(INodeData nodeData)
        {
            OnTileUnloaded(nodeData.Tile);
        }

        private void OnNodeDataMoved(INodeData nodeData, WorldTile oldTile)
        {
            OnTileMoved(oldTile, nodeData.Tile);
        }

        private void OnRaidingPartyUpdated(RaidingPartyData raidingParty)
        {
            // Both ends are rebuilt because TileData reads raiding parties by tile, and a party
            // can affect its source as well as its target.
            OnTileUpdated(raidingParty.TargetTile);
            OnTileUpdated(raidingParty.SourceTile);
        }

        void OnCharacterDataUpdated(CharacterData character)
        {
            // Matching tiles are collected first because OnTileUpdated removes and re-adds
            // dictionary entries, which would break the foreach over LoadedNodes.Values.
            Stack<WorldTile> tilesToUpdate = new Stack<WorldTile>();
            foreach (var tileData in LoadedNodes.Values)
            {
                if (tileData.GetOccupantCharacterId == character.Id)
                {
                    // The node's tile is used as the key, matching the key CreateDataModel was
                    // called with.
                    tilesToUpdate.Push(tileData.Node.Tile);
                }
            }

            while (tilesToUpdate.Count > 0)
            {
                OnTileUpdated(tilesToUpdate.Pop());
            }
        }

        public TileData GetTileData(WorldTile tile)
        {
            TileData tileData;
            if (LoadedNodes.TryGetValue(tile, out tileData))
            {
                return tileData;
            }
            return null;
        }

        void OnTileMoved(WorldTile oldTile, WorldTile newTile)
        {
            TileData tileData;
            if (LoadedNodes.TryGetValue(oldTile, out tileData))
            {
                // The old entry is dropped without recycling, and listeners receive the same
                // object with its old tile. OnNodeDataLoaded then builds a new snapshot at the
                // node's new tile if that region is visible.
                LoadedNodes.Remove(oldTile);

                if (TileDataMoved != null)
                {
                    TileDataMoved(tileData, oldTile);
                }

                OnNodeDataLoaded(tileData.Node);
            }
        }

        void OnTileUnloaded(WorldTile tile)
        {
            TileData tileData;
            // Listeners are called before removal, so they still see the live snapshot.
            if (TileDataUnloaded != null && LoadedNodes.TryGetValue(tile, out tileData))
            {
                TileDataUnloaded(tileData);
            }
            RemoveTileData(tile);
        }

        void OnTileHidden(WorldTile tile)
        {
            TileData tileData;
            if (TileDataHidden != null && LoadedNodes.TryGetValue(tile, out tileData))
            {
                TileDataHidden(tileData);
            }
            RemoveTileData(tile);
        }

        void OnTileVisible(WorldTile tile)
        {
            // Removing first keeps AddTileData's Dictionary.Add from throwing on a duplicate key.
            // The visible event is raised only when the tile has a node.
            RemoveTileData(tile);
            TileData tileData = AddTileData(tile);
            if (tileData != null)
            {
              if (TileDataVisible != null)
              {
                  TileDataVisible(tileData);
              }
            }
        }

        void OnTileUpdated(WorldTile tile)
        {
            // Updates rebuild the snapshot rather than patching it, so every field is re-read from
            // the managers.
            RemoveTileData(tile);
            TileData tileData = AddTileData(tile);
            if (tileData != null)
            {
              if (TileDataUpdated != null)
              {
                  TileDataUpdated(tileData);
              }
            }
        }

        TileData AddTileData(WorldTile tile)
        {
            // A null result means no node at the tile, and nothing is stored.
            TileData tileData = CreateDataModel(tile);


            if (tileData != null)
            {
                // Dictionary.Add throws if the tile is present, so callers must run RemoveTileData
                // first.
                LoadedNodes.Add(tile, tileData);
            }
            return tileData;
        }

        /// <summary>
        /// Recycles the tileData to the TilePool.
        /// </summary>
        void RemoveTileData(WorldTile tile)
        {
            TileData data;
            if (LoadedNodes.TryGetValue(tile, out data))
            {
                // The entry is removed before recycling, so the dictionary never holds a pooled
                // object.
                LoadedNodes.Remove(tile);
                data.Recycle();
            }
        }

        TileData CreateDataModel(WorldTile tile)
        {
            INodeData nodeData = NodeManager.GetNode(tile);
            if (nodeData != null)
            {
                TileData tileData = ClassPool<TileData>.Spawn();
                tileData.Node = nodeData;
                // Raiding parties are assigned before the occupant lookup because
                // GetOccupantCharacterId falls back to them, along with the node, to find the
                // occupant id.
                tileData.RaidingParties = RaidManager.GetRaidingPartyCollectionAtTile(tile);
                // If the id resolves to -1, the result depends on
                // CharacterDataManager.GetCharacter.
                tileData.OccupyingCharacter = CharacterManager.GetCharacter(tileData.GetOccupantCharacterId);
                return tileData;
            }

            return null;
        }
    }
}
