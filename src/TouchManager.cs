using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The static input hub. Each frame it turns the engine's touches, or the left mouse button where
/// there are none, into InputFingers and raises its events. Every handler added with += must be
/// removed again with -=, since the events outlive the objects that listen.
/// </summary>
public class TouchManager : SingletonMonoBehaviour<TouchManager, CreateOnRequest>
{
    public enum SwipeDirection
    {
        none,
        left,
        right,
        up,
        down
    }

    /// <summary>
    /// The mouse is reported as this finger id, so it never clashes with a touch.
    /// </summary>
    private const int kMouseFingerId = -1;

    /// <summary>
    /// Screen density at which ScalingFactor is 1; a screen that reports no dpi is taken as this.
    /// </summary>
    private const float kReferenceDpi = 160f;

    /// <summary>
    /// A finger that moves less than this, in inches, from where it went down is still a tap or a
    /// hold; more makes it a drag or a swipe.
    /// </summary>
    private const float kTapDistanceInches = 0.15f;

    /// <summary>
    /// Seconds a finger must stay put before it counts as held.
    /// </summary>
    private const float kHoldSeconds = 0.5f;

    public static event Action<InputFinger> OnFingerDown;
    public static event Action<InputFinger> OnFingerUp;
    public static event Action<InputFinger> OnFingerTap;
    public static event Action<InputFinger> OnFingerDrag;
    public static event Action<InputFinger> OnFingerHeldDown;
    public static event Action<InputFinger> OnFingerHeldUp;

    /// <summary>
    /// The change of distance between two fingers this frame, as a part of the screen diagonal, so
    /// it lies between -1 and 1; spreading the fingers gives a positive value.
    /// </summary>
    public static event Action<float> OnPinch;

    /// <summary>
    /// A single finger moved; the argument is DragDelta.
    /// </summary>
    public static event Action<Vector2> OnSoloDrag;

    private static readonly List<InputFinger> sFingers = new List<InputFinger>();
    private static readonly List<InputFinger> sLifted = new List<InputFinger>();
    private static float sPinchStartDistance;
    private static float sLastPinchDistance;

    /// <summary>
    /// The fingers down now, in the order they went down.
    /// </summary>
    public static List<InputFinger> Fingers
    {
        get { return sFingers; }
    }

    /// <summary>
    /// How many fingers were down on the frame before.
    /// </summary>
    public static int lastFingerCount { get; private set; }

    /// <summary>
    /// How far, in pixels, the centre of the fingers moved this frame; zero on a frame that a
    /// finger went down or was lifted.
    /// </summary>
    public static Vector2 DragDelta { get; private set; }

    /// <summary>
    /// DragDelta of a single finger, divided by ScalingFactor; zero while more fingers are down.
    /// </summary>
    public static Vector2 ScaledSoloDragDelta { get; private set; }

    /// <summary>
    /// The distance between two fingers over their distance when the pinch began. It goes back to
    /// 1 only when a new gesture starts, so the lift that ends a pinch is not taken for a tap.
    /// </summary>
    public static float PinchScale { get; private set; } = 1f;

    /// <summary>
    /// True while any finger down started over the UI.
    /// </summary>
    public static bool GuiInUse
    {
        get
        {
            for (int i = 0; i < sFingers.Count; i++)
            {
                if (sFingers[i].StartedOverGui)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static bool AnyMousePresent
    {
        get { return Input.mousePresent; }
    }

    /// <summary>
    /// The screen's density against a 160 dpi screen, e.g. 3 on a 480 dpi phone.
    /// </summary>
    public static float ScalingFactor
    {
        get { return Dpi / kReferenceDpi; }
    }

    private static float Dpi
    {
        get { return Screen.dpi > 0f ? Screen.dpi : kReferenceDpi; }
    }

    public static Vector3 GetCenterOfFingers()
    {
        Vector2 sum = Vector2.zero;
        for (int i = 0; i < sFingers.Count; i++)
        {
            sum += sFingers[i].ScreenPosition;
        }
        return sFingers.Count > 0 ? (Vector3)(sum / sFingers.Count) : Vector3.zero;
    }

    /// <summary>
    /// The centre of the same fingers on the frame before.
    /// </summary>
    public static Vector3 GetLastCenterOfFingers()
    {
        Vector2 sum = Vector2.zero;
        for (int i = 0; i < sFingers.Count; i++)
        {
            sum += sFingers[i].LastScreenPosition;
        }
        return sFingers.Count > 0 ? (Vector3)(sum / sFingers.Count) : Vector3.zero;
    }

    /// <summary>
    /// Which way the finger has moved since it went down, by its larger axis; none while it is
    /// still within tap distance.
    /// </summary>
    public static SwipeDirection GetSwipeDirection(InputFinger finger)
    {
        Vector2 move = finger.ScreenPosition - finger.StartScreenPosition;
        if (move.magnitude < kTapDistanceInches * Dpi)
        {
            return SwipeDirection.none;
        }

        if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
        {
            return move.x < 0f ? SwipeDirection.left : SwipeDirection.right;
        }
        return move.y < 0f ? SwipeDirection.down : SwipeDirection.up;
    }

    private void Update()
    {
        lastFingerCount = sFingers.Count;

        if (Input.touchCount > 0)
        {
            ReadTouches();
        }
        else
        {
            ReadMouse();
        }

        UpdateDrag();
        UpdatePinch();
        UpdateHolds();
        RaiseLifted();
    }

    private void ReadTouches()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            InputFinger finger = FindFinger(touch.fingerId);

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    if (finger == null)
                    {
                        FingerDown(touch.fingerId, touch.position);
                    }
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    if (finger != null)
                    {
                        finger.MoveTo(touch.position);
                    }
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    if (finger != null)
                    {
                        finger.MoveTo(touch.position);
                        FingerUp(finger);
                    }
                    break;
            }
        }
    }

    private void ReadMouse()
    {
        InputFinger finger = FindFinger(kMouseFingerId);
        Vector2 mousePosition = Input.mousePosition;

        if (finger == null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                FingerDown(kMouseFingerId, mousePosition);
            }
        }
        else
        {
            finger.MoveTo(mousePosition);
            if (!Input.GetMouseButton(0))
            {
                FingerUp(finger);
            }
        }
    }

    private static InputFinger FindFinger(int id)
    {
        for (int i = 0; i < sFingers.Count; i++)
        {
            if (sFingers[i].Id == id)
            {
                return sFingers[i];
            }
        }
        return null;
    }

    private static void FingerDown(int id, Vector2 screenPosition)
    {
        // The first finger of a gesture starts it afresh.
        if (sFingers.Count == 0)
        {
            PinchScale = 1f;
        }

        InputFinger finger = new InputFinger(id, screenPosition);
        sFingers.Add(finger);

        if (OnFingerDown != null)
        {
            OnFingerDown(finger);
        }
    }

    /// <summary>
    /// The finger leaves the list at once; its up events wait until this frame's drags and pinches
    /// have been raised.
    /// </summary>
    private static void FingerUp(InputFinger finger)
    {
        finger.Lift();
        sFingers.Remove(finger);
        sLifted.Add(finger);
    }

    private static void UpdateDrag()
    {
        DragDelta = Vector2.zero;
        ScaledSoloDragDelta = Vector2.zero;

        if (sFingers.Count == 0 || sFingers.Count != lastFingerCount || sLifted.Count > 0)
        {
            return;
        }

        DragDelta = GetCenterOfFingers() - GetLastCenterOfFingers();

        for (int i = 0; i < sFingers.Count; i++)
        {
            InputFinger finger = sFingers[i];
            if (finger.DeltaScreenPosition != Vector2.zero && OnFingerDrag != null)
            {
                OnFingerDrag(finger);
            }
        }

        if (sFingers.Count == 1 && DragDelta != Vector2.zero)
        {
            ScaledSoloDragDelta = DragDelta / ScalingFactor;
            if (OnSoloDrag != null)
            {
                OnSoloDrag(DragDelta);
            }
        }
    }

    private static void UpdatePinch()
    {
        if (sFingers.Count < 2)
        {
            sPinchStartDistance = 0f;
            return;
        }

        float distance = Vector2.Distance(sFingers[0].ScreenPosition, sFingers[1].ScreenPosition);
        if (sPinchStartDistance <= 0f)
        {
            sPinchStartDistance = distance;
            sLastPinchDistance = distance;
            return;
        }

        PinchScale = distance / sPinchStartDistance;

        float pinch = (distance - sLastPinchDistance) / new Vector2(Screen.width, Screen.height).magnitude;
        sLastPinchDistance = distance;
        if (pinch != 0f && OnPinch != null)
        {
            OnPinch(pinch);
        }
    }

    /// <summary>
    /// A lone finger that stays within tap distance for kHoldSeconds becomes held.
    /// </summary>
    private static void UpdateHolds()
    {
        if (sFingers.Count != 1)
        {
            return;
        }

        InputFinger finger = sFingers[0];
        if (!finger.IsHeld
            && Time.realtimeSinceStartup - finger.StartTime >= kHoldSeconds
            && IsWithinTapDistance(finger))
        {
            finger.IsHeld = true;
            if (OnFingerHeldDown != null)
            {
                OnFingerHeldDown(finger);
            }
        }
    }

    /// <summary>
    /// A lifted finger raises up, then held up if it was held, or tap if it stayed within tap
    /// distance.
    /// </summary>
    private static void RaiseLifted()
    {
        for (int i = 0; i < sLifted.Count; i++)
        {
            InputFinger finger = sLifted[i];

            if (OnFingerUp != null)
            {
                OnFingerUp(finger);
            }

            if (finger.IsHeld)
            {
                if (OnFingerHeldUp != null)
                {
                    OnFingerHeldUp(finger);
                }
            }
            else if (IsWithinTapDistance(finger) && OnFingerTap != null)
            {
                OnFingerTap(finger);
            }
        }
        sLifted.Clear();
    }

    private static bool IsWithinTapDistance(InputFinger finger)
    {
        return Vector2.Distance(finger.ScreenPosition, finger.StartScreenPosition) < kTapDistanceInches * Dpi;
    }
}
