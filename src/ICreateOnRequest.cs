/// <summary>
/// Implementors of this interface indicate that Get(key) should attempt to call the object's constructor and add it to collection.
/// </summary>
public interface ICreateOnRequest
{
	/// <summary>
	/// Each implementer decides for itself whether Get(key) may construct it.
	/// </summary>
	bool ShouldCreate();
}
