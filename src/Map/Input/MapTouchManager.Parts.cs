using Core.Utility.GameEvents;
using Map.Tiles.Objects;
using UnityEngine;

namespace Map.Input
{
    public partial class MapTouchManager
    {
        /// <summary>
        /// Casts the finger's ray from TouchCamera into clickMask. A selectable map object hit by it
        /// is reported as touched; otherwise the touch is reported at the ground point under the
        /// finger.
        /// </summary>
        public void DoSelect(InputFinger finger)
        {
            // ViewportPointToRay takes 0..1 coordinates, so the pixel position is divided by the
            // screen size first.
            Vector2 normalized = finger.ScreenPosition;
            normalized.x /= Screen.width;
            normalized.y /= Screen.height;

            ray = TouchCamera.ViewportPointToRay(normalized);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 2000f, (int)clickMask))
            {
                MapTileObject touchedObject = hit.collider.GetComponentInParent<MapTileObject>();
                if (touchedObject != null)
                {
                    GameEventManager.Raise(new MapTouchedEvent(touchedObject));
                    return;
                }
            }

            GameEventManager.Raise(new MapTouchedEvent(VirtualizeScene.GetPointAtHeight(ray, 0f)));
        }
    }
}
