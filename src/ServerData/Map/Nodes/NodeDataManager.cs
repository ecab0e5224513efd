/*
 * Holds the map nodes received from the server. SerializeNodes reads polymorphic node entries
 * through NodeFactory. AfterSerialize then files each freshly serialized node into LoadedNodes by
 * tile and raises loaded, updated or moved callbacks. Nodes leave through DeleteNode, which
 * NodeData.AfterDelete calls, or through UnloadNode, which CullMapForAOIBounds calls for
 * out-of-bounds nodes. Each of these removes the node from both collections, raises its callback,
 * then hands the node to the pool. Queries search LoadedNodes only, and the camera tile set by
 * OnCameraFocusedWorldTileChange is the origin for ClosestNodeNearCamera.
 */
using System.Collections.Generic;
using static JsonSerializable;
using Core.Utility;

namespace ServerData.Map.Nodes
{
    public class NodeDataManager : SingletonMonoBehaviour<NodeDataManager, DontCreateOnRequest>
    {
        #region Events
        public delegate void NodeDataChangedHandler(INodeData nodeData);
        public delegate void NodeDataMovedHandler(INodeData nodeData, WorldTile oldTile);
        public delegate bool NodeFilter(INodeData node);

        public NodeDataChangedHandler NodeDataLoaded;
        public NodeDataChangedHandler NodeDataUpdated;
        public NodeDataChangedHandler NodeDataDeleted;
        public NodeDataChangedHandler NodeDataUnloaded;
        public NodeDataMovedHandler NodeDataMoved;
        #endregion

        #region Data
        //WorldTile for the left, bottom corner of the camera's bounding box.
        private WorldTile cameraFocusedWorldTile;

        private Stack<WorldTile> UnloadTiles = new Stack<WorldTile>();

        public List<INodeData> SerializedNodes = new List<INodeData>();
        /// <summary>
        /// Keyed by tile, so one tile holds at most one loaded node.
        /// </summary>
        private Dictionary<WorldTile, INodeData> LoadedNodes = new Dictionary<WorldTile, INodeData>();
        #endregion

        #region Load / Unload
        public void SerializeNodes(IStreamSerializer s)
        {
            // NodeFactory picks and spawns the pooled subclass for each entry's node_type.
            if (s.SerializePolymorphicList("nodes", ref SerializedNodes, NodeFactory.SerealizeNode))
            {
                AfterSerialize();
            }
        }

        void AfterSerialize()
        {
            for (int i = 0; i < SerializedNodes.Count; ++i)
            {
                INodeData CurrentNode = SerializedNodes[i];
                // NodeData.Serialize sets IsDirty, so only nodes touched in this pass are
                // processed, and clearing the flag stops repeat events.
                if (CurrentNode.IsDirty)
                {
                    CurrentNode.IsDirty = false;
                    // A node already keyed at its current tile, possibly a different object, is
                    // replaced and reported as updated.
                    if (LoadedNodes.ContainsKey(CurrentNode.Tile))
                    {
                        LoadedNodes[CurrentNode.Tile] = CurrentNode;

                        if (NodeDataUpdated != null)
                        {
                            NodeDataUpdated(CurrentNode);
                        }
                    }
                    else
                    {
                        WorldTile lastTile = CurrentNode.LastTile;
                        INodeData lastNode = null;
                        // Counts as a move only when the node had a real previous tile that
                        // differs from the new one and is still mapped to this same node. For
                        // example, a node that was at (3,4) and now sits at (5,6) loses the (3,4)
                        // key and gains (5,6). A first serialize has a default LastTile and takes
                        // the load branch.
                        if (lastTile != CurrentNode.Tile && lastTile != new WorldTile() && LoadedNodes.TryGetValue(lastTile, out lastNode) && lastNode == CurrentNode)
                        {
                            //NOTE: This is so if the player's can't see it, we won't get flooded by someone else's update:
                            LoadedNodes.Remove(lastTile); 
                            // The new tile is free here, since the update branch above handles an
                            // occupied one.
                            LoadedNodes.Add(CurrentNode.Tile, CurrentNode);
                            if (NodeDataMoved != null)
                            {
                                NodeDataMoved(CurrentNode, lastTile);
                            }
                        }
                        else
                        {
                            // A first sighting, or a node whose old key is gone or now belongs to
                            // another node, is treated as newly loaded.
                            LoadedNodes.Add(CurrentNode.Tile, CurrentNode);

                            if (NodeDataLoaded != null)
                            {
                                NodeDataLoaded(CurrentNode);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handlers receive the node before it is handed to StaticClassPool.Recycle.
        /// </summary>
        public void DeleteNode(INodeData node)
        {
            SerializedNodes.Remove(node);
            LoadedNodes.Remove(node.Tile);

            if (NodeDataDeleted != null)
            {
                NodeDataDeleted(node);
            }

            StaticClassPool.Recycle(node);
        }

        /// <summary>
        /// Works like DeleteNode but raises NodeDataUnloaded. Listeners can tell a node that left
        /// view from one removed from the map.
        /// </summary>
        public void UnloadNode(INodeData node)
        {
            SerializedNodes.Remove(node);
            LoadedNodes.Remove(node.Tile);

            if (NodeDataUnloaded != null)
            {
                NodeDataUnloaded(node);
            }

            StaticClassPool.Recycle(node);
        }
        #endregion

        #region Query
        /// <summary>
        /// A hash lookup by tile that returns null for an empty tile.
        /// </summary>
        public INodeData GetNode(WorldTile worldTile)
        {
            INodeData node;
            if (LoadedNodes.TryGetValue(worldTile, out node))
            {
                return node;
            }

            return null;
        }

        /// <summary>
        /// A linear scan over loaded nodes. It returns the first id match or null.
        /// </summary>
        public INodeData GetNodeByID(int requestedID)
        {
            foreach(var node in LoadedNodes.Values)
            {
                if(node.Id == requestedID)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the closest node that corresponds to the given filter.
        /// </summary>
        public INodeData ClosestNode(WorldTile center, NodeFilter filter)
        {
            // Ties keep the node found first, and no loaded node or no match returns null. A null
            // filter accepts every node.
            INodeData best = null;
            float bestDistance = float.MaxValue;
            foreach (INodeData node in LoadedNodes.Values)
            {
                if (filter == null || filter(node))
                {
                    float curDistance = WorldTile.Distance(center, node.Tile);
                    if (curDistance < bestDistance)
                    {
                        best = node;
                        bestDistance = curDistance;
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Finds the first loaded node that is the same ResourceType as the parameter. This only currently works for ResourceNodes.
        /// </summary>
        public ResourceNode GetNodeByResourceType(ResourceNode.ResourceType type)
        {
            // Scans the loaded nodes in dictionary order and returns the first resource node of
            // that type, or null.
            foreach (INodeData node in LoadedNodes.Values)
            {
                ResourceNode rNode = node as ResourceNode;
                if (rNode != null && rNode.Resource == type)
                    return rNode;
            }
            return null;
        }

        public INodeData ClosestNodeNearCamera(NodeFilter filter)
        {
            return ClosestNode(cameraFocusedWorldTile, filter);
        }
        #endregion

        #region Culling
        public void CullMapForAOIBounds(IntVector4 bounds)
        {
            //Iterate and recycle any objects beyond the bounds. NOTE: We cannot just replace the dictionary because it is observed on.
            foreach (INodeData node in LoadedNodes.Values)
            {
                // Tiles are only collected during the scan, because changing a Dictionary while
                // enumerating it throws.
                if (!node.InBounds(bounds))
                {
                    UnloadTiles.Push(node.Tile);
                }
            }

            //Handle unloading at the end so we don't mess with our iteration above:
            while (UnloadTiles.Count > 0)
            {
                // Each popped tile is unloaded in turn, so NodeDataUnloaded fires once per culled
                // node.
                UnloadNode(LoadedNodes[UnloadTiles.Pop()]);
            }
        }

        public void OnCameraFocusedWorldTileChange(WorldTile newLeftBoundTile)
        {
            // Stores the tile one step right and up of the given corner. For example, corner
            // (10,20) gives (11,21), the point ClosestNodeNearCamera measures from.
            cameraFocusedWorldTile = new WorldTile(newLeftBoundTile.x + 1, newLeftBoundTile.y + 1);
        }
        #endregion
    }
}
