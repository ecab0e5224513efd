/*
 * Defines a buff that changes one SurvivorBase stat by value, with a symbol, icon and flavor text.
 * Serialize reads all of these under fixed keys.
 */
using System;


public class CharacterBuff : JsonSerializable.ISerializable, JsonSerializable.ISerializeIdentifiable
{
    // Public
    public int id;							// key,index
    public string symbol;
    public SurvivorBase.Stat stat;			// enum
    public int value;
    public ImageRef icon;
    public string flavor;					// descriptive text string

    // Public
    public CharacterBuff()
    {
    }

    # region JsonSerializable.ISerializeIdentifiable implementation
    /// <summary>
    /// The id serves as the serialization identity.
    /// </summary>
    public long SerializationID { get { return id; } }
    # endregion JsonSerializable.ISerializeIdentifiable implementation

    # region JsonSerializable.ISerializable implementation
    public void Serialize (JsonSerializable.IStreamSerializer s)
    {
        s.Serialize ("id", ref id);
        s.Serialize ("symbol", ref symbol);
        // The stat is an enum, so it goes through SerializeEnum rather than the plain Serialize
        // overloads.
        s.SerializeEnum( "stat", ref stat );
        s.Serialize ("value", ref value);
        s.Serialize ("icon", ref icon);
        s.Serialize ("flavor", ref flavor);
    }
    # endregion JsonSerializable.ISerializable implementation

    #region Object overrides
    public override string ToString()
    {
				// The flavor text is the string form, so a buff without flavor gives null here.
				return flavor;
    }
    #endregion Object overrides

}
