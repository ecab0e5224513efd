/*
 * Empty base type that every event used with GameEventManager derives from.
 */
namespace Core.Utility.GameEvents
{
    public abstract class GameEvent
    {
    }
}
