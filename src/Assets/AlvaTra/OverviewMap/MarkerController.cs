/*
 * Builds the marker set for the overview map from the model. InitializeMarkers first clears the
 * view, which recycles through this controller to the factory. It then spawns the player's marker
 * and one marker per landmark from the factory and adds each to the view.
 */
namespace Assets.AlvaTra.OverviewMap
{
    public class MarkerController : IMarkerController
    {
        public MarkerController(IMapView view, IOverviewMapModel model, MarkerFactory mk)
        {
            View = view;
            Model = model;
            MarkerFactory = mk;
        }

        public IOverviewMapModel Model { get; private set; }

        public IMapView View { get; private set; }

        public MarkerFactory MarkerFactory { get; private set; }

        public IMarker characterMarker { get; private set; }

        public void SetMarkerFactory(MarkerFactory mk)
        {
            MarkerFactory = mk;
        }

        public void SetData(IOverviewMapModel data)
        {
            Model = data;
        }

        public void InitializeMarkers()
        {
            // Clearing first returns the previous markers to the pool before new ones are spawned.
            View.RemoveAllMarkers();
            SetMyPlayerMarker();
            SetupLandmarkMarkers();
        }

        public void RecycleMarker(IMarker marker)
        {
            MarkerFactory.RecycleMarker(marker);
        }

        void SetMyPlayerMarker()
        {
            // Kept so OverviewMap can centre the map on it after setup. The factory returns null
            // when the pool or a prefab is missing.
            characterMarker = MarkerFactory.InstanceMyCharacterMarker(Model.Character);
            View.AddMarker(characterMarker);
        }

        void SetupLandmarkMarkers()
        {
            int length = Model.Landmarks.landmarks.Count;

            for (int i = 0; i < length; i++)
            {
                var marker = MarkerFactory.InstanceLandmarkMarker(Model.Landmarks.landmarks [i]);
                View.AddMarker(marker);
            }
        }
    }
}
