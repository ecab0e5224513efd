/*
 * Drives tap selection of building buttons in the base view. A finger down raycasts to a
 * BuildingButton and remembers it, drags add up screen distance and hide the base panel past a
 * limit, and a short, close release hands off to DoSelect. DoSelect raycasts again, teleports the
 * camera toward a matching button and clicks it once the teleport completes. HandleStateChanges
 * switches both cameras and the input handlers together, and LateUpdate keeps the parent clamped
 * to the camera bounds at a fixed height.
 */
using UnityEngine;
using System;
using Validation;

[RequireComponent(typeof (Camera))]
public partial class BlueprintBaseCamera : MonoBehaviour
{
    /// <summary>
    /// Fetched lazily from this GameObject in OnEnable and OnDisable; both paths switch it off.
    /// </summary>
    private SLACamera                slaCamera;

    public  Ray                      ray;
    public  LayerMask                clickMask;
    public  Camera                   cam;
    public  Camera                   baseUICamera;

    /// <summary>
    /// Height written into the parent position on every LateUpdate after clamping, so the clamp
    /// cannot change the camera's altitude.
    /// </summary>
    private float                    YPosition;

    /// <summary>
    /// Button hit when the current touch began; null when the touch started over UI or hit no
    /// button. OnFingerUp and CompleteButtonClick act on it.
    /// </summary>
    private BuildingButton           DownButton;

    private Vector3                  blueprintBaseButtonOffset;

    private bool                     isFingerDownOnUi;

    /// <summary>
    /// Sum of per-frame drag deltas in pixels for the current touch, reset to zero on finger up.
    /// </summary>
    private float                    onFingerDragDistance;

    private static BlueprintBaseCamera   sInstance = null;
    public static BlueprintBaseCamera    Instance
        {
        get
        { return sInstance; }
        }

    [HeaderAttribute("Post Effect Settings")]
    [Required("BlueprintBaseCamera missing lut post effect")]
    public  BlendedLUTPostEffect    lutPostEffect;
    [Space(10)]
    public  LutKey                  firstKey;
    public  LutKey                  secondKey;

    /// <summary>
    /// One endpoint of the LUT blend; ApplyLut interpolates contrast, saturation and darkening
    /// between firstKey and secondKey and passes both textures and colours through.
    /// </summary>
    [Serializable]
    public class LutKey
        {
        public Color    lightenColor;
        public Texture  lut;
        public float    contrast;
        public float    saturation;
        public float    darkening;
        }

    public  Vector2                 SurfaceMinPosition;
    public  Vector2                 SurfaceMaxPosition;

    /// <summary>
    /// Pixel limit on accumulated drag; beyond it a touch counts as a drag, hides the panel and
    /// cannot select.
    /// </summary>
    public  float                   onFingerDragDistanceMax;
    private float                   selectDistanceCancel;

    private void OnEnable()
        {
        if(lutPostEffect != null)
            {
            ApplyLut(0.0f);
            }

        if(slaCamera == null)
            {
            slaCamera = GetComponent<SLACamera>();
            }
        slaCamera.enabled = false;
        }

    private void OnDisable()
        {
        if(slaCamera == null)
            {
            slaCamera = GetComponent<SLACamera>();
            }
        slaCamera.enabled = false;
        }

#region old camera code joystick


    /// <summary>
    /// Handlers are added and removed in matching pairs; subscribing twice without unsubscribing
    /// registers each handler twice, since C# events keep duplicates.
    /// </summary>
    public void SubscribeInputs()
        {
        CameraDragger.enabled = true;
        TouchManager.OnFingerDown += OnFingerDown;
        TouchManager.OnFingerUp += OnFingerUp;
        TouchManager.OnFingerDrag += OnFingerDrag;
        }

    public void UnSubscribeInputs()
        {
        CameraDragger.enabled = false;
        TouchManager.OnFingerDown -= OnFingerDown;
        TouchManager.OnFingerUp -= OnFingerUp;
        TouchManager.OnFingerDrag -= OnFingerDrag;
        }

    private void OnCoveredChanged(bool newValue)
        {
        HandleStateChanges(Game.GameController.State, newValue);
        }

    private void OnGameStateChanged(Game.GameState newState)
        {
        HandleStateChanges(newState, UIMgr.Instance.isCoveringWorld);
        }

    /// <summary>
    /// While initializing or while UI covers the world, the world camera, UI camera and touch input
    /// all go off together, so nothing in the base view can be tapped.
    /// </summary>
    private void HandleStateChanges(Game.GameState newState, bool uiCovers)
        {
        if(newState == Game.GameState.Initializing || uiCovers)
            {
            cam.enabled = false;
            baseUICamera.enabled = false;
            UnSubscribeInputs();
            }
        else
            {
            cam.enabled = true;
            baseUICamera.enabled = true;
            SubscribeInputs();
            }
        }

    public void OnFingerUp(InputFinger finger)
        {
        // stop tapping on screen when teleporting or when UI locked
        if(CameraTeleporter.IsTeleporting
           || UIMgr.Instance.IsUILocked)
            {
            return;
            }


        // Selection needs a remembered button and a drag total within the limit; otherwise a
        // release off the GUI clears the selection and hides the panel.
        if(DownButton != null && this.onFingerDragDistance <= onFingerDragDistanceMax)
            {
            float distanceDelta = Vector3.Distance(finger.ScreenPosition, finger.StartScreenPosition);
            // The cancel radius scales with screen density: selectDistanceCancel 0.1 on a 326 dpi
            // screen allows 0.1 × 327 = 32.7 pixels; the +1 keeps the factor at least 1 when
            // Screen.dpi reports 0.
            if(distanceDelta < selectDistanceCancel * (Screen.dpi + 1))
                {
                DoSelect(finger);
                }
            }
        else if(!finger.IsOverGui)
            {
            BaseUIPanel.Hide();
            DownButton = null;
            }
        onFingerDragDistance = 0;
        }

    public void OnFingerDown(InputFinger finger)
        {
        // stop tapping on screen when teleporting or when UI locked
        if(CameraTeleporter.IsTeleporting
           || UIMgr.Instance.IsUILocked)
            {
            return;
            }

        isFingerDownOnUi = finger.IsOverGui;
        if(!isFingerDownOnUi)
            {
            DownButton = this.RaycastToButton(finger);
            }
        }

    public void OnFingerDrag(InputFinger finger)
        {
        // stop tapping on screen when teleporting or when UI locked
        if(CameraTeleporter.IsTeleporting
           || UIMgr.Instance.IsUILocked)
            {
            return;
            }

        // The total grows with path length, not net displacement: 30 px right then 30 px back
        // totals 60.
        this.onFingerDragDistance += finger.DeltaScreenPosition.magnitude;

        if (CameraTeleporter.IsTeleporting)
            {
            return;
            }
        if (this.onFingerDragDistance > onFingerDragDistanceMax)
            {
            BaseUIPanel.Hide();
            }
        }

    public void DoSelect (InputFinger finger)
        {

        if (CameraTeleporter.IsTeleporting)
            {
            return;
            }

        if(BaseUIPanel.IsShowing(DownButton.Building))
            {
            return;
            }

        // The second raycast requires releasing over the same button that was pressed, so sliding
        // onto another building does not select it.
        if (this.isFingerDownOnUi == false && finger.IsOverGui == false && this.DownButton == this.RaycastToButton (finger))
            {
            BaseUIPanel.Hide();

            CameraDragger.enabled = false;
            // The callback is set before GoTo so the click fires only after the camera arrives;
            // the dragger stays off until then.
            this.cameraTeleportParams.OnCompleteCallback = CompleteButtonClick;
            cameraTeleportParams.TeleportTarget = DownButton.GetGoToPosition ( );

            CameraTeleporter.GoTo (cameraTeleportParams);
            }
        }

    private void CompleteButtonClick ( )
        {
        CameraDragger.enabled = true;

        if(BaseUIPanel.IsShowing(DownButton.Building))
            {
            return;
            }

        if (!object.ReferenceEquals (DownButton, null))
            {
            DownButton.ButtonClicked ( );
            }
        }

    /// <summary>
    /// Trace a ray from the finger to see if it hit a collider for building button
    /// </summary>
    /// <param name="finger">from inputManager</param>
    /// <returns>null if didnt hit something with the click buttons, otherwise returns the BuildingButton.cs attached to the game object</returns>
    private BuildingButton RaycastToButton(InputFinger finger)
        {
        //  The only way I could find to get the normalized mouse position
        //  There's no version of EventData.position that returns normalized, and Input.mousePosition is Vec3
        Vector2 normalized = finger.ScreenPosition;
        // Dividing by screen size converts pixels to viewport space, e.g. (540, 960) on a
        // 1080×1920 screen becomes (0.5, 0.5), the centre ray.
        normalized.x /= Screen.width;
        normalized.y /= Screen.height;

        this.ray = this.cam.ViewportPointToRay (normalized);
        RaycastHit hit;
        // Only colliders on clickMask layers within 2000 units count; the first hit decides, so a
        // nearer non-button collider on those layers yields null.
        bool hitBool = Physics.Raycast (this.ray, out hit, 2000f, (int)this.clickMask);
        if (hitBool)
            {
            return hit.collider.gameObject.GetComponentInChildren<BuildingButton>();
            }

        return null;
        }


    private void LateUpdate()
        {
        if (cam.isActiveAndEnabled)
            {
            SetPosition (transform.parent.position);
            }
        }

        private void SetPosition(Vector3 newPosition)
            {
            // Runs after Update, so the bounds hold on the parent whatever moved it this frame.
            Vector3 pos = CameraBounds.ClampPosition(newPosition);
            pos.y = YPosition; // do this after the clamp
            transform.parent.position = pos;
            }

    #endregion

    private void ApplyLut(float blend)
        {
        // Each scalar is linearly interpolated, e.g. contrast 1.0 and 1.4 at blend 0.5 gives 1.2;
        // at blend 0, as OnEnable uses, firstKey's values apply exactly.
        lutPostEffect.Blend(blend,
                            firstKey.lut,
                            secondKey.lut,
                            Mathf.Lerp(firstKey.contrast, secondKey.contrast, blend),
                            Mathf.Lerp(firstKey.saturation, secondKey.saturation, blend),
                            Mathf.Lerp(firstKey.darkening, secondKey.darkening, blend),
                            firstKey.lightenColor,
                            secondKey.lightenColor,
                            true);
        }

    }
