/*
 * View contract that shows a landmark's name and its current LandmarkState.
 */
using UnityEngine;

namespace Map.Nodes
{
	public interface ILandmarkView
	{
		void SetName(string name);
		void SetState(LandmarkState newState);
	}
}
