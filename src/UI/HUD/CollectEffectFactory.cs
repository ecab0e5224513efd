/*
 * Spawns pooled collect sprites, using the icon atlas for resources and the consumable atlas for
 * inventory items. Each object is scattered at random inside a disc of CenterOffset around the
 * given position.
 */
namespace UI.HUD
{
	using System.Collections.Generic;
	using UnityEngine;

	public class CollectEffectFactory : MonoBehaviour
	{
		public CollectEffect CollectPrefab;

		public SpriteAtlasInfo IconAtlas;
		public SpriteAtlasInfo ConsumableAtlas;

		public float CenterOffset = 75f;

		public List<CollectEffect> CreateResourceEffectObject(int count, ImageRef icon, Color color, Vector3 position)
		{
			return CreateEffectObjects(IconAtlas, count, icon, color, position);
		}

		public List<CollectEffect> CreateInventoryEffectObject(int count, ImageRef icon, Color color, Vector3 position)
		{
			return CreateEffectObjects(ConsumableAtlas, count, icon, color, position);
		}

		public void Recycle(CollectEffect effect)
		{
			DisablePool.instance.Recycle(effect.gameObject);
		}

		private List<CollectEffect> CreateEffectObjects(SpriteAtlasInfo atlas, int count, ImageRef icon, Color color, Vector3 position)
		{
			List<CollectEffect> collectedResources = new List<CollectEffect>();
			// The sprite is looked up once and shared by every spawned object.
			Sprite sprite = atlas.Find(icon.file);
			for (int i = 0; i < count; i++)
			{
				CollectEffect resourceObject = DisablePool.instance.Spawn(CollectPrefab.gameObject).GetComponent<CollectEffect>();
				// A point inside the unit circle scaled by a second random value and by
				// CenterOffset (75 by default) lands within 75 units, weighted toward the center.
				// The z offset is 0.
				resourceObject.Position = position + (Vector3)(Random.insideUnitCircle * Random.value * CenterOffset);
				resourceObject.SetSprite(sprite, color);

				collectedResources.Add(resourceObject);
			}
			return collectedResources;
		}
	}
}
