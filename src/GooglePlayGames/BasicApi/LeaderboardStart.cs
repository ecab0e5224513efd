namespace GooglePlayGames.BasicApi
{
    /// <summary>Starting location to use when loading leaderboard scores.</summary>

    public enum LeaderboardStart
    {
        /// <summary>Load scores centered around the highest scores.</summary>
        TopScores = 1,

        /// <summary>Load scores centered around the current player.</summary>
        PlayerCentered = 2
    }
}
