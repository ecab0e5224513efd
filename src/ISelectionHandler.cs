/// <summary>
/// A source listens to presentation events associated with the given type.
/// </summary>
/// <typeparam name="T">The type of event to listen for</typeparam>
public interface ISelectionHandler<T> 
{
	/// <summary>
	/// Handles the selection provided by the source
	/// </summary>
	/// <param name="selected">The selected object</param>
	void HandleSelection(T selected);
}
