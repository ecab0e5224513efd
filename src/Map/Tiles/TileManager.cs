/*
 * Turns VirtualizeScene region events into per-tile events. While enabled it listens to the
 * scene's load, unload, visibility and bounds events. For each region event it raises the matching
 * handler once for each of the 256 tiles in the region. On a bounds change it passes the
 * bottom-left view tile to the area-of-interest and node data managers.
 */
using ServerData.Map.Nodes;
using UnityEngine;

namespace Map.Tiles {
	public class TileManager : MonoBehaviour
	{
		public delegate void WorldTileChangedHandler(WorldTile tile);

		public VirtualizeScene Scene;

		public WorldTileChangedHandler WorldTileLoaded;
		public WorldTileChangedHandler WorldTileUnloaded;

		public WorldTileChangedHandler WorldTileVisible;
		public WorldTileChangedHandler WorldTileHidden;

		private void Start()
		{
			// The camera is moved to the character's tile first; the first bounds update runs only
			// in the full game.
			MapCamera.Instance.GotoInstant(Character.Instance.worldTile);
			if (GameInit.isFullGame) {
				OnBoundsChanged();
			}
		}

		void OnEnable()
		{
			Scene.OnCellVisibilityChange += OnCellVisibilityChange;
			Scene.OnCellLoad += OnRegionLoaded;
			Scene.OnCellUnload += OnRegionUnloaded;
			Scene.OnBoundsChanged += OnBoundsChanged;
		}

		void OnDisable()
		{
			Scene.OnCellVisibilityChange -= OnCellVisibilityChange;
			Scene.OnCellLoad -= OnRegionLoaded;
			Scene.OnCellUnload -= OnRegionUnloaded;
			Scene.OnBoundsChanged -= OnBoundsChanged;
		}

		void OnBoundsChanged()
		{
			AreaOfInterestManager.instance.UpdateAOIFromCameraFocusPoint(Scene.bottomLeftViewTile);
			NodeDataManager.instance.OnCameraFocusedWorldTileChange(Scene.bottomLeftViewTile);
		}

		void OnCellVisibilityChange(VirtualizeScene.Region region)
		{
			if (region.isVisible) {
				HandleRegionChanged(region, WorldTileVisible);
			} else {
				HandleRegionChanged(region, WorldTileHidden);
			}
		}

		void OnRegionUnloaded(VirtualizeScene.Region region)
		{
			HandleRegionChanged(region, WorldTileUnloaded);
		}

		void OnRegionLoaded(VirtualizeScene.Region region)
		{
			HandleRegionChanged(region, WorldTileLoaded);
		}

		void HandleRegionChanged(VirtualizeScene.Region region, WorldTileChangedHandler tileEventHandler)
		{
			// With no listener or no region, no events are raised. Otherwise tiles go out column
			// by column, from local (0,0), (0,1) through (15,15), each paired with the region's
			// location.
			if (tileEventHandler != null && region != null) {
				const int tileColumns = 16;
				const int tileRows = 16;
				for (int c = 0; c < tileColumns; c++) {
					for (int r = 0; r < tileRows; r++) {
						tileEventHandler.Invoke(new WorldTile(region.loc, new LocalTile(c, r)));
					}
				}
			}
		}
	}
}
