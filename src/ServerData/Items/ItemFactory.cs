/*
 * Builds an empty Item subclass from a raw dictionary's type value for Inventory's polymorphic
 * list, covering the same seven types as ItemArchetype.Factory.
 */
using System.Collections.Generic;

namespace ServerData.Items
{
	public static class ItemFactory
	{
		public static Item CreateItem( IDictionary<string, object> dict )
		{
			Item item = null;

			object typeObject;
			// A missing type key or an unlisted type yields null.
			if (dict.TryGetValue("type", out typeObject))
			{
				// Enum.ToObject converts the raw value into ItemType before the switch.
				ItemType type = (ItemType)System.Enum.ToObject(typeof(ItemType), typeObject);
				
				switch (type)
				{
				case ItemType.Manual:
					item = new Manual();
					break;
				case ItemType.TimerSpeedup:
					item = new TimerSpeedup();
					break;
				case ItemType.MarchSpeedBoost:
					item = new MarchSpeedBoost();
					break;
				case ItemType.RaidingPartyRecall:
					item = new RaidingPartyRecall();
					break;
				case ItemType.Teleport:
					item = new Teleport();
					break;
				case ItemType.ResourceCrate:
					item = new ResourceCrate();
					break;
				case ItemType.PeaceShield:
					item = new PeaceShield();
					break;
				}
			}
			return item;
		}
	}
}
