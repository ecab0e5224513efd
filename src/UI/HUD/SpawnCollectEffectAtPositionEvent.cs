/*
 * Carries rewards together with an explicit world position, which the spawner uses as the spawn
 * origin as is.
 */
namespace UI.HUD
{
	using Core.Utility.GameEvents;
	using ServerData;
	using UnityEngine;

	public class SpawnCollectEffectAtPositionEvent : GameEvent
	{
		public Reward[] Rewards;
		public Vector3 Position; 

		public SpawnCollectEffectAtPositionEvent(Reward[] rewards, Vector3 position)
		{
			Rewards = rewards;
			Position = position;
		}
	}
}
