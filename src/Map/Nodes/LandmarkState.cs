/*
 * Four states a landmark can be in: open, infested, contested or occupied.
 */
using UnityEngine;

namespace Map.Nodes
{
	public enum LandmarkState
	{
		OPEN,
		INFESTED,
		CONTESTED,
		OCCUPIED
	}
}
