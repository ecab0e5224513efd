/*
 * View contract that displays a PlayerAlliance value for a map node.
 */
using UnityEngine;

namespace Map.Nodes
{
	public interface IAllianceView
	{
		void SetAlliance(PlayerAlliance alliance);
	}
}
