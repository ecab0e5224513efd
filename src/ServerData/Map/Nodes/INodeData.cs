/*
 * Declares map node and mission kinds and the contract for a world-map node: identity, type,
 * level, current and last tile, bounds and march-distance checks, and scoutability.
 */
using Core.Utility;
using static JsonSerializable;

namespace ServerData.Map.Nodes
{
    public enum NodeType
    {
        /// <summary>
        /// Invalid is 0, so default(NodeType) and any unset field read as Invalid.
        /// </summary>
        Invalid,
        Image,
        Resource,
        Character,
        Landmark,
        Mission,
        InfestedCache
    }

    public enum MissionType {
        SupplyRun,
        DistressCall,
        ClearWalkers,
        /// <summary>
        /// Invalid is pinned to 999, which keeps it apart from the real missions numbered 0 to 2.
        /// </summary>
        Invalid = 999
    }

	public interface INodeData : IDeletable, ISerializable, ISerializeIdentifiable, IStaticClassPoolObject
    {
        bool IsDirty { get; set; }
        int Id { get; }
        NodeType NodeType { get; }
        int AppearanceId { get; }
        int Level { get; }
        WorldTile Tile { get; }
        WorldTile LastTile { get; }
        bool InBounds(IntVector4 bounds);
        float MarchDistanceToNode(WorldTile other);
        float MarchDistanceToNode(INodeData other);
        bool IsScoutable();
        UnityEngine.GameObject LocationInd { get; }
    }
}
