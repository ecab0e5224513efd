/*
 * Zooms a camera by sliding it in its parent's local space, driven by the mouse wheel and pinch
 * events. Each step clamps CurrentZoom to the limits, repositions the camera and records a
 * per-second rate that UpdateZoom keeps applying and damping while no finger is down. With no
 * Update of its own, wheel input and coasting advance only when UpdateZoom is called.
 */
using UnityEngine;

namespace Map.CameraBehaviours
{
    public class MapCameraZoomer : MonoBehaviour
    {
        public Camera ZoomCamera;		// The camera that will zoom

	    [HideInInspector]
        public float MininumZoom = 1.6f;
	    [HideInInspector]
        public float MaximumZoom = 22f;
	
	    private float CurrentZoom;

	    private float MouseZoomFactor = 2f;
        private float PinchZoomFactor = 0.1f;
        private float ZoomDampeningPerSecond = 2f;
        private float ZoomVelocityFactor = 1f;
	    private float ZoomVelocity;

	    private float LastZoomApplied;

	    [HideInInspector]
        public float ZoomDepthMove = -65;
        private float StopZoomVelocity = 1f;
	    private Vector3 StartingCameraLocalPosition;

        private void Awake()
        {
            StartingCameraLocalPosition = ZoomCamera.transform.localPosition;
        }

        private void OnEnable()
        {
            TouchManager.OnPinch += PinchZoom;
        }

        private void OnDisable()
        {
            ClearVelocities();

            TouchManager.OnPinch -= PinchZoom;
        }

	    public void UpdateZoom()
	    {
	        ProcesMouseWheelZoom();

	        if (TouchManager.Fingers.Count == 0) {
	            UpdateVelocities();
	        }
	    }

        private void ProcesMouseWheelZoom()
        {
            float scrollAmount = UnityEngine.Input.GetAxis( "Mouse ScrollWheel" );

            if ( scrollAmount != 0.0f ) {
                Vector3 mp = UnityEngine.Input.mousePosition;

                if ( !( mp.x < 0.0f ) && !( mp.x > Screen.width ) && !( mp.y < 0.0f ) && !( mp.y > Screen.height )) {
                    // Scrolling up lowers the zoom value and moves closer; a 0.1 scroll changes it
                    // by −0.2, and only while the pointer is inside the screen.
                    Zoom( scrollAmount * MouseZoomFactor * -1 );
                }
            }
        }

        public float PercentZoomedIn
        {
            // Maps zoom to 1 at MininumZoom and 0 at MaximumZoom, e.g. 11.8 gives 1 − 10.2/20.4 =
            // 0.5; the setter inverts it back.
            get { return 1.0f - ( ( CurrentZoom - MininumZoom ) / ( MaximumZoom - MininumZoom ) ); }
            set { SetZoomScalar( 1.0f - value ); }
        }

	    public void SetZoomScalar(float zoom)
	    {
	        float targetZoom = MininumZoom + ((MaximumZoom - MininumZoom) * Mathf.Clamp01(zoom));
	        CurrentZoom = Mathf.Clamp(targetZoom, MininumZoom, MaximumZoom);
	        ZoomCamera.transform.localPosition = CalculateZoomPosition(CurrentZoom);
	    }

	    public void PinchZoom(float pinch)
        {
            float zoomChange = (pinch * (PinchZoomFactor * 32f)) * -1;
            Zoom(zoomChange);
        }

	    private void Zoom(float amount)
	    {
	        CurrentZoom = Mathf.Clamp(CurrentZoom + amount, MininumZoom, MaximumZoom);
	        Vector3 targetZoom = CalculateZoomPosition(CurrentZoom);
	        ZoomCamera.transform.localPosition = targetZoom;

	        LastZoomApplied = amount;
	        // Converts the step to a per-second rate, e.g. 0.32 over a 0.016 s frame is about 20;
	        // the 0.0001 avoids dividing by zero.
	        ZoomVelocity = LastZoomApplied * (ZoomVelocityFactor / (Time.deltaTime + 0.0001f));
	    }

	    private Vector3 CalculateZoomPosition(float currentZoom)
	    {
	        // x and y scale with zoom while z shifts by ZoomDepthMove in proportion to zoom over
	        // the maximum, e.g. start (0,2,−3) at zoom 11 gives (0,22,−35.5).
	        Vector3 position = StartingCameraLocalPosition * currentZoom;
	        position.z = StartingCameraLocalPosition.z + (ZoomDepthMove*(currentZoom/MaximumZoom));
	        return position;
	    }

	    private void ClearVelocities()
	    {
	        ZoomVelocity = 0;
	    }

	    private void UpdateVelocities()
	    {
	        if (Mathf.Abs(ZoomVelocity) > StopZoomVelocity) {
	            float deltaTime = Time.smoothDeltaTime;

	            // Zoom overwrites ZoomVelocity with this step's rate, so the damping below acts on
	            // that value; coasting stops once its magnitude is 1 or less.
	            Zoom(ZoomVelocity * deltaTime);
	            ZoomVelocity -= ZoomVelocity * ZoomDampeningPerSecond * deltaTime;
	        }
	    }
    }
}
