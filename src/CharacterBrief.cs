/*
 * Compact summary of a character: id, display name, avatar number, base coordinates and power.
 * Serialize reads and writes these field by field under fixed keys.
 */
using System;


[Serializable]
public class CharacterBrief : JsonSerializable.ISerializable, JsonSerializable.ISerializeIdentifiable
{
    // Public
    public int id;
    public string displayName;
    public int avatar;
    public IntVector2 baseCoords;
    public int power;

    // Public
    public CharacterBrief()
    {
    }

    # region JsonSerializable.ISerializeIdentifiable implementation
    /// <summary>
    /// The int id doubles as the serialization identity, widened to long.
    /// </summary>
    public long SerializationID { get { return id; } }
    # endregion JsonSerializable.ISerializeIdentifiable implementation

    # region JsonSerializable.ISerializable implementation
    public void Serialize (JsonSerializable.IStreamSerializer s)
    {
        s.Serialize ("id", ref id);
        s.Serialize ("display_name", ref displayName);
        s.Serialize ("avatar", ref avatar);
        s.Serialize("base_coords", ref baseCoords);
        s.Serialize ("power", ref power);
    }
    # endregion JsonSerializable.ISerializable implementation
}
