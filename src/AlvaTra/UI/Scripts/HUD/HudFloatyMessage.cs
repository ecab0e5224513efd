using Core.Utility.GameEvents;

// ReSharper disable once CheckNamespace
namespace AlvaTra.UI.Scripts.HUD
{
	/// <summary>
	/// Raised to show a floating message under the HUD header; see HudHeader.ShowHudFloatyMessage.
	/// </summary>
	public class HudFloatyMessage : GameEvent
	{
		public string floatyMessage;
	}
}
