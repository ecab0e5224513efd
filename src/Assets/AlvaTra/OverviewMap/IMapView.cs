/*
 * Defines what a map presenter can ask of the view: scaling the scroll and marker content,
 * converting a screen point into content coordinates with a success flag, and managing the marker
 * objects.
 */
using UnityEngine;

namespace Assets.AlvaTra.OverviewMap
{
    public interface IMapView
    {
        void SetScrollRectContentLocalScale(Vector3 localScale);
        
        void SetMarkersRectContentLocalScale(Vector3 localScale);

        bool ScreenPointToContent(Vector2 screenPosition, out Vector2 resultPosition);

        void SetMarkerController(IMarkerController markerController);

        void RemoveAllMarkers();

        void AddMarker(IMarker im);

        GameObject gameObject { get; }
    }
}
