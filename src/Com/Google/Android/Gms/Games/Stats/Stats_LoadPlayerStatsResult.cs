using Com.Google.Android.Gms.Common.Api;
using Com.Google.Android.Gms.Games;

namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>
    /// * Results returned from loading player statistics.
    /// </summary>
    public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result
    {
        /// <summary>
        /// * Return the current player's aggregate statistics.
        /// * @returns The current player's aggregate statistics.
        /// </summary>
        global::Com.Google.Android.Gms.Games.PlayerStats getPlayerStats();
    }
}
