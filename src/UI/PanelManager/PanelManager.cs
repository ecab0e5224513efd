using Core.Utility.GameEvents;
using UnityEngine;

namespace UI.PanelManager
{
	/// <summary>
	/// Tracks the open map panel and raises PanelClosedEvent when it exits.
	/// </summary>
	public partial class PanelManager : MonoBehaviour
	{
		UIPanel _ActivePanel;

		public UIPanel ActivePanel
		{
			get { return _ActivePanel; }
			private set
			{
				// Moves the OnExited subscription so that only the current panel can raise
				// PanelClosedEvent.
				if (_ActivePanel != value)
				{
					if (_ActivePanel != null)
					{
						_ActivePanel.OnExited -= OnActivePanelClosed;
					}

					_ActivePanel = value;

					if (_ActivePanel != null)
					{
						_ActivePanel.OnExited += OnActivePanelClosed;
					}
				}
			}
		}
		
		Coroutine OpeningCoroutine;

		public void CloseActivePanel()
		{
			if (ActivePanel != null && ActivePanel.Entered)
			{
				ActivePanel.Close();
			}
		}

		System.Collections.IEnumerator OpenNodePanel(ServerData.Map.Nodes.INodeData node)
		{
			var landmarkNode = node as ServerData.Map.Nodes.LandmarkNode;

			// If the node is a conquerable landmark, poll the server for its leaderboard
			if (landmarkNode != null)
			{
				var landmark = landmarkNode.GetDescription();
				if (!landmark.IsLocked)
				{
					// The leaderboard is refreshed only for unlocked landmarks that are contested
					// or out of date.
					if (landmark.IsContested || landmark.IsBattleOutOfDate)
					{
						NetMsg.CallbackDelegate cb = (NetMsg.Response r) => NodePanel.InjectWithLandmarkLeaderboard(landmarkNode, r);
						LandmarkMessages.Refresh(landmark.id, true, cb);
					}
				}
			}

			// Wait a split second before the node map panel opens. The data fetching above should be complete before then, making
			// it so nothing crazy happens if the data fetch doesn't finish in time
			yield return new WaitForSeconds(0.3f);

            // Request a scouting report if the player isn't already on the node's tile.
			if(node.IsScoutable())
            {
                // Tiles are compared by world position; no scouting report is requested for the
                // player's own tile.
                if(node.Tile.ToWorldPosition() != Character.Instance.worldTile.ToWorldPosition())
                {
                    RaidingPartyMessages.GetLatestScoutingReport(
                        nodeID: node.Id,
                        success: _ => { },
                        error: ErrorPanel.DoStandardError);
                }
            }

            var nodePanel = UIMgr.Instance.FindPanel<NodePanel>();
			nodePanel.OpenWithNode(node);
			ActivePanel = nodePanel;
			// Cleared when done so that another open can be started.
			OpeningCoroutine = null;
		}

		/// <summary>
		/// Uses the same 0.3 second delay as node panels.
		/// </summary>
		System.Collections.IEnumerator OpenEmptyTilePanel(WorldTile tile)
		{
			yield return new WaitForSeconds(0.3f);

			ActivePanel = EmptyTilePanel.View(tile);
			OpeningCoroutine = null;
		}

		void OnActivePanelClosed()
		{
			// Raised for any active panel, whatever its type.
			GameEventManager.Raise(new PanelClosedEvent());
		}
	}
}
