/*
 * Drives a map camera rig in which the parent transform carries position and the camera child
 * carries tilt and field of view, all derived from the zoom fraction in Zoomer. Game state and
 * UI-coverage events turn both cameras and the Zoomer and Dragger inputs on or off together.
 * Travel requests go through Goto, which either tweens the parent over time or fades out, jumps
 * and fades back in, and then calls Teleporter.Reset. Every LateUpdate reapplies zoom, tilt and
 * the parent position through SetPosition, which clamps to Bounds and replaces height with a
 * terrain sample. OnPreCull fits the clip planes to a band of world heights and mirrors the field
 * of view and far plane onto worldCam.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections;
using Validation;

[RequireComponent(typeof(Camera))]
public partial class MapCamera : MonoBehaviour {
    public CameraTeleportSettings TeleportSettings;
    public float percentZoom => Zoomer.PercentZoomedIn;

    public void SetPercentZoom(float zoom) => Zoomer.PercentZoomedIn = zoom;

    [Required("Map Camera must have a pointer to the scene")]
    public VirtualizeScene scene;
    public Camera worldCam;

    [HideInInspector] public SLACamera mapSLACamera;
    [HideInInspector] public Camera cam;
    public int lastInputFrame;

    private float curZoom;
    private float curRot;
    private float curFov;
    private float curOffset;
    private Vector3 offsetPos;
    public float InstantTravelDistance = 480f;
    public bool _AdaptiveClipPlanes = true;
    /// <summary>
    /// These placeholders are overwritten in OnEnable with the camera's own clip planes. OnPreCull
    /// restarts from them each frame, and OnDisable restores them.
    /// </summary>
    private float initialNear = 1f;
    private float initialFar = 10f;
    /// <summary>
    /// Filled again on every OnPreCull rather than allocated per frame.
    /// </summary>
    private readonly Plane[] worldPlanes = new Plane[2];
    private readonly Ray[] cornerRays = new Ray[4];

    /// <summary>
    /// x applies fully zoomed in and y fully zoomed out, because UpdateFromZoom lerps by 1 -
    /// PercentZoomedIn. The camera pitches 42° with a 60° field of view when in, and 55° with 38°
    /// when out.
    /// </summary>
    private readonly Vector2 angleAtZoom = new Vector2(42f, 55f);
    private readonly Vector2 fovAtZoom = new Vector2(60f, 38f);
    /// <summary>
    /// All three offsets are equal, so CameraOffset returns (0, 11, -12) at any zoom. Its y is
    /// later replaced by SetPosition.
    /// </summary>
    private readonly Vector3 zoomInOffset = new Vector3(0f, 11f, -12f);
    private readonly Vector3 zoomMiddleOffset = new Vector3(0f, 11f, -12f);
    private readonly Vector3 zoomOutOffset = new Vector3(0f, 11f, -12f);

    /// <summary>
    /// Waits at least one frame, then keeps waiting until Instance is non-null.
    /// </summary>
    public static IEnumerator WaitForCameraInitialization() {
        yield return null; // camera may not have been initialized properly when the scene start, delay until next frame
        while (MapCamera.Instance == null) {
            yield return null;
        }
    }

    private static MapCamera sInstance = null;

    public static MapCamera Instance { get { return sInstance; } }
    private float[] samples = new float[9];

    /// <summary>
    /// Each subscription here is undone in OnDestroy. A null scene is only logged, and GetCamHeight
    /// then treats every sample as height 0.
    /// </summary>
    private void Start() {
        TouchManager.EnsureExists();

        Game.GameController.GameStateChanged += OnGameStateChanged;
        UIMgr.Instance.OnCoveredChanged += OnCoveredChanged;

        Character.Instance.CharacterLocationChanged += OnCharacterLocationChanged;

        if (scene == null) {
            Debug.LogError("Missing scene pointer on Map Camera");
        }
    }

    void OnDestroy() {
        UIMgr.Instance.OnCoveredChanged -= OnCoveredChanged;
        Game.GameController.GameStateChanged -= OnGameStateChanged;
        Character.Instance.CharacterLocationChanged -= OnCharacterLocationChanged;
    }

    public void HandleGameViewEvent(GameViewEvent viewEvent)
    {
        if(!viewEvent.DoGenerateTeleportParams())
        {
            return;
        }

        Teleporter.BuildTeleportParamsForMapAndGoTo(viewEvent);
    }

    /// <summary>
    /// Jumps straight to the tile centre, with no fade and no lerp.
    /// </summary>
    void OnCharacterLocationChanged(WorldTile worldTile) {

        GotoInstant(worldTile.ToWorldPositionCentered());
    }

    void OnCoveredChanged(bool newValue) {
        HandleStateChanges(Game.GameController.State, newValue);
    }

    void OnGameStateChanged(Game.GameState newState) {
        HandleStateChanges(newState, UIMgr.Instance.isCoveringWorld);
    }

    /// <summary>
    /// Each caller passes its own new value and reads the other live. Both cameras and inputs stay
    /// off in BASE or while UI covers the world.
    /// </summary>
    void HandleStateChanges(Game.GameState newState, bool uiCovers) {
        if (newState == Game.GameState.BASE || uiCovers) {
            cam.enabled = false;
            worldCam.enabled = false;
            UnSubscribeInputs();
        } else {
            cam.enabled = true;
            worldCam.enabled = true;
            SubscribeInputs();
        }
    }

    void OnEnable() {
        initialNear = cam.nearClipPlane;
        initialFar = cam.farClipPlane;
    }

    /// <summary>
    /// Restores the clip planes that OnPreCull may have narrowed, so OnEnable captures the authored
    /// values again next time.
    /// </summary>
    void OnDisable() {
        UnSubscribeInputs();

        cam.nearClipPlane = initialNear;
        cam.farClipPlane = initialFar;
    }

    public void SubscribeInputs() {
        Zoomer.enabled = true;
        Dragger.enabled = true;
    }

    public void UnSubscribeInputs() {
        Zoomer.enabled = false;
        Dragger.enabled = false;
    }

    public void GoToBase() {
        GoToBase(percentZoom);
    }

    /// <summary>
    /// Uses the character tile's non-centred world position, unlike OnCharacterLocationChanged.
    /// </summary>
    public void GoToBase(float zoom) {
        WorldTile position = Character.Instance.worldTile;
        Goto(position.ToWorldPosition(), zoom);
    }

    public void GotoInstant(WorldTile ta) {
        Vector3 targetPos = ta.ToWorldPosition() + CameraOffset();
        SetPosition(targetPos);
    }

    public void Goto(WorldTile ta, Action onCompleteCallback = null) {
        Goto(ta, percentZoom, onCompleteCallback);
    }

    public void Goto(WorldTile ta, float zoom, Action onCompleteCallback = null) {
        Goto(ta.ToWorldPosition(), zoom, onCompleteCallback);
    }

    /// <summary>
    /// The offsets are world units added to the tile position before the move.
    /// </summary>
    public void Goto(WorldTile ta, float xOffset, float zOffset, float zoom = 0.5f, Action onCompleteCallback = null) {
        Vector3 pos = ta.ToWorldPosition() + new Vector3(xOffset, 0, zOffset);
        Goto(pos, zoom, onCompleteCallback);
    }

    public void Goto(Vector3 pos, Action onCompleteCallback = null) {
        Goto(pos, percentZoom, onCompleteCallback);
    }

    /// <summary>
    /// Inside the lerp range, the move tweens over a range-based duration. Otherwise
    /// GoToInstantFade jumps, and the zoom argument goes unused on that path.
    /// </summary>
    public void Goto(Vector3 pos, float zoom, Action onCompleteCallback = null) {
        if (TeleportSettings.IsWithinLerpTeleportRange(this.transform.position, pos)) {
            StartCoroutine(GoToLerp(pos, TeleportSettings.GetRangeDuration(pos), zoom, onCompleteCallback));
        } else {
            StartCoroutine(GoToInstantFade(pos, onCompleteCallback));
        }
    }

    public void Zoom(float zoom, float time) {
        StartCoroutine(LerpZoom(zoom, time));
    }

    /// <summary>
    /// SetPosition runs every LateUpdate with the parent's position, so terrain height overrides
    /// the y of this tween while it plays.
    /// </summary>
    public IEnumerator GoToLerp(Vector3 pos, float time = 0f, float zoom = 0.5f, Action onCompleteCallback = null) {
        pos = pos + CameraOffset();

        transform.parent.DOMove(pos, time);

        // LerpZoom works in zoomed-out units. With zoom 0.8 it targets 0.2, which moves
        // PercentZoomedIn toward 0.8.
        StartCoroutine(LerpZoom(1f - zoom, time));
        yield return new WaitForSeconds(time);
        // Snaps to the clamped, height-corrected target once the wait ends.
        SetPosition(new Vector3(pos.x, pos.y, pos.z)); //finish any remaining offset
        if (onCompleteCallback != null) {
            onCompleteCallback();
        }
        //zero out the paraclete teleport
        Teleporter.Reset();
    }

    /// <summary>
    /// Fades out over 0.25 s, jumps, then fades in over 0.25 s, so the callback runs after 0.5 s.
    /// When SceneFader is locked the fades are skipped, but the waits still happen.
    /// </summary>
    public IEnumerator GoToInstantFade(Vector3 pos, Action onCompleteCallback = null) {
        float time = 0.25f;
        if (!SceneFader.instance.locked) {
            SceneFader.FadeOut(time);
        }
        yield return Yielders.Seconds(time);
        GotoInstant(pos);
        if (!SceneFader.instance.locked) {
            SceneFader.FadeIn(time);
        }
        yield return Yielders.Seconds(time);
        if (onCompleteCallback != null) {
            onCompleteCallback();
        }
        //zero out the paraclete teleport
        Teleporter.Reset();
    }

    private void GotoInstant(Vector3 position) {
        Vector3 targetPos = position + CameraOffset();
        SetPosition(targetPos);
    }

    /// <summary>
    /// z is the zoomed-out fraction. Each frame, until the tween brings z exactly to the target, it
    /// writes 1 - z back as PercentZoomedIn.
    /// </summary>
    public IEnumerator LerpZoom(float zoom, float time) {
        float z = 1f - percentZoom;
        DOTween.To(() => z, x => z = x, zoom, time);
        while (z != zoom) {
            SetPercentZoom(1f - z);
            yield return null;
        }
    }

    /// <summary>
    /// The parent move ends with a SetPosition snap, the same as GoToLerp. With withEaseZoom, the
    /// first second zooms fully out and a zoom fully in is inserted to start one second before the
    /// move ends.
    /// </summary>
    public Sequence MakeGotoSequence(WorldTile ta, float time = 0, bool withEaseZoom = false) {
        Sequence sequence = DOTween.Sequence();

        Vector3 pos = ta.ToWorldPosition();

        // map camera uses this offset, the world camera does not - I want the two to be as close as possible
        pos += CameraOffset();

        sequence.Append(transform.parent.DOMove(pos, time).OnComplete(delegate {
            SetPosition(new Vector3(pos.x, pos.y, pos.z)); //finish any remaining offset
        }));

        // for longer travel OUT sequences
        if (withEaseZoom) {
            sequence.Insert(0f, DOZoomOutPercent(1f));
            sequence.Insert(time - 1f, DOZoomOutPercent(0f));
        }
        return sequence;
    }

    /// <summary>
    /// zoom is a zoomed-out fraction: 1 tweens PercentZoomedIn to 0, and 0 tweens it to 1.
    /// </summary>
    public Tweener DOZoomOutPercent(float zoom, float time = 1f) {
        return DOTween.To(() => Zoomer.PercentZoomedIn, x => Zoomer.PercentZoomedIn = x, 1f - zoom, time);
    }

    public Vector3 CameraOffset() {
        // Peaks at 1 when percentZoom is 0.5 and falls to 0 at 0 and 1. For example, 0.25 gives 1
        // - |0.5 - 1| = 0.5.
        float zeroToOne = 1f - Mathf.Abs(((percentZoom * 2f) - 1f));
        return Vector3.Lerp(Vector3.Lerp(zoomOutOffset, zoomInOffset, percentZoom), zoomMiddleOffset, zeroToOne);
    }
    /// <summary>
    /// The order matters: zoom settles first, tilt and FOV follow it, and the parent position is
    /// then re-clamped and re-heighted every frame, including during tweens.
    /// </summary>
    void LateUpdate() {
        if (cam.isActiveAndEnabled) {
            Zoomer.UpdateZoom();
            UpdateFromZoom();

            SetPosition(this.transform.parent.position);
        }
    }

    /// <summary>
    /// Any requested y, including CameraOffset's 11, is discarded in favour of GetCamHeight.
    /// </summary>
    void SetPosition(Vector3 newPosition) {
        Vector3 clampedPos = Bounds.ClampPosition(newPosition);
        clampedPos.y = GetCamHeight();
        this.transform.parent.position = clampedPos;
    }

    public void UpdateFromZoom() {
        // For example, PercentZoomedIn 0.25 gives curZoom 0.75, pitch 42 + 0.75·13 = 51.75° and
        // FOV 60 - 0.75·22 = 43.5°.
        curZoom = 1f - Zoomer.PercentZoomedIn;
        curRot = Mathf.Lerp(angleAtZoom.x, angleAtZoom.y, curZoom);
        curFov = Mathf.Lerp(fovAtZoom.x, fovAtZoom.y, curZoom);

        cam.transform.localRotation = Quaternion.Euler(curRot, 0f, 0f);
        cam.fieldOfView = curFov;

        Shader.SetGlobalFloat("_MapCamZoom", this.percentZoom);
    }

    /// <summary>
    /// Starts from the captured planes every frame so that earlier narrowing does not accumulate.
    /// </summary>
    public void OnPreCull() {
        cam.nearClipPlane = initialNear;
        cam.farClipPlane = initialFar;

        if (_AdaptiveClipPlanes) {

            // Horizontal planes at y = -10 and y = 30 bound the world heights the clip range
            // should cover.
            worldPlanes[0].SetNormalAndPosition(Vector3.up, Vector3.up * -10f);
            worldPlanes[1].SetNormalAndPosition(Vector3.up, Vector3.up * 30f);

            var screenCenterRay = cam.ViewportPointToRay(new Vector3(.5f, .5f, 0f));

            cornerRays[0] = cam.ViewportPointToRay(new Vector3(0f, 0f, 0f));
            cornerRays[1] = cam.ViewportPointToRay(new Vector3(1f, 0f, 0f));
            cornerRays[2] = cam.ViewportPointToRay(new Vector3(0f, 1f, 0f));
            cornerRays[3] = cam.ViewportPointToRay(new Vector3(1f, 1f, 0f));

            float minDist = float.MaxValue;
            float maxDist = float.MinValue;

            for (int p = 0; p < worldPlanes.Length; p++) {
                for (int c = 0; c < cornerRays.Length; c++) {
                    float dot = Vector3.Dot(screenCenterRay.direction, cornerRays[c].direction);
                    float dist;
                    worldPlanes[p].Raycast(cornerRays[c], out dist);
                    // Scales each corner distance by its alignment with the centre ray to turn it
                    // into depth along the view, then adds initialNear.
                    dist = ((dist * dot) + initialNear);

                    minDist = Mathf.Min(minDist, dist);
                    maxDist = Mathf.Max(maxDist, dist);
                }
            }

            // Rounds outward to 0.1 units. For example, 3.47 becomes 3.4 and 52.01 becomes 52.1.
            minDist = Mathf.Floor(minDist * 10f) * 0.1f;
            maxDist = Mathf.Ceil(maxDist * 10f) * 0.1f;

            // Applies only a non-empty range, kept within the captured near and far planes.
            if (minDist < maxDist) {
                minDist = Mathf.Max(minDist, initialNear);
                maxDist = Mathf.Min(maxDist, initialFar);

                cam.nearClipPlane = minDist;
                cam.farClipPlane = maxDist;
            }
        }
        // Only the field of view and far plane are mirrored; worldCam keeps its own near plane.
        if (worldCam != null) {
            worldCam.fieldOfView = cam.fieldOfView;
            worldCam.farClipPlane = cam.farClipPlane;
        }
    }

    /// <summary>
    /// A cubic that passes through p1 at t = 0 and p2 at t = 1, with p0 and p3 shaping the
    /// tangents.
    /// </summary>
    float InterpCatmullRom(float p0, float p1, float p2, float p3, float t) {
        float a = 0.5f * (2f * p1);
        float b = 0.5f * (p2 - p0);
        float c = 0.5f * ((2f * p0) - (5f * p1) + (4f * p2) - p3);
        float d = 0.5f * (-p0 + (3f * p1) - (3f * p2) + p3);

        return a + (b * t) + (c * t * t) + (d * t * t * t);
    }

    float GetCamHeight() {
        Vector3 camPos = this.transform.position;

        // Zero below percentZoom 0.8, rising to 1 at full zoom-in. For example, 0.9 gives 0.1·5 =
        // 0.5, so terrain height only lifts the camera when it is close in.
        float zoomFactor = Mathf.Clamp01(percentZoom - .8f) * 5f;

        WorldTile centerWT = new WorldTile(camPos);

        for (int y = 0; y <= 2; ++y) {
            for (int x = -1; x <= 1; ++x) {
                WorldTile ctrl = centerWT;
                ctrl.x += x;
                ctrl.y += y;

                // Tile coordinates are floored at 0 so that sampling never asks for negative
                // tiles.
                ctrl.x = Math.Max(ctrl.x, 0);
                ctrl.y = Math.Max(ctrl.y, 0);

                // Stays 0 when the scene, the region or its stream is missing.
                float height = 0f;
                if (scene != null) {
                    VirtualizeScene.Region region = scene.GetLoadedRegion(ctrl.ToRegionVector());
                    if (region != null && region.stream != null) {
                        MapNavData navData = region.navData;
                        LocalTile localTile = ctrl.ToTileVector();
                        height = navData.GetCamHeight(localTile);
                    }
                }

                // Row-major index: x = -1, y = 0 gives 0, and x = 1, y = 2 gives 8.
                int idx = y * 3 + (x + 1);
                samples[idx] = height;
            }
        }

        // The camera's position expressed in tile units, relative to centerWT.
        Vector3 interp = camPos;
        interp.x /= LocalTile.sTileSize;
        interp.z /= LocalTile.sTileSize;
        interp.x -= (float)centerWT.x;
        interp.z -= (float)centerWT.y;
        // Each row passes its first sample twice. At fraction 0 the row returns the x - 1 sample,
        // and at 1 the centre-column sample.
        float s0 = InterpCatmullRom(samples[0], samples[0], samples[1], samples[2], interp.x);
        float s1 = InterpCatmullRom(samples[3], samples[3], samples[4], samples[5], interp.x);
        float s2 = InterpCatmullRom(samples[6], samples[6], samples[7], samples[8], interp.x);
        // Blends the three rows the same way along z: at 0 the result is row y, and at 1 it is row
        // y + 1.
        float sInterp = InterpCatmullRom(s0, s0, s1, s2, interp.z);
        float r = sInterp * zoomFactor;
        return r;
    }

    public void DoCamShake(float dur, float str, int vibrato) {
        // Shakes the camera child with 90° randomness. UpdateFromZoom sets only the child's
        // rotation, so the shake on its position is left alone.
        cam.DOShakePosition(dur, str, vibrato, 90f);
    }
}
