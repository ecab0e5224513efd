/// <summary>
/// User requests to get things related to a landmark
/// </summary>
public static class LandmarkMessages
{
	/// <summary>
	/// An end point to get the battle leaderboard of a landmark.
	/// 
	/// Success:
	///   landmark [Landmark data representation]: The landmark.
	///   total_battles [int]: The total number of battle the landmark has had.
	///   leaderboard [Ilist of objects representing players]: The leaderboard
	///           pid [int] : Id of the player mapped to pid
	///           bc	  [int]	: Id of the best council mapped to bc
	///           char_name [string] : The name of the player mapped to char_name
	///           num_battles [int] : How many times the player has participated in the battle at the landmark
	///           avatar_id [int] : Id of the avatar used by the player mapped to avatar_id
	/// </summary>
	/// 
	/// <Param>
	/// center [bool (literal symbols of "t" and "f"), optional, default: "f"]: Whether or not to focus on a
  /// particular location in the leaderboard. This is ignored if offset is specified. Can usually be left out
  /// when calling this endpoint.
	/// 
	/// id [integer]: The ID of the landmark.
	/// 
	/// offset [int less than 0, optional, default: 0]: Business logic, the zero-based top of the
  /// leaderboard to return starting at. New global leaders have offset at 0, old global leaders have negative 
  /// offsets representing how far down the leaderboard they're placed. When less than 0, will display results
	/// as the old leaderboard, a "ranking" representing progress on the old leaderboard. 1 and greater
  /// are reserved for new leaderboard format, where new color of the landmark node shows up.
	/// </Param>
	public static void GetBattleLeaderboard(int id, bool center = false, int offset = 0, NetMsg.CallbackDelegate success = null, NetMsg.CallbackDelegate error = null) {
		// Booleans are sent as lower-case "t" or "f".
		NetMsg.Get("landmark/battle_leaderboard")
			.OnSuccess(success)
			.OnError(error)
			.Param("id", id)
			.Param("center", (center) ? "t" : "f")
			.Param("offset", offset)
			.Send();
	}

	/// <summary>
	/// Refresh a specific landmark.
	/// 
	/// Success:
	///   landmark [Landmark data representation]: Updated data of the landmark.
	/// 
	/// Errors:
	///   103: Invalid landmark ID - ID of the landmark that is find is not valid.
	/// </summary>
	public static void Refresh(int id, bool includeLeader = true, NetMsg.CallbackDelegate success = null, NetMsg.CallbackDelegate error = null) {
		// The leader flag defaults to true, so the leader is included unless the caller asks
		// otherwise.
		NetMsg.Get("landmark/refresh")
			.OnSuccess(success)
			.OnError(error)
			.Param("leader", (includeLeader) ? "t" : "f")
			.Param("id", id)
			.Send();
	}

	/// <summary>
	/// Refresh all landmarks that a player has found.
	/// 
	/// Success:
	///   landmarks [List of Landmarks data representation (encoded as an object that has unique id as the field names and their data as the field value, invalid ids are not added in the result)]:
	/// </summary>
	public static void RefreshAll(NetMsg.CallbackDelegate success = null, NetMsg.CallbackDelegate error = null) {
		// The same endpoint as Refresh but with no id, which the summary says refreshes every
		// landmark the player has found.
		NetMsg.Get("landmark/refresh")
			.OnSuccess(success)
			.OnError(error)
			.Send();
	}
}
