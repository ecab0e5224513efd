/*
 * Drives zoom and tap navigation on the overview map. The owner calls OnEnter, Update every frame
 * and OnExit. Mouse wheel and pinch input both go through Zoom, which clamps the zoom and scales
 * the map content up while scaling markers down. Each Zoom also records a velocity, and
 * UpdateVelocities keeps coasting with it once no finger is down. A tap on the content becomes
 * world tile coordinates, which are raised as a MapOverviewCurrentWorldTileChangedEvent.
 */
using Core.Utility.GameEvents;
using UnityEngine;

namespace Assets.AlvaTra.OverviewMap
{
    public class InputController : IInputController
    {
        private float currentZoom = 1F; // starting zoom level
        private float zoomIn = 3F;      // Max zoom level
        private float zoomOut = 1F;     // min zoom level. 1 looks good as there's no empty space

        /// <summary>
        /// Zoom units per second. Every Zoom call sets it from the amount applied, and
        /// UpdateVelocities spends it as inertia; zero means no coasting.
        /// </summary>
        private float _zoomVelocity;
        [HideInInspector]
        public Vector3 _startingCameraLocalPosition;
        [HideInInspector]
        public Vector3 _endCameraLocalPosition;

        private float pinchZoomRate = 0.1f;
        private float zoomVelocityFactor = 1F;
        private float haltUnderZoomVelocity = 1F;
        private float zoomDampeningPerSecond = 2F;
        private float _lastZoomApplied;
        [HideInInspector]
        public GameObject ignoreTapObject;
        private float mouseZoomRate = -0.75f;
        private Vector3 tempScale = Vector3.zero;

        public InputController(IMapView view)
        {
            View = view;
        }

        public IMapView View { get; private set; }

        public void OnEnter()
        {
            // Zoom(0) reapplies the stored zoom to the content and markers, and it zeroes the
            // velocity because the velocity comes from the amount.
            Zoom(0f);
            TouchManagerSubscribe();
        }

        public void OnExit()
        {
            // The map camera is re-enabled on exit.
            if (MapCamera.Instance != null)
            {
                MapCamera.Instance.enabled = true;
            }

            ClearVelocities();
            TouchManagerUnSubscribe();
        }

        public void Update()
        {
            // Any finger on screen cancels coasting, so the gesture alone drives the zoom.
            if (TouchManager.Fingers.Count > 0)
            {
                ClearVelocities();
            }

            // Check for mouse and pad ScrollWheel
            float mouseWheel = Input.GetAxis("Mouse ScrollWheel");
            if (mouseWheel != 0)
            {
                // mouseZoomRate is negative and is negated again here, so a positive wheel value
                // zooms in: 0.2 gives Zoom(0.15).
                Zoom(mouseWheel * mouseZoomRate * -1f);
            }

            if (TouchManager.Fingers.Count == 0)
            {
                UpdateVelocities();
            }
        }

        public void TouchManagerSubscribe()
        {
            TouchManager.OnPinch += PinchZoom;
            TouchManager.OnFingerTap += GotoTap;
        }

        public void TouchManagerUnSubscribe()
        {
            TouchManager.OnPinch -= PinchZoom;
            TouchManager.OnFingerTap -= GotoTap;
        }

        public void PinchZoom(float pinch) { /* Pinch is between -1 & 1.*/
            // The sign is flipped, so a positive pinch zooms out. With ScalingFactor 32 and pinch
            // 0.5 the amount is 0.5 * 0.1 * 1 * -1 = -0.05.
            float zoomAmount = pinch * (pinchZoomRate * (32F / TouchManager.ScalingFactor) )* -1;
            Zoom(zoomAmount);
        }

        private void Zoom(float amount)
        {
            // The zoom stays between 1 and 3. The velocity below still uses the requested amount,
            // not the clamped change.
            currentZoom = Mathf.Clamp(currentZoom + amount, zoomOut, zoomIn);

            CalculateZoomScale(currentZoom);

            View.SetScrollRectContentLocalScale(tempScale);

            // Markers get the reciprocal scale, so at zoom 2 they are scaled 0.5 inside content
            // scaled 2 and keep their on-screen size.
            Vector3 scale = new Vector3 (1/currentZoom, 1/currentZoom, 0);
            View.SetMarkersRectContentLocalScale(scale);

            _lastZoomApplied = amount;
            // Velocity is the step divided by the smoothed frame time. A 0.05 step at 0.02 s gives
            // 2.5 per second.
            _zoomVelocity = _lastZoomApplied * (zoomVelocityFactor / Time.smoothDeltaTime);
        }

        private void CalculateZoomScale(float currentZoom)
        {
            tempScale = new Vector3(currentZoom, currentZoom, 0);
        }

        public void UpdateVelocities()
        {
            if (Mathf.Abs(_zoomVelocity) > haltUnderZoomVelocity)
            {
                float deltaTime = Time.smoothDeltaTime;

                Zoom(_zoomVelocity * deltaTime);
                // Each frame the velocity loses twice the frame time as a fraction. At dt 0.02, 10
                // becomes 9.6, and coasting stops once it is no more than 1 in size.
                _zoomVelocity -= _zoomVelocity * zoomDampeningPerSecond * deltaTime;
            }
        }

        private void ClearVelocities()
        {
            _zoomVelocity = 0F;
        }

        public void GotoTap(InputFinger finger)
        {
            // Taps on ignoreTapObject or on any button do not move the map.
            if (finger.IsGameObjectHit(ignoreTapObject) || finger.IsOverAnyButton()) return;

            var worldTilePos = Vector2.zero;
            var didConvert = View.ScreenPointToContent(finger.ScreenPosition, out worldTilePos);
            
            if (!didConvert) return;

            // Content fractions scale to tiles by 512 across and 1024 up and are truncated. (0.25,
            // 0.5) gives tile (128, 512).
            int worldTileX = (int) (worldTilePos.x * 512f);
            int worldTileY = (int) (worldTilePos.y * 1024f);

            GameEventManager.Raise<MapOverviewCurrentWorldTileChangedEvent>(new MapOverviewCurrentWorldTileChangedEvent(new Vector2(worldTileX, worldTileY)));
        }
    }
}
