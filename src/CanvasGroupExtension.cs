using UnityEngine;

public static class CanvasGroupExtension
{
	/// <summary>
	/// Shows the group fully and lets it take input, or makes it transparent and lets clicks
	/// pass through it.
	/// </summary>
	public static void SetVisible(this CanvasGroup group, bool visible)
	{
		group.alpha = visible ? 1.0f : 0.0f;
		group.interactable = visible;
		group.blocksRaycasts = visible;
	}
}
