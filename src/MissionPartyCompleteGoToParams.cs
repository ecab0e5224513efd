/*
 * Handles the go-to for a completed mission party by raising a GameViewEvent whose filter selects
 * mission nodes by level and, if one was given, by mission type. The mission type and level come
 * from Serialize before the action runs.
 */
using UnityEngine;
using UnityEngine.Events;
using Core.Utility.GameEvents;
using ServerData.Map.Nodes;

public class MissionPartyCompleteGoToParams : GoToParams
{
	public int level;

	private MissionType _targetMissionType;

	private readonly GameViewEvent _GameViewEvent;

	public MissionPartyCompleteGoToParams()
	{
		// The filter delegate is bound once here, and each raise of the event carries this same
		// filter with the current field values.
		_GameViewEvent = new GameViewEvent(MissionNodeFilter);
	}

	public override void Serialize(JsonSerializable.IStreamSerializer s)
	{
		base.Serialize(s);
		s.SerializeEnum("mission_type", ref this._targetMissionType);
		s.Serialize("level", ref this.level);
	}

	public override UnityAction GetGotoAction()
	{
		return FindClosestNode;
	}

	private void FindClosestNode()
	{
		GameEventManager.Raise(_GameViewEvent);
	}

	private bool MissionNodeFilter(INodeData node)
	{
		//  if we didn't specify a mission type, then any node of that level will work
		bool noMissionType = _targetMissionType == MissionType.Invalid;

		if (noMissionType)
		{
			return node.NodeType == NodeType.Mission && node.Level == level;
		}
		else
		{
			int currentProgress = Character.Instance.MissionProgresses.ProgressForType(_targetMissionType);
			int minLevel = level;
			// This works out to max(currentProgress, level). E.g. with level 3 and progress 7 the
			// range is 3..7, and with progress 1 it shrinks to exactly level 3.
			int maxLevel = Mathf.Clamp (currentProgress, level, Mathf.Max (currentProgress, level));

			return node.NodeType == NodeType.Mission && node.Level >= minLevel && node.Level <= maxLevel;
		}
	}
}
