/*
 * Identifies a system as game client, game server or platform, numbered from one.
 */
namespace TalreRia
{
    public enum GameSystem
    {
        GAME_CLIENT = 1,
        GAME_SERVER = 2,
        PLATFORM = 3
    }
}
