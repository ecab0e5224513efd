/*
 * Event carrying the tile coordinates picked on the overview map. InputController.GotoTap raises
 * it with whole-number x and y values.
 */
using Core.Utility.GameEvents;
using UnityEngine;

namespace Assets.AlvaTra.OverviewMap
{
    public class MapOverviewCurrentWorldTileChangedEvent : GameEvent
    {
        public Vector2 CurrentWorldTile { get; private set; }

        public MapOverviewCurrentWorldTileChangedEvent(Vector2 currentWorldTile)
        {
            CurrentWorldTile = currentWorldTile;
        }
    }
}
