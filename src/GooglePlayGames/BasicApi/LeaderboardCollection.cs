namespace GooglePlayGames.BasicApi
{
    /// <summary>Collection to use when loading leaderboard metadata.</summary>

    public enum LeaderboardCollection
    {
        /// <summary>Public leaderboard collection, used for games without friends features.</summary>
        Public = 1,

        /// <summary>Social leaderboard collection, used for games with friends features.</summary>
        Social = 2
    }
}
