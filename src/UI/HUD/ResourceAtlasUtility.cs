namespace UI.HUD
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Maps reward symbols to resource types and resource types to their colours.
	/// </summary>
	public static class ResourceAtlasUtility
	{
		/// <summary>
		/// The symbol names a ResourceDescription.Type member, in any case ("food" is Food); any
		/// other symbol gives Invalid.
		/// </summary>
		public static ResourceDescription.Type GetResourceTypeFromSymbol(string symbol)
		{
			ResourceDescription.Type type;
			if (Enum.TryParse(symbol, true, out type))
			{
				return type;
			}
			return ResourceDescription.Type.Invalid;
		}

		/// <summary>
		/// The ResourceConfig colour of each resource; types without one give INVALID_COLOR.
		/// </summary>
		public static Color GetResourceColor(ResourceDescription.Type type)
		{
			switch (type)
			{
			case ResourceDescription.Type.Food:
				return ResourceConfig.FOOD_COLOR;
			case ResourceDescription.Type.Fuel:
				return ResourceConfig.FUEL_COLOR;
			case ResourceDescription.Type.Salvage:
				return ResourceConfig.SALVAGE_COLOR;
			case ResourceDescription.Type.Lumber:
				return ResourceConfig.LUMBER_COLOR;
			case ResourceDescription.Type.Ammo:
				return ResourceConfig.AMMO_COLOR;
			case ResourceDescription.Type.Mission_Stamina:
				return ResourceConfig.STAMINA_COLOR;
			case ResourceDescription.Type.Power:
				return ResourceConfig.POWER_COLOR;
			}
			return ResourceConfig.INVALID_COLOR;
		}
	}
}
