using System;
using System.Collections.Generic;
using ServerData.Map.Nodes;

/// <summary>
/// Launches a raid on a node with the party chosen in the node panel.
/// </summary>
public class RaidLaunchContext : IPartyLaunchContext
{
	private readonly INodeData _node;

	public RaidLaunchContext(INodeData node)
	{
		_node = node;
	}

	/// <summary>
	/// afterLaunch runs only when the server accepts the raid; on an error the standard error popup
	/// shows and the caller stays as it is.
	/// </summary>
	public void Launch(IList<int> survivorIds, int councilId, Action afterLaunch)
	{
		RaidingPartyMessages.LaunchRaid(_node.Id, survivorIds, councilId,
			(response) =>
			{
				afterLaunch();
			}, ErrorPanel.DoStandardError
		);
	}
}
