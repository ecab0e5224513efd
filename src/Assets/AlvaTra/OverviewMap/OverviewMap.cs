/*
 * Unity entry point for the overview map. Start builds the marker and input controllers once and
 * leaves input in the exited state. Each OnEnter rebuilds the model from current game data and
 * respawns the markers. It then wires the view to the marker controller, re-enables input and
 * scrolls so the player's marker is centred. Update forwards every frame to the input controller.
 */
using UnityEngine;
using Validation;

namespace Assets.AlvaTra.OverviewMap
{
    public class OverviewMap : MonoBehaviour
    {
        [Required("OverviewMap missing View")]
        public MapView view;

        [Required("OverviewMap missing MarkerFactory")]
        public MarkerFactory markerFactory;

        [HideInInspector]
        public InputController inputController;
        private MarkerController _markerController;

        private void Start()
        {
            var model = new OverviewMapModel(GameData.Instance.landmarks, Character.Instance);
            _markerController = new MarkerController(view, model, markerFactory);

            inputController = new InputController(view);

            // Ending Start with OnExit unsubscribes touch input and re-enables the map camera
            // until OnEnter is called.
            OnExit();
        }

        public void OnEnter()
        {
            // The model is rebuilt on each entry, so the markers reflect the landmarks and
            // character as they are now.
            var model = new OverviewMapModel(GameData.Instance.landmarks, Character.Instance);

            _markerController.SetData(model);
            _markerController.InitializeMarkers();
            view.SetMarkerController(_markerController);

            inputController.OnEnter();
            // Centring must follow InitializeMarkers, because characterMarker is only set there.
            CenterOnMarker(_markerController.characterMarker);
        }

        public void OnExit()
        {
            inputController.OnExit();
        }

        private void Update()
        {
            inputController.Update();
        }

        public void TouchManagerSubscribe()
        {
            inputController.TouchManagerSubscribe();
        }

        public void TouchManagerUnSubscribe()
        {
            inputController.TouchManagerUnSubscribe();
        }

        void CenterOnMarker(IMarker marker)
        {
            Vector2 scrollPoint = view.scrollRect.content.InverseTransformPoint (marker.GetRectTransform().position);
            // Negating the marker's local point and multiplying by the zoom moves the content so
            // the marker lands at the content's origin. Local (100, 50) at zoom 2 gives position
            // (-200, -100).
            scrollPoint = -scrollPoint * view.scrollRect.content.transform.localScale.x;
            view.scrollRect.content.transform.localPosition = scrollPoint;
        }
    }
}
