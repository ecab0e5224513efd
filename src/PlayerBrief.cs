/*
 * Minimal player record of ids, display name and character brief, keyed for serialization by the
 * int id rather than dbid.
 */
using static JsonSerializable;

[System.Serializable]
public class PlayerBrief : ISerializable, ISerializeIdentifiable
{
	public int id = 0;
	public long dbid = 0;
	public string displayName = null;
	public CharacterBrief character;
	
	public long SerializationID
	{
		get 
		{
			return id;
		}
	}

	public void Serialize(IStreamSerializer s)
	{
		s.Serialize("id", ref id);
		s.Serialize("dbid", ref dbid);
		s.Serialize("display_name", ref displayName);
		s.Serialize<CharacterBrief>("character", ref character);
	}
	
}
