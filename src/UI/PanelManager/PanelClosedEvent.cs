/*
 * A game event with no data, raised when the active panel exits.
 */
using Core.Utility.GameEvents;

namespace UI.PanelManager
{
    public class PanelClosedEvent : GameEvent
    {
        
    }
}
