using Core.Utility.GameEvents;
using Map.Input;
using Map.Tiles.Objects;
using ServerData.GameData;
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;
using UnityEngine;

namespace Map.Nodes
{
    public partial class NodeObjectFactory
    {
        /// <summary>
        /// The objects that show one node: its icon, which carries a MapTileNodeObject, and its base
        /// in the world. Either may be missing when the node's kind has no prefab for it.
        /// </summary>
        public partial class TileVisibleObject
        {
            /// <summary>
            /// Places the icon and the base on the centre of the node's tile and hands them the tile
            /// data.
            /// </summary>
            public void Show(TileData tileData)
            {
                WorldTile tile = tileData.Node.Tile;
                Vector3 position = tile.ToWorldPositionCentered();

                if (uiObject != null)
                {
                    uiObject.transform.position = position;
                    MapTileNodeObject nodeObject = uiObject.GetComponent<MapTileNodeObject>();
                    nodeObject.SetTileData(tileData);
                    nodeObject.Show();
                }

                if (worldObject != null)
                {
                    worldObject.transform.position = position;
                    worldObject.Init(tile);
                    worldObject.SetTileData(tileData);
                }
            }

            public void SetTileData(TileData tileData)
            {
                if (uiObject != null)
                {
                    uiObject.GetComponent<MapTileNodeObject>().SetTileData(tileData);
                }

                if (worldObject != null)
                {
                    worldObject.SetTileData(tileData);
                }
            }

            /// <summary>
            /// Selects the node's icon as a touch on it would.
            /// </summary>
            public void Select()
            {
                GameEventManager.Raise(new MapTouchedEvent(uiObject.GetComponent<MapTileNodeObject>()));
            }

            /// <summary>
            /// Takes the node off the map and returns this object to its pool.
            /// </summary>
            public void Hide()
            {
                Recycle();
            }

            /// <summary>
            /// The icon hides itself into the HidePool; the base drops its squad and flags and goes
            /// back there too.
            /// </summary>
            public override void OnRecycle()
            {
                if (uiObject != null)
                {
                    uiObject.GetComponent<MapTileNodeObject>().Hide();
                    uiObject = null;
                }

                if (worldObject != null)
                {
                    worldObject.ClearAll();
                    HidePool.instance.Recycle(worldObject.gameObject);
                    worldObject = null;
                }
            }
        }

        /// <summary>
        /// Takes the icon and base for the node's kind from the HidePool; Show then places them.
        /// </summary>
        public TileVisibleObject InstanceNode(INodeData node)
        {
            GameObject iconPrefab = null;
            PlayerBase basePrefab = null;

            switch (node.NodeType)
            {
                case NodeType.Resource:
                    iconPrefab = ResourceIconPrefab;
                    basePrefab = GetResourceBase(((ResourceNode)node).Resource);
                    break;
                case NodeType.Landmark:
                    iconPrefab = LandmarkIconPrefab;
                    basePrefab = landmarkBasePrefabs.GetBase(((LandmarkNode)node).Landmark);
                    break;
                case NodeType.Mission:
                    // Only clear-walker missions have their own look; the other kinds use the
                    // supply run's.
                    MissionDescription mission = ((MissionNode)node).MissionDescription;
                    if (mission != null && mission.Mission == MissionType.ClearWalkers)
                    {
                        iconPrefab = ClearWalkerMissionIconPrefab;
                        basePrefab = baseClearWalkerMissionPrefab;
                    }
                    else
                    {
                        iconPrefab = SupplyRunMissionIconPrefab;
                        basePrefab = baseSupplyRunMissionPrefab;
                    }
                    break;
                case NodeType.InfestedCache:
                    // The data names no vehicle, so the cache id picks one; a cache keeps its look.
                    iconPrefab = InfestedCacheIconPrefab;
                    basePrefab = ((InfestedCacheNode)node).InfestedCacheId % 2 == 0 ? baseInfestedHummer : baseInfestedTruck;
                    break;
                case NodeType.Character:
                    // Levels count from 1, the level configs from 0.
                    BaseConfig.LevelConfig config = GetBaseConfig(node.AppearanceId, Mathf.Max(node.Level - 1, 0));
                    if (config != null)
                    {
                        iconPrefab = config.IconPrefab;
                        basePrefab = config.BasePrefab;
                    }
                    break;
            }

            TileVisibleObject visibleObject = ClassPool<TileVisibleObject>.Spawn();
            if (iconPrefab != null)
            {
                visibleObject.uiObject = HidePool.instance.Spawn(iconPrefab);
            }
            if (basePrefab != null)
            {
                visibleObject.worldObject = HidePool.instance.Spawn(basePrefab.gameObject).GetComponent<PlayerBase>();
            }
            return visibleObject;
        }

        private PlayerBase GetResourceBase(ResourceNode.ResourceType resourceType)
        {
            switch (resourceType)
            {
                case ResourceNode.ResourceType.Food:
                    return baseFoodPrefab;
                case ResourceNode.ResourceType.Lumber:
                    return baseLumberPrefab;
                case ResourceNode.ResourceType.Salvage:
                    return baseSalvagePrefab;
                case ResourceNode.ResourceType.Fuel:
                    return baseFuelPrefab;
            }
            return null;
        }
    }
}
