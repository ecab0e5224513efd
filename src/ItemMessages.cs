using ServerData.Commerce;
using System.Collections.Generic;
/// <summary>
/// Requests regarding Item Archetypes.
/// </summary> 
public static class ItemMessages
{
  /// <summary>
  /// Processes token trades
  /// 
  /// Success:
  ///   resources_remaining [List<ICommerceCost>]: A list of resources that could not be exchanged.
  ///   
  /// Errors:
  ///   0: This is generally a routine error when 
  ///      1) not all params are present in request
  ///      2) somehow sqlite went wrong (invalid db structure) or something
  ///         else bad happened that's outside our control. 
  /// </summary>
  /// <param name="targets">A list of resources to attempt to exchange.</param>
  public static void ExchangeResources(IList<ICommerceCost> targets, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
  {
	  NetMsg.Builder b = NetMsg.Post("item/exchange_resources")
		.OnSuccess(success)
		.OnError(error);

	  // manually add list param
	  foreach(ICommerceCost cost in targets)
	  {
		  b.Param("targets[][symbol]", cost.Symbol);
		  b.Param("targets[][amount]", cost.Amount);
	  }

	  b.Send();
  }
    /// <summary>
    /// Gets the an Item's name, description, fiction, sellable flag and reclaim values
    /// Includes:
    /// "name    [the name of the item]",
    /// "description    [the Symbol of the downgraded version of the item, aka its Reclaim]",
    /// "is_sellable    [true or false, will be false if the reclaimable item is not sellable]",
    /// "sell_value     [the value. Will be present only if the reclaimable item is also sellable]"
    /// </summary>
    /// <param name="archetypeIds"> The set of IDs of type int  </param>
    /// <param name="success">The callback invoked when the endpoint returns successful</param>
    /// <param name="error">The callback invoked when the endpoint returns with an error code</param>
    public static void Description(int[] archetypeIds, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error = null)
    {
        NetMsg.Get("item/description")
            .OnSuccess(success)
            .OnError(error)
            .ArrayParam("ids", archetypeIds)
            .Send();
    }

    /// <summary>
    /// Symbols are sent under the same "ids" key as the numeric overload.
    /// </summary>
    public static void Description(string[] archetypeSymbols, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error = null)
    {
        NetMsg.Get("item/description")
            .OnSuccess(success)
            .OnError(error)
            .ArrayParam("ids", archetypeSymbols)
            .Send();
    }
}
