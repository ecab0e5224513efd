/*
 * View contract that displays which OccupiedForce, if any, holds a node.
 */
using UnityEngine;

namespace Map.Nodes
{
	public interface IOccupiedForceView
	{
		void SetState(OccupiedForce state);
	}
}
