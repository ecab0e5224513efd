using Core.Utility;
using TalreRia;
using static JsonSerializable;

namespace ServerData.Map.Nodes
{
	public abstract partial class NodeData : IDeletable, IStaticClassPoolObject, INodeData
    {
        private int id;
        /// <summary>
        /// This is the unique id of the node.
        /// </summary>
        public int Id { get { return id; } private set { id = value; } }

        private NodeType nodeType;
        /// <summary>
        /// This describes the type of node that this object is mapping.
        /// </summary>
        public NodeType NodeType { get { return nodeType; } private set { nodeType = value; } }

        private int appearanceId;
        /// <summary>
        /// This is the id of the appearance description for the node (currently a tile in the Tileset).
        /// </summary>
        public int AppearanceId { get { return appearanceId; } private set { appearanceId = value; } }

        private int level;
        /// <summary>
        /// This describes the level of the node, the power of the node so to speak.
        /// </summary>
        public int Level { get { return level; } private set { level = value; } }

        public bool IsScoutable()
        {
            switch (nodeType)
            {
                   case NodeType.Resource:	
			case NodeType.Character:
			case NodeType.Landmark:
                return true;
            case NodeType.InfestedCache:
                return true;

            }
            return false;
        }

        private WorldTile tile;
        public WorldTile Tile { get { return tile; } private set { tile = value; } }
        private WorldTile lastTile;
        public WorldTile LastTile { get { return lastTile; } }
        public bool InBounds(IntVector4 bounds)
        {
            return Tile.InBounds(bounds);
        }

        #region Traversal
        public float MarchDistanceToNode(WorldTile other)
        {
            return WorldTile.Distance(Tile, other) * ConfigFromServer.Instance.tile_traversal_speed_coefficient;
        }

        public float MarchDistanceToNode(INodeData other)
        {
            return MarchDistanceToNode(other.Tile);
        }
        #endregion

        #region ISerializable

        public long SerializationID
        {
            get { return Id; }
        }

        public virtual void Serialize(IStreamSerializer s)
        {
            s.Serialize("id", ref id);
            s.SerializeEnum("node_type", ref nodeType);
            s.Serialize("appearance", ref appearanceId);
            s.Serialize("level", ref level);

            // Keeps the previous tile so the manager can tell a move from a new load.
            lastTile = tile;
            s.SerializeInline("tile", ref tile);

            // Every deserialize marks the node for the manager's next AfterSerialize pass.
            IsDirty = true;
        }

        #endregion

        #region IDeletable
        public bool IsDirty
        {
            get;
            set;
        }

        public void AfterDelete()
        {
            NodeDataManager.instance.DeleteNode(this);
        }
        #endregion

        /// <summary>
        /// Pooled nodes are returned here; both tiles go back to default so a reused node does not
        /// look like a move.
        /// </summary>
        public virtual void OnRecycle()
        {
            Id = 0;
            AppearanceId = 0;
            NodeType = NodeType.Invalid;
            Level = 0;

            tile = default(WorldTile);
            lastTile = default(WorldTile);
        }
    }
}
