/*
 * Holds the player's amounts of the five stockpiled resources and raises ResourceChanged for each
 * one whose value a Serialize changes. GetResource maps a resource type to its field and gives
 * fixed answers for the types with no field.
 */
using System;
using static JsonSerializable;

namespace ServerData.ResourceStockpile
{
	public class ResourceStockpile : ISerializable, IResourceStockpile
	{
		private int Salvage;
		private int Fuel;
		private int Food;
		private int Lumber;
		private int Ammo;

		public event ResourceChangedHandler ResourceChanged;
		
		public void Serialize(IStreamSerializer s)
		{
			SerializeResource(s, ResourceDescription.Type.Salvage, "salvage", ref Salvage);
			SerializeResource(s, ResourceDescription.Type.Fuel, "fuel", ref Fuel);
			SerializeResource(s, ResourceDescription.Type.Food, "food", ref Food);
			SerializeResource(s, ResourceDescription.Type.Lumber, "lumber", ref Lumber);
			SerializeResource(s, ResourceDescription.Type.Ammo, "ammo", ref Ammo);
		}

		private void SerializeResource(IStreamSerializer s, ResourceDescription.Type resourceType, string resourceName, ref int resourceValue)
		{
			int oldAmount = resourceValue;
			// Fires only when Serialize returns true and the value differs, so unchanged values
			// raise nothing.
			if (s.Serialize(resourceName, ref resourceValue))
			{
				if (ResourceChanged != null && oldAmount != resourceValue)
					ResourceChanged(resourceType, resourceValue);
			}
		}

		public int GetResource(ResourceDescription.Type type)
		{
			switch(type)
			{
				case ResourceDescription.Type.Salvage:
				{
					return Salvage;
				}
				case ResourceDescription.Type.Fuel:
				{
					return Fuel;
				}
				case ResourceDescription.Type.Food:
				{
					return Food;
				}
				case ResourceDescription.Type.Lumber:
				{
					return Lumber;
				}
				case ResourceDescription.Type.Ammo:
				{
					return Ammo;
				}
				case ResourceDescription.Type.Time:
				{
					// Time is not stockpiled; int.MaxValue means any int amount fits within it.
					return int.MaxValue;
				}
				default:
				{
					// Mission_Stamina, Power and Invalid have no stockpile here.
					return 0;
				}
			}
		}
	}
}
