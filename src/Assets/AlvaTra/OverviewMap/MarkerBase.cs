/*
 * Shared base for overview map markers. It holds the button, label and lock icon set in the
 * prefab, exposes the GameObject and RectTransform through IMarker, and leaves GetLocation to each
 * marker type.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.AlvaTra.OverviewMap
{
    internal abstract class MarkerBase : MonoBehaviour, IMarker
    {
        public Button btn;
        public TextMeshProUGUI label;
        public Image lockedIcon;

        GameObject IMarker.gameObject
        {
            get { return gameObject; }
        }

        public abstract WorldTile GetLocation();

        public RectTransform GetRectTransform ()
        {
            return GetComponent<RectTransform>();
        }

        public void Recycle ()
        {
        }
    }
}
