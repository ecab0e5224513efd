namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Time spans over which scores a viable on a leaderboard.
    /// Time spans beginning with GooglePlayGames# are calculated in timezones local to each connected
    /// player.
    /// </summary>

    public enum LeaderboardTimeSpan
    {
        /// <summary>Scores are only considered valid for this day.</summary>
        Daily = 1,

        /// <summary>Scores are only considered valid for this week.</summary>
        Weekly = 2,

        /// <summary>Scores are valid from all time.</summary>
        AllTime = 3
    }
}
