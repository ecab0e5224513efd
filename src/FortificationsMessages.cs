/// <summary>
/// Fortifications messages related to Fortifications.
/// </summary>
public static class FortificationsMessages
{
  /// <summary>
  /// Takes no parameters.
  /// </summary>
  public static void Repair(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		NetMsg.Post ("fortifications/repair")
			.OnSuccess (success)
			.OnError (error)
			.Send ();
	}


}
