/*
 * View contract that receives a new raid counter value to display.
 */
using UnityEngine;

namespace Map.Nodes
{
	public interface IRaidingPartiesView
	{
		void SetRaidCounter(int newValue);
	}
}
