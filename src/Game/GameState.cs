/*
 * Lists the top-level states the game can be in: map, base or initializing.
 */
namespace Game
{
    public enum GameState
    {
        MAP,
        BASE,
        Initializing
    }
}
