/*
 * View contract through which a mission node's level is displayed.
 */
using UnityEngine;

namespace Map.Nodes
{
	public interface IMissionNodeView
	{
		void SetLevel(int level);
	}
}
