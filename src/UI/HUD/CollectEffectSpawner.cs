/*
 * Turns reward events into collect effects while this component is enabled. Resource rewards fly
 * to the target for their resource type, with a count clamped to 1..10. Other rewards fly to the
 * inventory target, one object per unit. The factory builds the objects, the controller animates
 * them, and on arrival the target plays its animation and the object returns to the pool.
 */
namespace UI.HUD 
{
	using System.Collections.Generic;
	using Core.Utility.GameEvents;
	using ServerData;
	using UnityEngine;

	public class CollectEffectSpawner : MonoBehaviour 
	{
		public CollectEffectController Controller;
		public CollectEffectFactory EffectFactory;

		public CollectEffectTarget FoodTarget;
		public CollectEffectTarget FuelTarget;
		public CollectEffectTarget SalvageTarget;
		public CollectEffectTarget LumberTarget;
		public CollectEffectTarget AmmoTarget;
		public CollectEffectTarget InventoryTarget;
		/// <summary>
		/// Upper limit on objects spawned per resource reward.
		/// </summary>
		private int MaxSpawns = 10;

		public Transform MailBoxSpawnLocation;
		public Transform InventorySpawnLocation;
		public Transform ObjectiveSpawnLocation;
		public Transform ResourceProductionSpawnLocation;

		private void OnEnable()
		{
			// These registrations are undone in OnDisable, so a disabled spawner ignores reward
			// events.
			GameEventManager.AddListener<SpawnCollectEffectAtPositionEvent>(OnSpawnResourceRewardsAtPoint);
			GameEventManager.AddListener<SpawnCollectEffectAtLocationEvent>(OnSpawnResourceRewardsAtLocation);
		}

		private void OnDisable()
		{
			GameEventManager.RemoveListener<SpawnCollectEffectAtLocationEvent>(OnSpawnResourceRewardsAtLocation);
			GameEventManager.RemoveListener<SpawnCollectEffectAtPositionEvent>(OnSpawnResourceRewardsAtPoint);
		}

		public void OnSpawnResourceRewardsAtPoint(SpawnCollectEffectAtPositionEvent spawnCollectEvent)
		{
			SpawnResourceRewards(spawnCollectEvent.Rewards, spawnCollectEvent.Position);
		}

		public void OnSpawnResourceRewardsAtLocation(SpawnCollectEffectAtLocationEvent spawnCollectEvent)
		{
			SpawnResourceRewards(spawnCollectEvent.Rewards, GetSpawnLocationPosition(spawnCollectEvent.SpawnPoint));
		}

		public void SpawnResourceRewards(Reward[] rewards, Vector3 position) 
		{
			for (int i = 0; i < rewards.Length; i++)
			{
				if (rewards[i].type == Reward.Type.RESOURCES)
				{
					// One object per 10 units, rounded up, then clamped. A quantity of 25 gives 3,
					// 0 gives 1, and 500 gives 10.
					int spawnCount = Mathf.Clamp(Mathf.CeilToInt(rewards[i].Quantity / 10f), 1, MaxSpawns); 
					ResourceDescription.Type resourceType = ResourceAtlasUtility.GetResourceTypeFromSymbol(rewards[i].Symbol);
					SpawnEffect(GetResourceTarget(resourceType), rewards[i].icon, ResourceAtlasUtility.GetResourceColor(resourceType), spawnCount, position);
				}
				else
				{
					// Non-resource rewards use Quantity directly with no clamp; a quantity of 0
					// spawns nothing.
					SpawnEffect(InventoryTarget, rewards[i].icon, Color.white, rewards[i].Quantity, position);
				}
			}
		}


		public void SpawnEffect(CollectEffectTarget target, ImageRef icon, Color color, int resourceCount, Vector3 position)
		{
			// Skips rewards whose resource type maps to no target, and skips targets hidden in the
			// hierarchy.
			if (target != null && target.gameObject.activeInHierarchy)
			{
				// Inventory rewards take their icons from the consumable atlas, the rest from the
				// resource atlas.
				List<CollectEffect> effects = target == InventoryTarget
					? EffectFactory.CreateInventoryEffectObject(resourceCount, icon, color, position)
					: EffectFactory.CreateResourceEffectObject(resourceCount, icon, color, position);
				Controller.ShowCollectEffects(effects, target, CollectEffectFinished);
			}
		}

		/// <summary>
		/// The target animation plays first, then the object returns to the pool.
		/// </summary>
		public void CollectEffectFinished(CollectEffect collectObject, CollectEffectTarget collectTarget)
		{
			collectTarget.CollectObject(collectObject);
			EffectFactory.Recycle(collectObject);
		}

		private CollectEffectTarget GetResourceTarget(ResourceDescription.Type resourceType)
		{
			switch (resourceType)
			{
			case ResourceDescription.Type.Food:
				return FoodTarget;
			case ResourceDescription.Type.Fuel:
				return FuelTarget;
			case ResourceDescription.Type.Lumber:
				return LumberTarget;
			case ResourceDescription.Type.Salvage:
				return SalvageTarget;
			case ResourceDescription.Type.Ammo:
				return AmmoTarget;
			}
			// Any other resource type yields null, which SpawnEffect then ignores.
			return null;
		}

		private Vector3 GetSpawnLocationPosition(CollectSpawnLocation location)
		{
			switch (location)
			{
				case CollectSpawnLocation.INVENTORY:
					return InventorySpawnLocation.position;
				case CollectSpawnLocation.MAILBOX:
					return MailBoxSpawnLocation.position;
				case CollectSpawnLocation.OBJECTIVES:
					return ObjectiveSpawnLocation.position;
				case CollectSpawnLocation.RESOURCE_PRODUCTION:
					return ResourceProductionSpawnLocation.position;
			}

			// Any location not listed falls back to the world origin.
			return Vector3.zero;
		}
	}
}
