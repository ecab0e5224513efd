using System.Collections.Generic;

/// <summary>
/// Requests related to Raiding Parties.
/// </summary>
public static class RaidingPartyMessages
{
  /// Success: receive socket message that raid has been started.
  /// Errors:
  ///     non-2000 result (these are granular errors)
  ///     108: Raid error returned from Server Gods
  ///     123: Insufficient consumables
  /// <param name="targetNodeID"></param>
  /// <param name="survivorIDs"></param>
  /// <param name="councilID"></param>
  public static void LaunchRaid(int targetNodeID, IList<int> survivorIDs, int councilID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
    MakeLaunchBuilder("raiding_party/launch_raid", targetNodeID, success, error)
      .ArrayParam("survivors", survivorIDs)
      .Param("council_id", councilID)
      .Send();
  }

  public static void LaunchReinforce(int targetNodeID, IList<int> survivorIDs, int councilID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
    MakeLaunchBuilder("raiding_party/launch_reinforce", targetNodeID, success, error)
      .ArrayParam("survivors", survivorIDs)
      .Param("council_id", councilID)
      .Send();
  }

  public static void LaunchScout(int targetNodeID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
  {
    MakeLaunchBuilder("raiding_party/launch_scouting_party", targetNodeID, success, error)
      .Send();
  }

  /// <summary>
  /// Shared builder for the launch endpoints; callers add their parameters and send.
  /// </summary>
  private static NetMsg.Builder MakeLaunchBuilder(string endpoint, int targetNodeID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
    NetMsg.Builder builder = NetMsg.Post(endpoint)
      .OnSuccess(success)
	  .OnError(response => 
	  {
		// On any launch error the target node is refreshed first, so the map is resynced even if
		// the caller passed no error handler.
		MapMessages.NodeDataRefresh(targetNodeID, null, null);
		if (error != null) {
			error(response);
		}
	  })
      .Param("target_node_id", targetNodeID);

    // Cheat options are added only when the character has them set.
    if (Character.Instance.RaidCheatOptions != null) {
      builder.DictionaryParam("cheat_options", Character.Instance.RaidCheatOptions);
    }

    return builder;
  }

  /// Success: receive socket message that raid has been started.
  /// Errors:
  ///     non-2000 result (these are granular errors)
  ///     108: Raid error returned from Server Gods
  ///     123: Insufficient consumables
  /// <param name="raidingPartyID"></param>
  /// <param name="loadout"></param>
  public static void RequestStatus(int raidingPartyID, Loadout loadout = null, NetMsg.CallbackDelegate success = null, NetMsg.CallbackDelegate error = null) {
    NetMsg.Builder builder = NetMsg.Post("raiding_party/request_status")
      .OnSuccess(success)
      .OnError(error)
      .Param("id", raidingPartyID);
    
    // Survivors and council are sent only together, and only when a loadout is given.
    if( loadout != null ){
      builder.ArrayParam( "survivors", loadout.survivorIDs );
      builder.Param( "council", loadout.counciId );
    }
    
    builder.Send();
  }

  /// <summary>
  /// Cancels an incomplete scavenging operation at targetNodeID
  /// </summary>
  /// Success: receive socket message that scavenging has been cancelled.
  /// Errors:
  ///     non-2000 result (these are granular errors)
  ///     137: The target node does not exist (very rare)
  ///     138: There is no local scavenging at targetNodeID
  /// <param name="targetNodeID"></param>
  public static void CancelScavenging(int targetNodeID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
    // The node id goes under "id" here, unlike the target_node_id used by the launch endpoints.
    NetMsg.Post("raiding_party/cancel_scavenging")
      .OnSuccess(success)
      .OnError(error)
      .Param("id", targetNodeID)
      .Send();
  }

	/// <summary>
	/// Gets the latest scouting report for a node.
	/// </summary>
	public static void GetLatestScoutingReport(int nodeID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		// The node id key is "nid".
		NetMsg.Post("raiding_party/get_latest_scouting_report")
			.OnSuccess(success)
			.OnError(error)
			.Param("nid", nodeID)
			.Send();
	}

  /// <summary>
  /// Fetched with a GET, keyed by target_node_id like the launch endpoints.
  /// </summary>
  public static void ReinforcementSlots(int nodeID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
    NetMsg.Get("raiding_party/reinforcement_slots")
      .OnSuccess(success)
      .OnError(error)
      .Param("target_node_id", nodeID)
      .Send();
  }

}
