/// <summary>
/// A serialized element that a merge can remove: JsonSerializable calls AfterDelete once it has taken the element out
/// of its list.
/// </summary>
public interface IDeletable : JsonSerializable.ISerializeIdentifiable
{
	void AfterDelete();
}
