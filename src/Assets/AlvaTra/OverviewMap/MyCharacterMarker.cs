/*
 * Overview map marker for the player's character. It is placed at the character's world tile, and
 * a click sends the map camera back to base and closes the overview panel.
 */
using UI.Panels;
using UnityEngine.Events;

namespace Assets.AlvaTra.OverviewMap
{
    internal class MyCharacterMarker : MarkerBase
    {
        public Character character;
		
        public override WorldTile GetLocation ()
        {
            return character.worldTile;
        }

		public void SetData (Character iCharacter)
		{
            btn.onClick.AddListener (OnBtnClick);
            character = iCharacter;
		}

        public void OnBtnClick ()
        {
            MapCamera.Instance.GoToBase ();
            UIMgr.Instance.FindPanel<HudOverviewMap>().Close();
        }
    }
}
