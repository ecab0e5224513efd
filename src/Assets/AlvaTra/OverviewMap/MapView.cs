/*
 * Unity view for the overview map. It owns the ScrollRect whose content is the map and the
 * container that markers are parented to. InputController sets the content and marker scales
 * through it. MarkerController adds markers, which are placed by their world tile as a fraction of
 * the content size. RemoveAllMarkers hands each tracked marker back through the marker controller.
 * ScreenPointToContent maps taps back into those same fractions.
 */
using System.Collections.Generic;
using Core.Utility.GameEvents;
using UI.Panels;
using UnityEngine;
using UnityEngine.UI;
using Validation;

namespace Assets.AlvaTra.OverviewMap
{
    public class MapView : MonoBehaviour, IMapView
    {
        [Required("OverviewMapView missing ScrollRect")]
        public ScrollRect scrollRect;
        public RectTransform marksContainer;

        /// <summary>
        /// Markers currently on the map, newest first. Zoom changes rescale every one of them, and
        /// RemoveAllMarkers recycles them.
        /// </summary>
        public LinkedList<IMarker> activeMarkers = new LinkedList<IMarker>();
        
        private IMarkerController _markerController;
        
        public void SetMarkerController(IMarkerController aMarkerController)
        {
            _markerController = aMarkerController;
        }

        public void SetScrollRectContentLocalScale(Vector3 localScale)
        {
            scrollRect.content.transform.localScale = localScale;
        }

        public void SetMarkersRectContentLocalScale(Vector3 localScale)
        {
            LinkedListNode<IMarker> node;

            // Walks every node, so markers added after a zoom only get the marker scale on the
            // next Zoom call.
            for (node = activeMarkers.First; node != null; node = node.Next)
            {
                IMarker marker = node.Value;
                marker.gameObject.transform.localScale = localScale;
            }
        }

        public void AddMarker(IMarker im)
        {
            if (im != null)
            {
                var rectT = im.GetRectTransform();
                // With false the marker keeps its local values rather than its world position, and
                // it is then placed by anchored position below.
                im.gameObject.transform.SetParent(marksContainer, false);

                if (rectT != null)
                {
                    var mapContentCoords = WorldTileCoordsToMapContentCoords(im);
                    
                    // Fractions times content size give the offset from the marker's anchor. Tile
                    // (128, 512) on 2048x1024 content gives fractions (0.25, 0.5), so the offset
                    // is (512, 512).
                    rectT.anchoredPosition = new Vector3(mapContentCoords.x * scrollRect.content.rect.width, mapContentCoords.y * scrollRect.content.rect.height, 0);
                }
            }

            activeMarkers.AddFirst(im);
        }

        public void RemoveAllMarkers()
        {
            LinkedListNode<IMarker> node;

            for (node = activeMarkers.First; node != null; node = node.Next)
            {
                IMarker marker = node.Value;
                // _markerController is reached only when the list is not empty. On the first
                // InitializeMarkers the list is empty, so SetMarkerController may follow it, as
                // OverviewMap does.
                _markerController.RecycleMarker(marker);
            }

            // The nodes are cleared only after the walk, since clearing first would leave nothing
            // to recycle.
            activeMarkers.Clear();
        }

        /// <summary>
        /// The inverse of WorldTileCoordsToMapContentCoords: a screen point becomes 0 to 1 across
        /// the content, from its bottom-left corner. Points outside the content give false.
        /// </summary>
        public bool ScreenPointToContent(Vector2 screenPosition, out Vector2 resultPosition)
        {
            RectTransform content = scrollRect.content;

            // An overlay canvas has screen points as its world points; a canvas drawn by a camera
            // goes through that camera, which for the UI is orthographic, so depth does not matter.
            Vector3 worldPosition = screenPosition;
            Camera canvasCamera = scrollRect.GetComponentInParent<Canvas>().worldCamera;
            if (canvasCamera != null)
            {
                worldPosition = canvasCamera.ViewportToWorldPoint(new Vector3(screenPosition.x / Screen.width, screenPosition.y / Screen.height, 0f));
            }

            Vector2 localPosition = content.InverseTransformPoint(worldPosition);
            Rect contentRect = content.rect;

            // The rectangle's minimum corner is subtracted before dividing. With xMin -512 and
            // width 1024, local x 0 gives 0.5.
            resultPosition = new Vector2((localPosition.x - contentRect.xMin) / contentRect.width, (localPosition.y - contentRect.yMin) / contentRect.height);
            return resultPosition.x >= 0f && resultPosition.x <= 1f && resultPosition.y >= 0f && resultPosition.y <= 1f;
        }

        public Vector2 WorldTileCoordsToMapContentCoords (IMarker im)
        {
            // Tile x is divided by 512 and y by 1024, the same factors GotoTap multiplies by.
            return new Vector2 (im.GetLocation().x / 512f, im.GetLocation().y / 1024f);
        }

        GameObject IMapView.gameObject
        {
            get { return gameObject; }
        }
    }
}
