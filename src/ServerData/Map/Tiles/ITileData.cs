/*
 * Declares what one world tile holds: a node, an occupying character and its raiding parties.
 */
using ServerData.Map.Characters;
using ServerData.Map.Nodes;
using ServerData.Map.RaidingParties;

namespace ServerData.Map.Tiles
{
    public interface ITileData
    {
        INodeData Node { get; }
        CharacterData OccupyingCharacter { get; }
        RaidingPartyCollection RaidingParties { get; }
    }
}
