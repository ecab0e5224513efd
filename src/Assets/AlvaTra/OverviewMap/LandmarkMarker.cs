/*
 * Overview map marker for a landmark. SetData wires the click, label and lock icon, and a click
 * jumps the map camera straight to the landmark's tile and closes the overview panel.
 */
using ServerData.Landmark;
using TMPro;
using UI.Panels;
using UnityEngine.Events;

namespace Assets.AlvaTra.OverviewMap
{
    internal class LandmarkMarker : MarkerBase
    {
        public Landmark landmark;
		
        public override WorldTile GetLocation ()
        {
            // The marker is placed from this tile, so landmark must be set before
            // MapView.AddMarker.
            return landmark.tile;
        }

		public void SetData (Landmark iLandmark)
		{
            btn.onClick.AddListener (OnBtnClick);
            landmark = iLandmark;
            label.text = landmark.name;
            lockedIcon.gameObject.SetActive (landmark.IsLocked);
		}

        public void OnBtnClick ()
        {
            MapCamera.Instance.GotoInstant (landmark.tile);
            UIMgr.Instance.FindPanel<HudOverviewMap>().Close();
        }
    }
}
