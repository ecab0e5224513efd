/*
 * Game event carrying the selected tile; the selection controller raises it with null on
 * deselection.
 */
using Core.Utility.GameEvents;
using Map;

namespace Map.Input
{
    public class TileSelectedEvent : GameEvent
    {
        public TileSelectedEvent(WorldTile? tileSelected)
        {
            SelectedTile = tileSelected;
        }

        public WorldTile? SelectedTile { get; private set; }
    }
}
