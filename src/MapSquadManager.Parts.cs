using UnityEngine;
using ServerData.Map.RaidingParties;

public partial class MapSquadManager
{
    /// <summary>
    /// Where a party marching from source to target stands now: the part of its state's time that
    /// has passed, taken along the line between the two tiles. tileOffset places the point inside
    /// the tile on both axes, 0.5 being its centre. Before the start it stands on source, after
    /// the end on target.
    /// </summary>
    Vector3 GetMapPosition(ref WorldTile source, ref WorldTile target, RaidingPartyData rpd, float tileOffset)
    {
        Timestamp.Duration duration = new Timestamp.Duration(rpd.StateStartTime, rpd.StateEndTime);
        Vector3 offset = new Vector3(tileOffset, 0f, tileOffset) * LocalTile.sTileSize;
        return Vector3.Lerp(source.ToWorldPosition(), target.ToWorldPosition(), duration.PercentComplete) + offset;
    }
}
