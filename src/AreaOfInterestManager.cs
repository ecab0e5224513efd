/*
 * Tracks which area-of-interest cells around the camera focus point the client should hold, and
 * keeps map data, culling and the live notification filter in step with them. A camera update
 * turns the focus tile into a cell position. When that position is out of tolerance of the current
 * center, a range change updates the PubNub filter, requests map data and culls objects outside
 * the range. Only one change runs at a time: focus points that arrive meanwhile are queued, the
 * newest replacing older ones, and replayed when the server request completes or fails.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreRia;
using ServerData;
using ServerData.Map.Nodes;
using ServerData.Map.RaidingParties;

/// <summary>
/// Singleton that manages fetching and releasing server and client data based on a focus point in the world
/// </summary>
class AreaOfInterestManager : SingletonMonoBehaviour<AreaOfInterestManager, CreateOnRequest>
{
    private const string FilteredAOIChannel = "filtered_aoi";

    /// <summary>
    /// The first focus point is compared against this starting value, and the center changes only
    /// when a focus point falls out of tolerance.
    /// </summary>
    private AreaOfInterestVector mCenterOfInterest = new AreaOfInterestVector(-100, -100);
    private bool mIsChangingRangeOfInterest = false;
    /// <summary>
    /// Holds only the latest focus point seen while a change is in flight.
    /// </summary>
    private WorldTile? mQueuedNewFocusPoint = null;

    private string filteredChannel;
    private bool hasInitialized;

    public void UpdateAOIFromCameraFocusPoint(WorldTile focusPoint)
    {
        AreaOfInterestVector focusPointAOIPosition = new AreaOfInterestVector(ref focusPoint);

        // These values are set here because they need to wait for the connection to pubnub
        if (filteredChannel == null)
        {
            hasInitialized = true;
            GameEventMessageHandler eventDelegate = new GameEventMessageHandler(GameNotificationChat.Notification.ProcessReceived);
            SingletonMonoBehaviour<PubnubSubscriptionManager, CreateOnRequest>.instance.SubscribeToCustomNotificationChannel(FilteredAOIChannel, eventDelegate, null);
            filteredChannel = SingletonMonoBehaviour<PubnubSubscriptionManager, CreateOnRequest>.instance.CustomChannelPrefix + FilteredAOIChannel;
        }

        if (!mIsChangingRangeOfInterest)
        {
            if (focusPointAOIPosition.IsOutOfCenterChangeTolerance(ref mCenterOfInterest))
            {
                mCenterOfInterest = focusPointAOIPosition;
                ChangeRangeOfInterest(ref mCenterOfInterest);
            }
        }
        else
        {
            // Replace the Queued Center with the most recent camera focus
            mQueuedNewFocusPoint = focusPoint;
        }
    }

    /// <summary>
    /// Requests data for the current range again without touching the filter or culling, and does
    /// nothing while a change is running or before the first focus update.
    /// </summary>
    public void RepullMapData()
    {
        if (!mIsChangingRangeOfInterest && hasInitialized)
        {
            mIsChangingRangeOfInterest = true;

            int left, bottom, right, top;
            mCenterOfInterest.GetRangeOfInterest(out left, out bottom, out right, out top);

            PullDownMapDataForRange(left, bottom, right, top);
        }
    }

    /// <summary>
    /// The busy flag is cleared by either callback in PullDownMapDataForRange.
    /// </summary>
    private void ChangeRangeOfInterest(ref AreaOfInterestVector centerOfInterest)
    {
        mIsChangingRangeOfInterest = true;

        int left, bottom, right, top;
        centerOfInterest.GetRangeOfInterest(out left, out bottom, out right, out top);

        UpdatePubnubFilterForBounds(left, bottom, right, top);
        PullDownMapDataForRange(left, bottom, right, top);
        CullMapForAOIBounds(left, bottom, right, top);
    }

    private void PullDownMapDataForRange(int left, int bottom, int right, int top)
    {
        MapMessages.GetMapDataForAOIRange(left, bottom, right, top,
            delegate (NetMsg.Response request)
            {
                FinishCenterOfInterestChange();
            }, delegate (NetMsg.Response request)
            {
                FinishCenterOfInterestChange();
                ErrorPanel.DoStandardError(request);
            }
        );
    }

    private static void CullMapForAOIBounds(int left, int bottom, int right, int top)
    {
        int areaOfInterestTileWidth = ConfigFromServer.Instance.area_of_interest.width;
        int areaOfInterestTileHeight = ConfigFromServer.Instance.area_of_interest.height;

        // Converts inclusive cell indices to inclusive tile coordinates: with width 10, left 2 and
        // right 3 give tiles 20 to (3+1)*10-1 = 39.
        var newBounds = new IntVector4(
            left*areaOfInterestTileWidth, bottom*areaOfInterestTileHeight,
            (right + 1)*areaOfInterestTileWidth - 1, (top + 1)*areaOfInterestTileHeight - 1);
        SingletonMonoBehaviour<NodeDataManager, DontCreateOnRequest>.instance.CullMapForAOIBounds(newBounds);
        SingletonMonoBehaviour<RaidingPartyManager, DontCreateOnRequest>.instance.CullMapForAOIBounds(newBounds);
    }

    public void UpdatePubnubFilterForBounds(int left, int bottom, int right, int top)
    {
        // Messages on any other channel always pass; messages on the filtered channel pass only
        // when aoi_x lies in left..right and aoi_y lies in bottom..top, both inclusive.
        string expression = string.Format("(channel != '{0}') || ((aoi_x >= {1} && aoi_x <= {2}) && (aoi_y >= {3} && aoi_y <= {4}))", filteredChannel, left, right, bottom, top);
        SingletonMonoBehaviour<PubnubSubscriptionManager, CreateOnRequest>.instance.FilterExpression = expression;
    }

    private void FinishCenterOfInterestChange()
    {
        // The flag is cleared before the replay so the queued point is handled as a new update
        // instead of being queued again.
        mIsChangingRangeOfInterest = false;
        if (mQueuedNewFocusPoint.HasValue)
        {
            UpdateAOIFromCameraFocusPoint(mQueuedNewFocusPoint.Value);
            mQueuedNewFocusPoint = null;
        }
    }

    public HashSet<string> BuildSetForAOIRangeAroundCenter(AreaOfInterestVector centerOfInterest)
    {
        int startX, startY, endX, endY;
        centerOfInterest.GetRangeOfInterest(out startX, out startY, out endX, out endY);

        // GetRangeOfInterest gives inclusive ends, so one is added to match the exclusive ends
        // BuildSetForAOIRange expects.
        return BuildSetForAOIRange(startX, startY, endX + 1, endY + 1);
    }

    public HashSet<string> BuildSetForAOIRange(int startX, int startY, int endX, int endY)
    {
        HashSet<string> areaAtLocation = new HashSet<string>();

        // End values are exclusive: start 0,0 with end 2,1 yields aoi_0_0 and aoi_1_0, and an end
        // not above its start yields an empty set.
        for (int x = startX; x < endX; x++)
        {
            for (int y = startY; y < endY; y++)
            {
                areaAtLocation.Add(string.Format("aoi_{0}_{1}", x, y));
            }
        }

        return areaAtLocation;
    }

    public void HandleAOINotificationUpdate(string rawJson)
    {
        object objectFromJson = SmallerJSON.Json.Deserialize(rawJson);

        NetMsg.ProcessRawResponse(objectFromJson, null);
    }
}
