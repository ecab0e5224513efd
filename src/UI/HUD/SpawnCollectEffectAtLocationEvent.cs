/*
 * Carries rewards together with a named spawn point. The spawner resolves that point to one of its
 * configured transforms.
 */
namespace UI.HUD
{   
	using Core.Utility.GameEvents;
	using ServerData;
	using UnityEngine;

	public class SpawnCollectEffectAtLocationEvent : GameEvent
	{
		public Reward[] Rewards;
		public CollectSpawnLocation SpawnPoint;

		public SpawnCollectEffectAtLocationEvent (Reward[] rewards, CollectSpawnLocation spawnPoint)
		{
			Rewards = rewards;
			SpawnPoint = spawnPoint;
		}
	}
}
