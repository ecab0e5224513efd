/*
 * Describes one plot slot: its own id, the owning building's id, its shelf position, the building
 * placed in it, and whether it is locked, unlocked or filled. All of these are read or written
 * under fixed serializer keys.
 */
using static JsonSerializable;

using ServerData.Buildings;

public class PlotInfo : ISerializable, ISerializeIdentifiable
{
    public enum State
    {
        Locked,
        Unlocked,
        Filled
    }

    public int id;
    public int OwnerId;
    public int Shelf;
    public int ShelfIndex;
    public int BuildingId;
    public State PlotState;

    /// <summary>
    /// The plot's own id serves as its serialization identity.
    /// </summary>
    public long SerializationID
    {
        get
        {
            return id;
        }
    }

    public virtual void Serialize(IStreamSerializer s)
    {
        s.Serialize("id", ref id);
        s.Serialize("owner_building_id", ref OwnerId);
        s.Serialize("shelf", ref Shelf);
        s.Serialize("shelf_index", ref ShelfIndex);
        s.Serialize("building_id", ref BuildingId);
        s.SerializeEnum("state", ref PlotState);
    }

    /// <summary>
    /// Resolves the placed building through the current character's building manager.
    /// </summary>
    public IBuilding GetPlotBuilding()
    {
        return Character.Instance.BuildingManager.GetBuilding(BuildingId);
    }
}
