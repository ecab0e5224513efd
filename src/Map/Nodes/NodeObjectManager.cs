/*
 * Mirrors TileDataManager's events into a map from world tile to the visible node object on that
 * tile. Objects are created through NodeFactory when tile data becomes visible and dropped when it
 * is hidden, unloaded or moved. Handlers are attached in OnEnable and detached in OnDisable, so
 * re-enabling the component does not attach them twice. Selection and data updates reach only
 * tiles that currently have an object.
 */
using System.Collections.Generic;
using ServerData.Map.Tiles;
using UnityEngine;

namespace Map.Nodes
{
    public class NodeObjectManager : MonoBehaviour
    {
        public TileDataManager TileDataManager;
        public NodeObjectFactory NodeFactory;
        public Dictionary<WorldTile, NodeObjectFactory.TileVisibleObject> VisibleNodeObjects = new Dictionary<WorldTile, NodeObjectFactory.TileVisibleObject>();
        /// <summary>
        /// Set by the most recently awakened instance.
        /// </summary>
        public static NodeObjectManager instance;

        private void Awake()
        {
            instance = this;
            // Reserves 1500 pooled TileData objects up front.
            ClassPool<TileData>.Preallocate(1500);
        }

        private void OnEnable()
        {
            TileDataManager.TileDataVisible += OnObjectVisible;
            TileDataManager.TileDataUpdated += OnNodeDataUpdated;
            TileDataManager.TileDataHidden += OnObjectHidden;
            TileDataManager.TileDataUnloaded += OnObjectUnloaded;
            TileDataManager.TileDataMoved += OnObjectMoved;
        }

        private void OnDisable()
        {
            TileDataManager.TileDataVisible -= OnObjectVisible;
            TileDataManager.TileDataUpdated -= OnNodeDataUpdated;
            TileDataManager.TileDataHidden -= OnObjectHidden;
            TileDataManager.TileDataUnloaded -= OnObjectUnloaded;
            TileDataManager.TileDataMoved -= OnObjectMoved;
        }

        public bool TrySelectNode(WorldTile tile)
        {
            NodeObjectFactory.TileVisibleObject node;
            if (VisibleNodeObjects.TryGetValue(tile, out node))
            {
                // Returns false without side effects when the tile has no visible object.
                node.Select();

                return true;
            }

            return false;
        }

        private void OnNodeDataUpdated(TileData updatedNode)
        {
            NodeObjectFactory.TileVisibleObject visibleNode;
            if (VisibleNodeObjects.TryGetValue(updatedNode.Node.Tile, out visibleNode))
            {
                visibleNode.SetTileData(updatedNode);
            }
        }

        private void OnObjectVisible(TileData loadedNode)
        {
            // Any object already on the tile is recycled first; without this, Dictionary.Add would
            // throw on the duplicate tile key.
            RemoveObject(loadedNode);

            var newObject = NodeFactory.InstanceNode(loadedNode.Node);
            VisibleNodeObjects.Add(loadedNode.Node.Tile, newObject);

            newObject.Show(loadedNode);
        }

        private void OnObjectHidden(TileData hiddenNode)
        {
            // Hidden data has its object recycled, whereas unloaded data has its object's Hide
            // called instead.
            RemoveObject(hiddenNode);
        }

        private void OnObjectUnloaded(TileData unloadedNode)
        {
            NodeObjectFactory.TileVisibleObject visibleNode;
            if (VisibleNodeObjects.TryGetValue(unloadedNode.Node.Tile, out visibleNode))
            {
                VisibleNodeObjects.Remove(unloadedNode.Node.Tile);
                visibleNode.Hide();
            }
        }

        private void OnObjectMoved(TileData movedNode, WorldTile oldTile)
        {
            NodeObjectFactory.TileVisibleObject visibleNode;
            // The old object is found by oldTile and hidden, then OnObjectVisible builds a new one
            // keyed by the data's current tile.
            if (VisibleNodeObjects.TryGetValue(oldTile, out visibleNode))
            {
                VisibleNodeObjects.Remove(oldTile);
                visibleNode.Hide();
            }

            OnObjectVisible(movedNode);
        }

        private void RemoveObject(TileData unloadedNode)
        {
            NodeObjectFactory.TileVisibleObject visibleNode;
            if (VisibleNodeObjects.TryGetValue(unloadedNode.Node.Tile, out visibleNode))
            {
                VisibleNodeObjects.Remove(unloadedNode.Node.Tile);
                visibleNode.Recycle();
            }
        }
    }
}
