/*
 * Maps survivor data to display assets. A rarity level maps to one of nine badge images that share
 * one icon info name, and a class maps to a fixed tint. Both lookups are plain switches over
 * constant readonly values, and SurvivorRarityDisplay uses both to pick its icon and color.
 */
using UnityEngine;

namespace UI.Survivors
{
	public static class SurvivorDisplayUtility
	{
		/// <summary>
		/// These are the badge images for levels 0 through 8. Each pairs a rarity-specific sprite
		/// name with the same info name.
		/// </summary>
		static readonly ImageRef BADGE_LEVEL_0 = new ImageRef ("s3_msdf_classicons_rarity1", "s3_msdf_classicons_info");
		static readonly ImageRef BADGE_LEVEL_1 = new ImageRef ("s3_msdf_classicons_rarity2", "s3_msdf_classicons_info");
		static readonly ImageRef BADGE_LEVEL_2 = new ImageRef ("s3_msdf_classicons_rarity3", "s3_msdf_classicons_info");
		static readonly ImageRef BADGE_LEVEL_3 = new ImageRef ("s3_msdf_classicons_rarity4", "s3_msdf_classicons_info");
		static readonly ImageRef BADGE_LEVEL_4 = new ImageRef ("s3_msdf_classicons_rarity5", "s3_msdf_classicons_info");
		static readonly ImageRef BADGE_LEVEL_5 = new ImageRef ("s3_msdf_classicons_rarity6", "s3_msdf_classicons_info");
		static readonly ImageRef BADGE_LEVEL_6 = new ImageRef ("s3_msdf_classicons_rarity7", "s3_msdf_classicons_info");
		static readonly ImageRef BADGE_LEVEL_7 = new ImageRef ("s3_msdf_classicons_rarity8", "s3_msdf_classicons_info");
		static readonly ImageRef BADGE_LEVEL_8 = new ImageRef ("s3_msdf_classicons_rarity9", "s3_msdf_classicons_info");

		/// <summary>
		/// These are the RGBA tints for each class, and all are fully opaque.
		/// </summary>
		static readonly Color SNIPER_COLOR = new Color (0.93f, 0.83f, 0.06f, 1);
		static readonly Color ASSULT_COLOR = new Color (0.85f, 0.27f, 0.27f, 1);
		static readonly Color GUARD_COLOR = new Color (0.36f, 0.46f, 0.95f, 1);
		static readonly Color SCAVENGER_COLOR = new Color (0.28f, 0.76f, 0.22f, 1);
		static readonly Color COUNCIL_COLOR = new Color (0.7f, 0.36f, 0.95f, 1);

		/// <summary>
		/// Levels 0 through 8 each return their own badge; values outside that range go to the
		/// default branch.
		/// </summary>
		public static ImageRef GetBadgeIcon (int level)
		{
			switch (level) {
			case 0:
				return BADGE_LEVEL_0;
			case 1:
				return BADGE_LEVEL_1;
			case 2:
				return BADGE_LEVEL_2;
			case 3:
				return BADGE_LEVEL_3;
			case 4:
				return BADGE_LEVEL_4;
			case 5:
				return BADGE_LEVEL_5;
			case 6:
				return BADGE_LEVEL_6;
			case 7:
				return BADGE_LEVEL_7;
			case 8:
				return BADGE_LEVEL_8;
			default:
				if (level >= 8) {
					return BADGE_LEVEL_5;
				}
				return null;
			}
		}

		/// <summary>
		/// Any class value not listed here falls through to white.
		/// </summary>
		public static Color GetClassColor (SurvivorBase.Class clazz)
		{
			switch (clazz) {
			case SurvivorBase.Class.Assault:
				return ASSULT_COLOR;
			case SurvivorBase.Class.Guard:
				return GUARD_COLOR;
			case SurvivorBase.Class.Scavenger:
				return SCAVENGER_COLOR;
			case SurvivorBase.Class.Sniper:
				return SNIPER_COLOR;
			case SurvivorBase.Class.Council:
				return COUNCIL_COLOR;
			}
			return Color.white;
		}
	}
}
