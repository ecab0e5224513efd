/*
 * View contract through which an infested cache node's level is displayed.
 */
using UnityEngine;

namespace Map.Nodes
{
	public interface IInfestedCacheNodeView
	{ 
		void SetLevel(int level);
	}
}
