/*
 * Tells a short tap from a long hold on a UI element using pointer events and elapsed Time.time. A
 * press released before durationThreshold fires onShortPress. Holding past it fires onLongPress
 * once, then repeating ticks whose interval shrinks, and release or pointer exit afterwards fires
 * onReleased. An optional image fades in during the hold and is cleared when the press ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class LongPressEventTrigger : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler{
    [System.Serializable]
    public class Ticker{
        public UnityEvent onEachLongPressTick = new UnityEvent();
        public float tickTimeStart = 0.3f;
        public float tickTimeEnd = 0.1f;
        public float tickTimeDecreaseRate = 0.9f;
        float nextTickUnit = 0.3f;
        float startTime;

        public void Start()
        {
            // Only the interval is reset; startTime keeps the time of the previous tick, so after
            // a new long press the first TestAndInvoke usually fires at once.
            nextTickUnit = tickTimeStart;
        }

        /// <summary>
        /// Tests and invokes an action.
        ///  Controls for how quickly, as user holds down on the button,
        ///  the onEachLongPressTick event is invoked.
        /// </summary>
        /// <param name="force">Invoke regardless of the time elapsed since the last tick</param>
        public void TestAndInvoke(bool force = false)
        {
            if (force || Time.time - startTime > nextTickUnit)
            {
                onEachLongPressTick.Invoke();
                startTime = Time.time;

                if (nextTickUnit > tickTimeEnd)
                {
                    nextTickUnit *= tickTimeDecreaseRate;
                }
            }
        }
    }

    [Tooltip("How long must pointer be down on this object to trigger a long press")]
    public float durationThreshold = 0.6f;
    public UnityEvent onShortPress = new UnityEvent();
    public UnityEvent onLongPress = new UnityEvent();
    public UnityEvent onReleased = new UnityEvent();
    public Image tintImage;

    public Ticker longPressTicker;

    private bool isPointerDown;
    private bool longPressTriggered;
    private float timePressStarted;
    private void Update()
    {
        if (isPointerDown)
        {
            if (!longPressTriggered)
            {
                if (tintImage != null)
                {
                    // Lerp clamps its third argument to 0..1, so the tint reaches full alpha one
                    // second after the press whatever durationThreshold is. With the default 0.6
                    // it is at 60% alpha when the long press fires.
                    tintImage.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), Time.time - timePressStarted);
                }
                if (Time.time - timePressStarted > durationThreshold)
                {
                    // The flag is set before invoking, so onLongPress fires once per press and
                    // later frames go to the ticker.
                    longPressTriggered = true;
                    onLongPress.Invoke();
                    longPressTicker.Start();
                }
            }
            else
            {
                longPressTicker.TestAndInvoke();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        timePressStarted = Time.time;
        isPointerDown = true;
        longPressTriggered = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (longPressTriggered)
        {
            onReleased.Invoke();
        }
        else
        {
            // An up with no matching down, or one that follows an exit that already cleared the
            // press, fires no short press.
            if (isPointerDown)
            {
                onShortPress.Invoke();
            }
        }

        if (tintImage != null)
        {
            tintImage.color = new Color(1, 1, 1, 0);
        }
        
        longPressTriggered = false;
        isPointerDown = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the element ends the press: a long press counts as released, while a short one
        // is dropped, because the following up finds isPointerDown false.
        if (longPressTriggered)
        {
            onReleased.Invoke();
        }
        
        if (tintImage != null)
        {
            tintImage.color = new Color(1, 1, 1, 0);
        }
        longPressTriggered = false;
        isPointerDown = false;
    }
}
