/*
 * Maps the "type" entry of a server dictionary to a new, empty instance of the matching Building
 * subclass. A missing key and a type not listed in the switch both yield null.
 */
using System;
using System.Collections.Generic;

namespace ServerData.Buildings {
	public static class BuildingFactory {
		public static Building CreateBuilding(IDictionary<string, object> dict) {
			object typeObj;
			if (dict.TryGetValue("type", out typeObj)) {
				// Enum.ToObject accepts any integral boxed value, such as a long parsed from JSON,
				// even one outside the defined members. A non-integral value makes it throw.
				var type = (BuildingType)Enum.ToObject(typeof(BuildingType), typeObj);
				switch (type) {
                    case BuildingType.RV:
                        return new RV();
					case BuildingType.Training:
						return new TrainingGrounds();
					case BuildingType.Hospital:
						return new Hospital();
                    case BuildingType.FoodProduction:
                        return new FoodProduction();
                    case BuildingType.ScrapProduction:
                        return new ScrapProduction();
					case BuildingType.IntelRecruitment:
						return new IntelRecruitment();
                    case BuildingType.SurvivorManagement:
                        return new SurvivorManagement();
					case BuildingType.CouncilManagement:
						return new CouncilManagement();
					case BuildingType.ResourceProtection:
						return new ResourceProtection();
					case BuildingType.EmptyPlot:
						return new EmptyPlot();
                    case BuildingType.FuelProduction:
                        return new FuelProduction();
                    case BuildingType.LumberProduction:
                        return new LumberProduction();
				}
			}
			return null;
		}
	}
}
