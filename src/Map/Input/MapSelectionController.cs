/*
 * Wires map touches to the selector and republishes tile selection as game events. A
 * MapTouchedEvent with an object selects that object, otherwise a tile built from the touched
 * position; closing any UI panel clears the selection. Listeners and selector handlers are
 * attached on enable and removed on disable, so a disabled controller neither selects nor raises
 * events.
 */
using UI;
using PanelManager = UI.PanelManager;
using UnityEngine;
using Core.Utility.GameEvents;

namespace Map.Input
{
    public partial class MapSelectionController : MonoBehaviour
    {
        public IMapObjectSelector Selector = new MapObjectSelector();

        private void OnEnable()
        {
            GameEventManager.AddListener<MapTouchedEvent>(OnMapObjectTouched);
            GameEventManager.AddListener<PanelManager.PanelClosedEvent>(OnUIPanelClosed);

            Selector.ObjectSelected += OnMapObjectSelected;
            Selector.ObjectDeselected += OnMapObjectDeselected;
            Selector.TileSelected += OnMapTileSelected;
            Selector.TileDeselected += OnMapTileDeselected;
        }

        private void OnDisable()
        {
            Selector.TileSelected -= OnMapTileSelected;
            Selector.TileDeselected -= OnMapTileDeselected;

            Selector.ObjectSelected -= OnMapObjectSelected;
            Selector.ObjectDeselected -= OnMapObjectDeselected;

            GameEventManager.RemoveListener<PanelManager.PanelClosedEvent>(OnUIPanelClosed);
            GameEventManager.RemoveListener<MapTouchedEvent>(OnMapObjectTouched);
        }

        void OnMapTileSelected(WorldTile? selectedTile)
        {
            GameEventManager.Raise(new TileSelectedEvent(selectedTile));
        }

        void OnMapTileDeselected(WorldTile? deselectedTile)
        {
            // Deselection is published as a TileSelectedEvent with a null tile, so listeners read
            // null as nothing selected.
            GameEventManager.Raise(new TileSelectedEvent((WorldTile?)null));
        }

        private void OnMapObjectTouched(MapTouchedEvent mapTouchedEvent)
        {
            if (mapTouchedEvent.HasTouchedObject == true)
            {
                Selector.Select(mapTouchedEvent.TouchedObject);
            }
            else
            {
                // The touched world position is turned into a tile, so any touch on empty map
                // toggles tile selection.
                Selector.Select(new WorldTile(mapTouchedEvent.TouchedPosition));
            }
        }

        private void OnUIPanelClosed(PanelManager.PanelClosedEvent panelClosedEvent)
        {
            Selector.ClearSelection();
        }
    }
}
