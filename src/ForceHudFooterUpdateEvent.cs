/*
 * Event that makes HudFooter recompute its badges; Constant is shared.
 */
using Core.Utility.GameEvents;

public class ForceHudFooterUpdateEvent : GameEvent
{
    public static readonly ForceHudFooterUpdateEvent Constant = new ForceHudFooterUpdateEvent();
}
