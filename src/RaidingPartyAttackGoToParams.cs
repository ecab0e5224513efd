/*
 * Handles the go-to for a raiding-party attack by raising a GameViewEvent whose filter accepts
 * nodes of the wanted type on tiles held by someone other than the player or a guildmate.
 */
using UnityEngine;
using UnityEngine.Events;
using Core.Utility.GameEvents;
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;

public class RaidingPartyAttackGoToParams : GoToParams
{
	private NodeType _targetNodeType;

	private readonly GameViewEvent _GameViewEvent;

	public RaidingPartyAttackGoToParams()
	{
		_GameViewEvent = new GameViewEvent(CharacterNodeFilter);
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

	private bool CharacterNodeFilter(INodeData node)
	{
		// NodeType.Invalid acts as a wildcard, so any node type passes this check.
		if (_targetNodeType != NodeType.Invalid &&
			node.NodeType != _targetNodeType)
		{
			return false;
		}

		// Nodes whose tile has no tile data are rejected.
		TileData tile = TileDataManager.instance.GetTileData(node.Tile);

		if (tile == null)
		{
			return false;
		}

		// The tile must be occupied, and not by the player or a guildmate.
		return tile.IsOccupied && !tile.IsOccupiedByPlayer && !tile.IsOccupiedByGuildmate;
	}
}
