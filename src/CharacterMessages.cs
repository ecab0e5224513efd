/// <summary>
/// Requests related to Champion Data.
/// </summary>
public static class CharacterMessages
{
  /// <summary>
  /// Update name, Note that name update has a different cool down time compared to other values
  /// 
  /// Success:
  ///   nm_resp [string]: The updated name.
  /// 
  /// Errors:
  ///   0: This is generally a routine error when 
  ///      1) not all params are present in request
  ///      2) somehow sqlite went wrong (invalid db structure) or something
  ///         else bad happened that's outside our control. 
  ///   130: Invalid Name
  /// </summary>
  public static void UpdateName(string newName, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		// The new name goes under the short key "n".
		NetMsg.Post ("character/update_name")
			.OnSuccess (success)
			.OnError (error)
			.Param ("n", newName)
			.Send ();
	}

  /// <summary>
  /// Update avatar
  /// 
  /// Success:
  ///   nm_resp [string]: Empty string.
  /// 
  /// Errors:
  ///   0: This is generally a routine error when 
  ///      1) not all params are present in request
  ///      2) somehow sqlite went wrong (invalid db structure) or something
  ///         else bad happened that's outside our control. 
  ///   130: Invalid Symbol
  /// </summary>
  public static void UpdateAvatar(int newAvatar, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		NetMsg.Post ("character/update_avatar")
			.OnSuccess (success)
			.OnError (error)
			.Param ("a", newAvatar)
			.Send ();
	}

  /// <summary>
  /// Update flag
  /// 
  /// Success:
  ///   nm_resp [string]: Empty string.
  /// 
  /// Errors:
  ///   0: This is generally a routine error when 
  ///      1) not all params are present in request
  ///      2) somehow sqlite went wrong (invalid db structure) or something
  ///         else bad happened that's outside our control. 
  /// </summary>
  public static void UpdateFlag(int tc, int pc,NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		// tc and pc are the two flag colours.
		NetMsg.Post ("character/update_flag")
			.OnSuccess (success)
			.OnError (error)
			// Primary Color
			.Param ("tc", tc)
			// Secondary Color
			.Param ("pc", pc)
			.Send ();
	}

  /// <summary>
  /// Refreshes the purchasable stock based on the current tokens.
  /// Errors:
  ///   0: 	This is generally a routine error when 
  ///      1) not all params are present in request
  ///      2) somehow sqlite went wrong (invalid db structure) or something
  ///         else bad happened that's outside our control. 
  /// </summary>
  public static void RefreshPurchasable(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
  {
	  // Sends with no extra parameters; the false argument's meaning is set by NetMsg.
	  NetMsg.Send ("character/resync_purchasable", false, success, error);
  }

  public static void Status(int[] survivorIds, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
  {
    // Survivor ids go as an array parameter on a GET.
    NetMsg.Get ("character/status")
      .OnSuccess (success)
      .OnError (error)
      .ArrayParam ("survivor_ids", survivorIds)
      .Send ();
  }

  public static void RefreshState(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
  {
    NetMsg.Get ("character/refresh_state")
      .OnSuccess (success)
      .OnError (error)
      .Send ();
  }
}
