/*
 * Applies an inspector-chosen rank and class to a rarity display once, on Awake.
 */
using UnityEngine;

namespace UI.Survivors
{
	public class SurvivorRarityDisplaySetup : MonoBehaviour
	{
		public SurvivorRarityDisplay rarityDisplay;
		public SurvivorBase.Class survivorClass;

		/// <summary>
		/// The inspector slider stops at 5, although GetBadgeIcon has badges up to 8.
		/// </summary>
		[Range (0, 5)]
		public int rankLevel;

		void Awake ()
		{
			rarityDisplay.ShowRarity (rankLevel, survivorClass);
		}
	}
}
