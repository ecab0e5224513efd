/*
 * Declares marker setup and a hook for handing back a single marker.
 */
namespace Assets.AlvaTra.OverviewMap
{
    public interface IMarkerController
    {
        void InitializeMarkers();
        void RecycleMarker(IMarker marker);
    }
}
