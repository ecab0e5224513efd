/*
 * Paints a survivor's rarity badge. The badge image comes from the rarity, while the tint and
 * material both come from the class; the material is looked up through the config asset.
 */
using Validation;
using UnityEngine;

namespace UI.Survivors
{
	public class SurvivorRarityDisplay : MonoBehaviour
	{
		[Required (ErrorMessage = "SurvivorRarityDisplay is missing its config!")]
		[SerializeField]
		public SurvivorRarityDisplayConfig configAsset;

		[Required (ErrorMessage = "SurvivorRarityDisplay is missing its Image!")]
		public WebSprite ClassIcon;

		public void ShowRarity (int rarity, SurvivorBase.Class survivorClass)
		{
			// A missing icon turns both methods into no-ops instead of throwing.
			if (ClassIcon != null) {
				ClassIcon.ImageRef = SurvivorDisplayUtility.GetBadgeIcon (rarity);
				ClassIcon.ImageCom.color = SurvivorDisplayUtility.GetClassColor (survivorClass);
				ClassIcon.ImageCom.material = configAsset.GetClassMaterial (survivorClass);
			}
		}

		public void ResetDisplay ()
		{
			if (ClassIcon != null) {
				// A clear color hides the image before its reference is emptied.
				ClassIcon.ImageCom.color = Color.clear;
				ClassIcon.ImageCom.material = null;
				ClassIcon.ImageRef = null;
			}
		}
	}
}
