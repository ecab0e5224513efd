/*
 * Tracks the map selection as either an object or a tile, raising selection and deselection events
 * as it changes. Select toggles: with anything selected it clears everything, otherwise it selects
 * the given tile, so tapping a second tile clears the first rather than replacing it.
 */
using UnityEngine;

namespace Map.Input
{
    public partial class MapObjectSelector : IMapObjectSelector
    {
        public event SelectionChangedHandler ObjectSelected;
        public event SelectionChangedHandler ObjectDeselected;
        public event TileSelectionChangedHandler TileSelected;
        public event TileSelectionChangedHandler TileDeselected;

        public bool HasSelectedObject
        {
            get { return (SelectedObject != null); }
        }

        public bool HasSelectedTile
        {
            get { return SelectedTile.HasValue; }
        }
        
        public WorldTile? SelectedTile
        {
            get { return _SelectedTile; }
            // Assigning the tile already held clears it; a different tile raises TileDeselected
            // for the old one before TileSelected for the new, and null raises no selection event.
            private set
            {
                var newSelectedTile = value;
                if (_SelectedTile != newSelectedTile)
                {
                    DeselectTile();
                    _SelectedTile = newSelectedTile;
                    if (_SelectedTile != null && TileSelected != null)
                    {
                        TileSelected(_SelectedTile);
                    }
                }
                else
                {
                    DeselectTile();
                    _SelectedTile = null;
                }
            }
        }

        private WorldTile? _SelectedTile = null;

        private void DeselectTile()
        {
            if (_SelectedTile != null && TileDeselected != null)
            {
                TileDeselected(_SelectedTile);
            }
        }
        
        public void Select(WorldTile selectedTile)
        {
            if (HasSelectedObject || HasSelectedTile)
            {
                ClearSelection();
            }
            else 
            {
                SelectedTile = selectedTile;
            }

        }

        public void ClearSelection()
        {
            SelectedObject = null;
            SelectedTile = null;
        }
    }
}
