using Map.Tiles.Objects;

namespace Map.Input
{
    public partial class MapSelectionController
    {
        /// <summary>
        /// Opens the panels for what gets selected on the map.
        /// </summary>
        public UI.PanelManager.PanelManager MapPanelManager;

        /// <summary>
        /// An object standing on a node opens the node panel; any other object opens the empty-tile
        /// panel for the tile it stands on.
        /// </summary>
        void OnMapObjectSelected(IMapSelectableObject selectedObject)
        {
            var nodeObject = selectedObject as IMapSelectableNodeObject;
            if (nodeObject != null && nodeObject.Node != null)
            {
                MapPanelManager.ShowNodePanel(nodeObject.Node);
            }
            else
            {
                MapPanelManager.ShowEmptyTilePanel(new WorldTile(selectedObject.Position));
            }
        }

        /// <summary>
        /// Closes the panel the selection opened.
        /// </summary>
        void OnMapObjectDeselected(IMapSelectableObject deselectedObject)
        {
            MapPanelManager.CloseActivePanel();
        }
    }
}
