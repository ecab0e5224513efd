/*
 * Declares the read-only data a node panel shows: title, target name, level, node type, tile,
 * rewards, and whether the node is home, scoutable, attackable, reinforceable or scavengeable.
 */
using System.Collections.Generic;
using ServerData;
using ServerData.Map.Nodes;

namespace UI.Nodes
{
    public interface INodePanelViewModel
    {
        string Title { get; }
        string TargetName { get; }
        bool IsHome { get; }
        bool IsScoutable { get; }
        bool IsAttackable { get; }
        bool IsReinforceable { get; }
        bool IsScavengeable { get; }
        bool HasRewards { get; }
        int Level { get; }
        List<Reward> Rewards { get; }
        NodeType NodeType { get; }
        WorldTile Tile { get; }
    }
}
