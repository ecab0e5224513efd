/*
 * Handles the go-to for a raiding-party scout by raising a GameViewEvent whose filter accepts
 * scoutable nodes of the wanted type that are not on the player's or a guildmate's tile.
 */
using UnityEngine;
using UnityEngine.Events;
using Core.Utility.GameEvents;
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;

public class RaidingPartyScoutGoToParams : GoToParams
{
	/// <summary>
	/// Read from the "node" key. NodeType.Invalid means any node type.
	/// </summary>
	public NodeType _targetNodeType;
	private readonly GameViewEvent _GameViewEvent;

	public RaidingPartyScoutGoToParams()
	{
		_GameViewEvent = new GameViewEvent(ScoutingNodeFilter);
	}

	public override void Serialize(JsonSerializable.IStreamSerializer s)
	{
		base.Serialize(s);
		s.SerializeEnum("node", ref this._targetNodeType);
	}

	public override UnityAction GetGotoAction()
	{
		return FindClosestNode;
	}

	private void FindClosestNode()
	{
		GameEventManager.Raise(_GameViewEvent);
	}

	private bool ScoutingNodeFilter(INodeData node)
	{
		if (_targetNodeType != NodeType.Invalid &&
			node.NodeType != _targetNodeType)
		{
			//  this is a type of node we don't care about
			return false;
		}

		// Nodes whose tile has no tile data are rejected.
		TileData tile = TileDataManager.instance.GetTileData(node.Tile);

		if (tile == null)
		{
			return false;
		}
		// Unlike the attack filter, the tile does not have to be occupied; the node only has to be
		// scoutable.
		return node.IsScoutable() && !tile.IsOccupiedByPlayer && !tile.IsOccupiedByGuildmate;
	}
}
