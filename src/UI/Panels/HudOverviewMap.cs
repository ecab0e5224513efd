using Assets.AlvaTra.OverviewMap;
using Core.Utility.GameEvents;
using UnityEngine;

namespace UI.Panels
{
    /// <summary>
    /// The full-screen overview map opened from the HUD. The map itself is the OverviewMap on this
    /// panel; a tap on it opens the goto popup with the tapped tile filled in.
    /// </summary>
    public class HudOverviewMap : UIPanel
    {
        public OverviewMap overviewMap;

        public override UIConfig.LayerNames Layer
        {
            get { return UIConfig.LayerNames.Panel; }
        }

        public override void Awake()
        {
            base.Awake();
            EscapeButton.onClick.AddListener(Close);
        }

        protected override void OnDestroy()
        {
            EscapeButton.onClick.RemoveListener(Close);
            base.OnDestroy();
        }

        protected override void OnEnter()
        {
            base.OnEnter();
            overviewMap.OnEnter();
            GameEventManager.AddListener<MapOverviewCurrentWorldTileChangedEvent>(OnWorldTileTapped);
        }

        protected override void OnExit()
        {
            base.OnExit();
            GameEventManager.RemoveListener<MapOverviewCurrentWorldTileChangedEvent>(OnWorldTileTapped);
            overviewMap.OnExit();
        }

        /// <summary>
        /// Gives touch input back to the map, after a popup over it has taken it.
        /// </summary>
        public void TouchManagerSubscribe()
        {
            overviewMap.TouchManagerSubscribe();
        }

        /// <summary>
        /// The map stops taking touches while the goto popup is over it; GotoPanel subscribes it
        /// again when it closes.
        /// </summary>
        private void OnWorldTileTapped(MapOverviewCurrentWorldTileChangedEvent tileEvent)
        {
            overviewMap.TouchManagerUnSubscribe();
            UIMgr.Instance.FindPanel<GotoPanel>().EnterWithCoordinates(tileEvent.CurrentWorldTile);
        }
    }
}
