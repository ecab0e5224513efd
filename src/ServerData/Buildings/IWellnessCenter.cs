/*
 * Wellness contract: opens its UI and reports its rate, its per-second rate, a resource reduction
 * and a resource multiplier.
 */
using ServerData.Buildings;
using UnityEngine;

namespace ServerData.Buildings
{
	public interface IWellnessCenter
	{
		void OpenUI();
		int WellnessRate { get; }
		float WellnessRatePerSecond { get; }
		int ResourceReduction { get; }
		float ResourceMultiplier { get; }
	}
}
