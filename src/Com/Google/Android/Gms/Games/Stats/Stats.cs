using Com.Google.Android.Gms.Common.Api;
using Com.Google.Android.Gms.Games.Stats;

namespace Com.Google.Android.Gms.Games.Stats
{

    /// <summary>
    /// Google Play Games Services stats API.
    /// </summary>
    public interface Stats
    {

        /// <summary>
        /// * Load the current player's aggregate stats.
        /// *
        /// * Note that depending on the amount of activity data available for the current player, this number may
        /// * take the form of an estimate based on partial data.
        /// *
        /// * Requires the games.readonly scope to be specified when calling GoogleSignIn#getLastSignedInAccount.
        /// * @param apiClient Client through which to perform the operation.
        /// * @param forceReload If true, this call will clear any locally cached data and attempt to fetch
        /// * the latest data from the server. This would commonly be used for something like a
        /// swipe-to-refresh interaction. Normally, if data is available in the local cache, it is
        /// returned without hitting the network.
        /// * @returns A  Stats_LoadPlayerStatsResult that represents the current player's stats, or null if the request could not be fulfilled.
        /// </summary>
        global::Com.Google.Android.Gms.Common.Api.PendingResult<global::Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats(global::Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }
}
