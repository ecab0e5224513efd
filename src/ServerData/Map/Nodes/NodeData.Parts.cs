using Map.Nodes;
using Map.Tiles.Objects;
using UnityEngine;

namespace ServerData.Map.Nodes
{
	public abstract partial class NodeData
    {
        /// <summary>
        /// The location indicator of the object that shows this node on the map, or null while no
        /// object shows it.
        /// </summary>
        public GameObject LocationInd
        {
            get
            {
                NodeObjectFactory.TileVisibleObject visibleObject;
                if (NodeObjectManager.instance.VisibleNodeObjects.TryGetValue(Tile, out visibleObject) && visibleObject.uiObject != null)
                {
                    return visibleObject.uiObject.GetComponent<MapTileNodeObject>().LocationInd;
                }
                return null;
            }
        }
    }
}
