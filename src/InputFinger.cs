using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One finger (or the mouse) on the screen, from the frame it goes down until it is lifted. The
/// TouchManager moves it each frame; handlers keep the same instance for the whole gesture, and Up
/// tells them it has been lifted.
/// </summary>
public class InputFinger
{
    private static readonly List<RaycastResult> sRaycastResults = new List<RaycastResult>();

    public int Id { get; private set; }

    public Vector2 ScreenPosition { get; private set; }
    public Vector2 StartScreenPosition { get; private set; }

    /// <summary>
    /// Where the finger was on the frame before; equal to ScreenPosition on the frame it went down.
    /// </summary>
    public Vector2 LastScreenPosition { get; private set; }

    public Vector2 DeltaScreenPosition
    {
        get { return ScreenPosition - LastScreenPosition; }
    }

    public float StartTime { get; private set; }

    /// <summary>
    /// Set once the finger has been lifted; the TouchManager drops it from its list then.
    /// </summary>
    public bool Up { get; private set; }

    /// <summary>
    /// Set when the finger has stayed put long enough to count as held rather than a tap.
    /// </summary>
    public bool IsHeld { get; set; }

    /// <summary>
    /// Whether the finger went down over an element of the UI; kept for the whole gesture.
    /// </summary>
    public bool StartedOverGui { get; private set; }

    public InputFinger(int id, Vector2 screenPosition)
    {
        Id = id;
        ScreenPosition = screenPosition;
        StartScreenPosition = screenPosition;
        LastScreenPosition = screenPosition;
        StartTime = Time.realtimeSinceStartup;
        StartedOverGui = IsOverGui;
    }

    /// <summary>
    /// Moves the finger for a new frame; the old position becomes LastScreenPosition.
    /// </summary>
    public void MoveTo(Vector2 screenPosition)
    {
        LastScreenPosition = ScreenPosition;
        ScreenPosition = screenPosition;
    }

    public void Lift()
    {
        Up = true;
    }

    /// <summary>
    /// Whether any element of the UI lies under the finger now.
    /// </summary>
    public bool IsOverGui
    {
        get { return RaycastGui().Count > 0; }
    }

    /// <summary>
    /// Whether a button, or anything inside one, lies under the finger now.
    /// </summary>
    public bool IsOverAnyButton()
    {
        List<RaycastResult> results = RaycastGui();
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject.GetComponentInParent<Button>() != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the UI under the finger includes target or one of its children.
    /// </summary>
    public bool IsGameObjectHit(GameObject target)
    {
        if (target == null)
        {
            return false;
        }

        List<RaycastResult> results = RaycastGui();
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject.transform.IsChildOf(target.transform))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The UI objects under the finger, nearest first. The list is shared and refilled by the next
    /// call; without an event system it is empty.
    /// </summary>
    private List<RaycastResult> RaycastGui()
    {
        sRaycastResults.Clear();

        EventSystem eventSystem = EventSystem.current;
        if (eventSystem != null)
        {
            PointerEventData pointer = new PointerEventData(eventSystem);
            pointer.position = ScreenPosition;
            eventSystem.RaycastAll(pointer, sRaycastResults);
        }
        return sRaycastResults;
    }
}
