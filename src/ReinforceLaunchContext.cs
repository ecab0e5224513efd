using System;
using System.Collections.Generic;
using ServerData.Map.Nodes;

/// <summary>
/// Sends the party chosen in the node panel to reinforce a node that has a free reinforcement
/// slot.
/// </summary>
public class ReinforceLaunchContext : IPartyLaunchContext
{
	private readonly INodeData _node;
	private readonly ServerData.ReinforcementSlots _slots;

	/// <summary>
	/// The slots object may still be empty here; it is read only at Launch, by which time the
	/// reinforcement_slots reply has usually filled it.
	/// </summary>
	public ReinforceLaunchContext(INodeData node, ServerData.ReinforcementSlots slots)
	{
		_node = node;
		_slots = slots;
	}

	/// <summary>
	/// Each reinforcing party takes one of the node's slots, so with no free slot the party is
	/// refused before anything is sent.
	/// </summary>
	public void Launch(IList<int> survivorIds, int councilId, Action afterLaunch)
	{
		if (_slots.available <= 0)
		{
			ConfirmationPopupPanel.Build()
				.Title("No Room")
				.Message(string.Format("All {0} reinforcement slots at this location are taken.", _slots.total))
				.ConfirmText("Okay")
				.UseBigConfirm(true)
				.Show();
			return;
		}

		RaidingPartyMessages.LaunchReinforce(_node.Id, survivorIds, councilId,
			(response) =>
			{
				afterLaunch();
			}, ErrorPanel.DoStandardError
		);
	}
}
