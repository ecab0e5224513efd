/*
 * Map selection contract: callers select a tile or a selectable object, or clear the selection,
 * and listeners get separate select and deselect events for objects and for tiles.
 */
using Map.Tiles;
using Map.Tiles.Objects;

namespace Map.Input
{
	public delegate void TileSelectionChangedHandler(WorldTile? selectionTile);
	
	public interface IMapObjectSelector
	{
		event SelectionChangedHandler ObjectSelected;
		event SelectionChangedHandler ObjectDeselected;
		event TileSelectionChangedHandler TileSelected;
		event TileSelectionChangedHandler TileDeselected;
		
		void Select(WorldTile selectedTile);
		void Select(IMapSelectableObject selectedObject);
		void ClearSelection();
	}
}
