/// <summary>
/// Requests related to Maps.
/// </summary>
public static class MapMessages
{
  /// <summary>
  /// Provides world tiles including nodes for the specified 16X16 AOI range based on provided left, bottom, right and top 
  /// AOI coordinates. The AOI is the world tile coordinates (wtx, wty) divided by 16.
  /// 
  /// Success
  ///   tiles [Multi Dimension Array of Tiles]: Multi level array containing description of the world map in this order :
  ///                                           X? Coordinates of tiles => Y? Coordinates of tiles => 16X16 Array of Tile
  ///   more_data [false]: Is a constant value false (No extra data is returned).
  /// 
  /// Errors:
  ///  2: Invalid Request Params -- The parameters of the request are not right.
  /// 107: Invalid AOI.
  /// 144: Map Generation Error, these errors are internal.
  /// 145: Landmark Generation error, these errors are internal. 
  /// 209: Incomplete Parameters -- The user did not provide the right number of arguments.
  ///
  /// Params:
  ///   bottom: the bottom coordinate of the AOI [INT]
  ///   left: the left coordinate of the AOI [INT]
  ///   right: the right coordinate of the AOI [INT]
  ///   top: the top coordinate of the AOI [INT]
  /// </summary>
  public static void GetMapDataForAOIRange(int left, int bottom, int right, int top, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
    // The bounds are AOI coordinates, meaning world tile coordinates divided by 16, e.g. wtx 40
    // becomes AOI 2.
    NetMsg.Post ("map/map_data_for_aoi_range", success, error, "left", left.ToString(), "bottom", bottom.ToString(), "right", right.ToString(), "top", top.ToString());
  }

  /// <summary>
  /// Provide data refreshes for a specific nodes data including: type, Latitude, Longitude & nodes object
  /// 
  /// Success:
  ///   node [Node Object]: Node data object reflecting current state of node data
  /// 
  /// Errors:
  ///   104: Invalid map node ID supplied.
  ///
  /// Params:
  ///   node_id: id of the node [INT]
  /// </summary>
  public static void NodeDataRefresh(int nodeID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
    // Sent as a POST even though it only refreshes data.
    NetMsg.Post ("map/node_data_refresh", success, error, "node_id", nodeID.ToString());
  }
}
