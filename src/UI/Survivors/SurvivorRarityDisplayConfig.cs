/*
 * An asset that pairs survivor classes with materials, edited in the inspector and created from
 * the asset menu. Lookups scan the array in order.
 */
using System;
using UnityEngine;

namespace UI.Survivors
{
	[CreateAssetMenu (menuName = "SurvivorRarityDisplayConfig")]
	[Serializable]
	public class SurvivorRarityDisplayConfig : ScriptableObject
	{
		[Serializable]
		public class MaterialConfig
		{
			[SerializeField]
			public SurvivorBase.Class classType;
			[SerializeField]
			public Material material;
		}

		public MaterialConfig[] classMaterialConfigs;

		public Material GetClassMaterial (SurvivorBase.Class targetClass)
		{
			// The first match wins, so a duplicated class uses its earliest entry. No match
			// returns null, which ShowRarity then assigns as the material.
			for (int i = 0; i < classMaterialConfigs.Length; i++) {
				MaterialConfig config = classMaterialConfigs [i];
				if (config.classType == targetClass) {
					return config.material;
				}
			}
			return null;
		}
	}
}
