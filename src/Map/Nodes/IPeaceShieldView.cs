/*
 * View contract that receives the Timestamp that protection lasts until.
 */
using UnityEngine;

namespace Map.Nodes
{
	public interface IPeaceShieldView
	{
		void SetProtectedUntil(Timestamp protectedUntil);
	}
}
