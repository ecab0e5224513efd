using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    // Delegates
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
