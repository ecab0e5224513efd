using Map.Tiles.Objects;

namespace Map.Input
{
	/// <summary>
	/// Handlers get the object whose selection changed: the newly selected one, or the one just
	/// deselected.
	/// </summary>
	public delegate void SelectionChangedHandler(IMapSelectableObject selectedObject);
}
