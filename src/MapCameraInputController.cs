/*
 * Pans a camera root over a plane with one-finger drags and zooms by moving the camera's local
 * position with pinch or mouse wheel, then keeps both motions gliding with decaying velocity once
 * no finger is down. Touch input arrives as TouchManager events, while ProcessInput polls the
 * wheel and runs momentum, so it must be called each frame after SubscribeInputs. The constructor
 * records the camera's starting local position, from which every zoom position is scaled, and
 * Start derives the aspect-scaled pan bounds that ClampCameraRootPosition uses.
 */
using System;
using UnityEngine;

public class MapCameraInputController
{
    [Serializable]
    public class ControlVariables
    {
        /// <summary>
        /// Base bounds; CalculateSurfaceOffset scales them by aspect into surfaceMin and
        /// surfaceMax, whose x clamps world x and whose y clamps world z.
        /// </summary>
        public Vector2 surfaceMinPos = new Vector2(35f, 34f);
        public Vector2 surfaceMaxPos = new Vector2(5085f, 10090f);
        public Vector2 surfaceMin = new Vector2(0f, 0f);
        public Vector2 surfaceMax = new Vector2(0f, 0f);
        public float _mouseZoomFactor = 2f;
        public float _pinchZoomFactor = 0.1f;
        public float _dollyAndTrukVelocityFactor = 0.25f;
        public float _zoomVelocityFactor = 1f;
        public float _dollyAndTruckDampeningPerSecond = 2f;
        public float _zoomDampeningPerSecond = 2f;
        public float _haltUnderDollyAndTruckVelocity = 1.5f;
        public float _haltUnderZoomVelocity = 1f;
        public float _zoomDepthMove = -65;
    }

    //control variables
    ControlVariables cV = new ControlVariables();

    Camera _camera = null;
    Transform _cameraRoot = null;
    Plane _surface = default(Plane);
    float _minZoom = 0f;
    float _maxZoom = 0f;
    /// <summary>
    /// Zoom multiplier kept within [_minZoom, _maxZoom]; it starts at _minZoom.
    /// </summary>
    float _currentZoom = 0f;
    Vector3 _dollyAndTruckVelocity = Vector3.zero;
    float _zoomVelocity = 0f;
    float _lastZoomApplied = 0f;
    Vector3 _lastDollyAndTruckApplied = Vector3.zero;
    Vector2 _previousP1 = Vector2.zero, _previousP2 = Vector2.zero;
    [HideInInspector]
    public Vector3 _startingCameraLocalPosition = Vector3.zero;
    [HideInInspector]
    public Vector3 _endCameraLocalPosition = Vector3.zero;
    Vector3 tempPos = Vector3.zero;

    /// <summary>
    /// Cached so the bounds are recomputed only when the aspect changes.
    /// </summary>
    float _lastAspect = 0;

    public MapCameraInputController(
        Camera camera,
        Transform cameraRoot,
        Plane surface,
        float minZoom = 1f,
        float maxZoom = 20f,
        float _zoomDepthMove = -65f)
    {
        _camera = camera;
        _cameraRoot = cameraRoot;
        _surface = surface;
        _minZoom = minZoom;
        _maxZoom = maxZoom;
        cV._zoomDepthMove = _zoomDepthMove;
        _currentZoom = _minZoom;

        // Captured before any zoom, since CalculateZoomPosition scales this value and would
        // compound if read after a move.
        _startingCameraLocalPosition = camera.transform.localPosition;
    }

    public void AssignControlVariables(ControlVariables newCV)
    {
        // Replaces the whole set; its surfaceMin and surfaceMax stay as given until
        // CalculateSurfaceOffset runs, which happens only in Start or on an aspect change.
        cV = newCV;
    }
    public void Start()
    {
        CalculateSurfaceOffset();
    }

    public void SubscribeInputs()
    {
        // Each call adds the handlers again, so subscribing twice would apply each drag and pinch
        // twice.
        TouchManager.OnSoloDrag += DollyAndTruck;
        TouchManager.OnPinch += PinchZoom;
        TouchManager.OnFingerDown += ClearRemainingVelocity;
    }

    public void UnSubscribeInputs()
    {
        TouchManager.OnSoloDrag -= DollyAndTruck;
        TouchManager.OnPinch -= PinchZoom;
        TouchManager.OnFingerDown -= ClearRemainingVelocity;
    }

    public void ProcessInput()
    {
        // Any finger down zeroes momentum every frame so a glide never fights a live touch.
        if (TouchManager.Fingers.Count > 0)
        {
            ClearVelocities();
        }
        // With TouchManager.lastFingerCount at 1, the latest pan step is turned into momentum.
        if (TouchManager.lastFingerCount == 1)
        {
            SetDollyVelocity();
        }
        float mouseWheelAxisValue = Input.GetAxis("Mouse ScrollWheel");
        if (mouseWheelAxisValue != 0)
        {
            Vector3 mPos = Input.mousePosition;
            bool inMouse = true;
            // The wheel zooms only while the pointer is inside the window; the sign flip makes a
            // positive axis of 0.1 with factor 2 zoom by -0.2.
            inMouse &= (mPos.x >= 0 && mPos.x <= Screen.width);
            inMouse &= (mPos.y >= 0 && mPos.y <= Screen.height);
            if (inMouse)
            {
                Zoom(mouseWheelAxisValue * cV._mouseZoomFactor * -1);
            }
        }
        // Momentum is applied only with no fingers down.
        if (TouchManager.Fingers.Count == 0)
        {
            UpdateVelocities();
        }
    }

    public float PercentZoomedIn
    {
        // Equals 1 at _minZoom and 0 at _maxZoom: with 1..20 and current zoom 5.75, it is 1 -
        // 4.75/19 = 0.75.
        get { return 1f - ((_currentZoom - _minZoom) / (_maxZoom - _minZoom)); }
        set { SetZoomScalar(1f - value); }
    }

    public void SetZoomScalar(float zoom)
    {
        // The scalar is clamped to 0..1 and lerped: 0.25 with range 1..20 gives 5.75. Unlike Zoom,
        // this sets no zoom velocity.
        float newZoom = _minZoom + ((_maxZoom - _minZoom) * Mathf.Clamp01(zoom));
        _currentZoom = Mathf.Clamp(newZoom, _minZoom, _maxZoom);
        _camera.transform.localPosition = CalculateZoomPosition(_currentZoom);
    }

    public void SetPosition(float x, float y, float z)
    {
        _cameraRoot.position = new Vector3(x, y, z);
    }

    Vector3 ScreenToSurface(Vector3 screenPoint)
    {
        Vector3 vp = screenPoint;
        // Converts pixels to viewport space: (960, 540) on a 1920x1080 screen becomes (0.5, 0.5).
        vp.x /= Screen.width;
        vp.y /= Screen.height;
        Ray ray = _camera.ViewportPointToRay(vp);
        float dist = 0f;
        // After logging, the point at whatever distance Raycast reported is still returned.
        if (!_surface.Raycast(ray, out dist))
        {
            Debug.LogError("Error - camera does not appear " +
                "to be pointed at surface. pos:" +
                _camera.transform.position + "  rot:" +
                (_camera.transform.rotation.eulerAngles));
        }
        return (ray.GetPoint(dist));
    }

    void DollyAndTruck(Vector2 drag)
    {
        // A drag moves the camera only if the raw delta exceeds one pixel, the scaled delta's
        // squared length exceeds the halt threshold, and no GUI is in use.
        if (TouchManager.DragDelta.magnitude > 1f && TouchManager.ScaledSoloDragDelta.sqrMagnitude > cV._haltUnderDollyAndTruckVelocity && !TouchManager.GuiInUse)
        {
            Vector3 prevPos = ScreenToSurface(TouchManager.GetLastCenterOfFingers());
            Vector3 currPos = ScreenToSurface(TouchManager.GetCenterOfFingers());
            // Previous minus current moves the root against the finger, so the surface point under
            // the fingers follows them; SetDollyVelocity reuses this step.
            _lastDollyAndTruckApplied = prevPos - currPos;

            // When UI covers and blocks the world, the step is still recorded but the root stays
            // put.
            if (!(UIMgr.Instance.isCoveringWorld && UIMgr.Instance.IsWorldBlocked()))
                _cameraRoot.position = ClampCameraRootPosition(_lastDollyAndTruckApplied);
        }
    }

    void SetDollyVelocity()
    {
        // A 2-unit step with factor 0.25 at a smooth delta of 0.02 s gives 25 units per second.
        _dollyAndTruckVelocity = _lastDollyAndTruckApplied *
            (cV._dollyAndTrukVelocityFactor / Time.smoothDeltaTime);
    }

    public void PinchZoom(float pinch)
    {
        // Pinch is scaled by factor times 32, 3.2 per unit at the default 0.1, and negated.
        float zoomAmt = pinch * (cV._pinchZoomFactor * 32f) * -1;
        Zoom(zoomAmt);
    }

    void Zoom(float amount)
    {
        _currentZoom = Mathf.Clamp(_currentZoom + amount,
            _minZoom, _maxZoom);
        tempPos = CalculateZoomPosition(_currentZoom);
        _camera.transform.localPosition = tempPos;
        _lastZoomApplied = amount;
        // Velocity comes from the requested amount even when clamping ate it. When
        // UpdateVelocities calls this with v*dt, velocity resets to about v*factor, then is
        // damped: v=10, dt=0.02 gives 10 - 0.4 = 9.6.
        _zoomVelocity = _lastZoomApplied * (cV._zoomVelocityFactor /
            Time.smoothDeltaTime);
    }

    Vector3 CalculateZoomPosition(float currentZoom)
    {
        // x and y scale with zoom, while z moves linearly: a start of (0,10,-5) at zoom 20 of max
        // 20 with depth -65 gives (0,200,-70).
        Vector3 result = _startingCameraLocalPosition * currentZoom;
        result.z = _startingCameraLocalPosition.z + cV._zoomDepthMove * (currentZoom / _maxZoom);
        return result;
    }

    void ClearVelocities()
    {
        _zoomVelocity = 0f;
        _dollyAndTruckVelocity = Vector3.zero;
    }
    void ClearRemainingVelocity(InputFinger finger)
    {
        // Zeroing the last step on touch stops a tap from flinging with a previous drag's
        // momentum.
        _lastDollyAndTruckApplied = Vector3.zero;
    }

    public void UpdateVelocities()
    {
        // The threshold is compared with squared speed: 1.5 halts below about 1.22 units per
        // second.
        if (_dollyAndTruckVelocity.sqrMagnitude > cV._haltUnderDollyAndTruckVelocity)
        {
            float smoothDelta = Time.smoothDeltaTime;
            _cameraRoot.position = ClampCameraRootPosition(_dollyAndTruckVelocity * smoothDelta);
            // Each frame removes damping times dt of the velocity: 2 * 0.02 = 4%.
            _dollyAndTruckVelocity -= _dollyAndTruckVelocity *
                (cV._dollyAndTruckDampeningPerSecond * smoothDelta);
        }
        if (Mathf.Abs(_zoomVelocity) > cV._haltUnderZoomVelocity)
        {
            float smoothDelta = Time.smoothDeltaTime;
            Zoom(_zoomVelocity * smoothDelta);
            _zoomVelocity -= _zoomVelocity * (cV._zoomDampeningPerSecond * smoothDelta);
        }
    }

    public Vector3 ClampCameraRootPosition(Vector3 newPos)
    {
        // Adjust offset for aspect ratio
        if (Camera.main.aspect != _lastAspect)
            CalculateSurfaceOffset();

        // newPos is a delta added to the current position; y is left unclamped.
        Vector3 result = _cameraRoot.position + newPos;
        result.x = Mathf.Clamp(result.x, cV.surfaceMin.x, cV.surfaceMax.x);
        result.z = Mathf.Clamp(result.z, cV.surfaceMin.y, cV.surfaceMax.y);

        return result;
    }

    public void CalculateSurfaceOffset()
    {
        // Reads Camera.main rather than the controlled camera.
        _lastAspect = Camera.main.aspect;

        Vector4 currentSurface =
            new Vector4(
                cV.surfaceMinPos.x,
                cV.surfaceMinPos.y,
                cV.surfaceMaxPos.x,
                cV.surfaceMaxPos.y);

        // All four bounds scale by aspect / 0.5625: at 0.5625 they stay unchanged, and at 0.75 max
        // x goes from 5085 to 6780.
        Vector4 newSurface = currentSurface * _lastAspect / 0.5625f;

        cV.surfaceMin.x = newSurface.x;
        cV.surfaceMin.y = newSurface.y;
        cV.surfaceMax.x = newSurface.z;
        cV.surfaceMax.y = newSurface.w;
    }
}
