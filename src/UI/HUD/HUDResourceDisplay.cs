namespace UI.HUD
{
	using TMPro;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	/// <summary>
	/// One resource amount in the HUD with its icon. Tapping it opens that resource's details
	/// unless SetOnClick gives it another action.
	/// </summary>
	public class HUDResourceDisplay : MonoBehaviour, IResourceView
	{
		public Button Button;
		public WebSprite Icon;
		public TextMeshProUGUI ValueTxt;
		public GameObject LockedIcon;

		private ResourceDescription.Type _resource = ResourceDescription.Type.Invalid;

		/// <summary>
		/// Resets the click action to the details panel, so SetOnClick must come after this call.
		/// </summary>
		public void SetResource(ResourceDescription.Type resource, int value, bool isLocked = false)
		{
			_resource = resource;
			Icon.ImageRef = GetHudIcon(resource);
			SetOnClick(OnResourceClick);
			UpdateValue(value, isLocked);
		}

		/// <summary>
		/// Power shows as a whole number, the other resources in the short form (1.5k).
		/// </summary>
		public void UpdateValue(int newValue, bool isLocked = false)
		{
			ValueTxt.text = ResourceConfig.ValueToString(_resource, newValue);
			LockedIcon.SetActive(isLocked);
			Button.interactable = !isLocked;
		}

		/// <summary>
		/// Replaces every click listener with the given one.
		/// </summary>
		public void SetOnClick(UnityAction onClick)
		{
			Button.onClick.RemoveAllListeners();
			Button.onClick.AddListener(onClick);
		}

		private void OnResourceClick()
		{
			ResourceDetailsPanel.View(_resource);
		}

		/// <summary>
		/// The HUD sprites where ResourceConfig has them; stamina, power and anything else use
		/// the general icons.
		/// </summary>
		private static ImageRef GetHudIcon(ResourceDescription.Type resource)
		{
			switch (resource)
			{
			case ResourceDescription.Type.Food:
				return ResourceConfig.FOOD_ICON_HUD;
			case ResourceDescription.Type.Fuel:
				return ResourceConfig.FUEL_ICON_HUD;
			case ResourceDescription.Type.Salvage:
				return ResourceConfig.SALVAGE_ICON_HUD;
			case ResourceDescription.Type.Lumber:
				return ResourceConfig.LUMBER_ICON_HUD;
			case ResourceDescription.Type.Ammo:
				return ResourceConfig.AMMO_ICON_HUD;
			case ResourceDescription.Type.Mission_Stamina:
				return ResourceConfig.STAMINA_ICON;
			case ResourceDescription.Type.Power:
				return ResourceConfig.POWER_ICON;
			}
			return ResourceConfig.INVALID_ICON;
		}
	}
}
