using ServerData.Commerce;

/// <summary>
/// Requests related to Buildings.
/// </summary>
public static class BuildingMessages
{
    /// <summary>
    /// Upgrade a building.
    /// 
    /// Success:
    ///   building [Building]: The building object.
    ///   cost [ICommerceCost]: The cost of the upgrade.
    /// 
    /// Errors:
    ///   0: Client out of sync error - client did not have up to date information
    ///   104: Building does not exist or not owned by player - id was not valid
    ///   124: Upgrade requirements not met
    /// </summary>
	public static void UpgradeBuilding(int buildingId, bool immediate, bool extendRentalTime, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		NetMsg.Builder builder = NetMsg.Post ("building/upgrade")
			.OnSuccess (success)
			.OnError (error)
			.Param ("building_id", buildingId);

		// Optional flags are sent as "t" only when set and left out otherwise.
		if (immediate) {
			builder.Param ("immediate", "t");
		}
		if(extendRentalTime){
			builder.Param ("extend_builder_rental", "t");
		}
		// The builder is sent once, after both optional flags have been added.
		builder.Send ();
	}

    /// <summary>
    /// Buys some time for a hired builder you're in debt with
    /// </summary>
    /// <param name="builderID">The id of the Hired Builder</param>
	public static void BuyTimeForHiredBuilder(int builderID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Post("building/extend_builder_rent_time")
            .OnSuccess(success)
            .OnError(error)
            .Param("builder_id", builderID)
		    .Send ();
    }
}
