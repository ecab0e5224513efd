/*
 * Handles the go-to for a completed scavenge party by raising a GameViewEvent whose filter accepts
 * resource nodes that still hold resources, limited to one resource type if one was given.
 */
using UnityEngine;
using UnityEngine.Events;
using Core.Utility.GameEvents;
using ServerData.Map.Nodes;

public class ScavengePartyCompleteGoToParams : GoToParams
{
	private ResourceNode.ResourceType _targetResourceType;

	private readonly GameViewEvent _GameViewEvent;

	public ScavengePartyCompleteGoToParams()
	{
		_GameViewEvent = new GameViewEvent(ResourceNodeFilter);
	}

	public override void Serialize(JsonSerializable.IStreamSerializer s)
	{
		base.Serialize(s);
		s.SerializeEnum("node_resource", ref this._targetResourceType);
	}

	public override UnityAction GetGotoAction()
	{
		return FindClosestNode;
	}

	private void FindClosestNode()
	{
		GameEventManager.Raise(_GameViewEvent);
	}

	private bool ResourceNodeFilter(INodeData node)
	{
		// Only Resource nodes pass, and the cast below relies on each of them being a
		// ResourceNode.
		if (node.NodeType != NodeType.Resource)
		{
			return false;
		}

		var resourceNode = node as ResourceNode;

		// ResourceType.Invalid accepts any resource; otherwise the type must match. In both cases
		// Value must be above zero, so an empty node is skipped.
		if (_targetResourceType == ResourceNode.ResourceType.Invalid)
		{
			return resourceNode.Value > 0;
		}
		else
		{
			return resourceNode.Resource == _targetResourceType && resourceNode.Value > 0; 

		}
	}
}
