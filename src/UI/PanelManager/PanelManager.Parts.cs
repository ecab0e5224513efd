namespace UI.PanelManager
{
	public partial class PanelManager
	{
		/// <summary>
		/// Opens the node panel for node after OpenNodePanel's short wait. Does nothing while another
		/// panel is still opening.
		/// </summary>
		public void ShowNodePanel(ServerData.Map.Nodes.INodeData node)
		{
			if (OpeningCoroutine == null)
			{
				OpeningCoroutine = StartCoroutine(OpenNodePanel(node));
			}
		}

		/// <summary>
		/// Opens the empty-tile panel for tile after the same wait. Does nothing while another panel
		/// is still opening.
		/// </summary>
		public void ShowEmptyTilePanel(WorldTile tile)
		{
			if (OpeningCoroutine == null)
			{
				OpeningCoroutine = StartCoroutine(OpenEmptyTilePanel(tile));
			}
		}
	}
}
