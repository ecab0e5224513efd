/// <summary>
/// Fetches the player or guild power leaderboard with a GET. It sends the center flag as "T" or "F"
/// and the offset as given; the two methods differ only in their endpoint.
/// </summary>
public static class PowerLeaderboardMessages
{

	public static void GetPlayerLeaderboard(bool centerLeaderboard, int offset, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		NetMsg.Get("power_leaderboard/player_leaderboard")
			.OnSuccess(success)
			.OnError(error)
			.Param("center", centerLeaderboard ? "T" : "F")
			.Param("offset", offset)
			.Send();
	}


	public static void GetGuildLeaderboard(bool centerLeaderboard, int offset, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		NetMsg.Get("power_leaderboard/guild_leaderboard")
			.OnSuccess(success)
			.OnError(error)
			.Param("center", centerLeaderboard ? "T" : "F")
			.Param("offset", offset)
			.Send();
	}
}
