/*
 * Floating icon over a building that reflects its construction timer and resource accumulation.
 * Show resets everything and reads the building's timer. It then sets visuals and animation
 * through SetBuildState, and subscribes to the global per-second tick while the timer is
 * incomplete. Each tick compares the timer's state with the state recorded at setup and re-runs
 * Show when they differ. For ResourceProduction buildings, a PassiveProductionTracker is polled
 * every frame and raises events at 1% and 100% of capacity; both events show the building's action
 * icon. Reset removes every subscription made by Show.
 */
using AlvaTra;
using ServerData.Buildings;
using UnityEngine;

public class NotificationIcon3D : MonoBehaviour
{
    public GameObject bgImg;
    public WebSprite hammerImg;
    public GameObject textObject;
    public TMPro.TextMeshProUGUI statusText;

    public Notification3DIconAnimation notificationAnimation;

    [SerializeField] public ImageRef hammerSprite = new ImageRef("s3_msdf_buildhammer", "s3_msdf_icons_info");
    public ImageRef speedUpSprite = new ImageRef("s3_msdf_speedup", "s3_msdf_icons_info");
    public ImageRef checkmarkSprite = new ImageRef("s3_msdf_checkmark", "s3_msdf_icons_info");
    public ImageRef healingSprite = new ImageRef("s3_msdf_health", "s3_msdf_icons_info");
    public ImageRef trainingSprite = new ImageRef("s3_msdf_consumable_0", "s3_msdf_consumables_info");

    private IBuilding _building;
    private Timer _timer;

    private Timer.TimerState _startingTimerState;
    private bool _delegateSetForTimer;

    private PassiveProductionTracker productionTracker = new PassiveProductionTracker();

    private void Awake()
    {
        // Starting from Reset hides all parts until Show is called.
        Reset();
    }

    public void Show(IBuilding theBuilding)
    {
        // Resetting first drops the previous timer and tracker subscriptions, so calling Show
        // again on the same or another building does not double-subscribe.
        Reset();
        SetLocalState(theBuilding);

        // Apply the resource display on top
        var resourceProduction = _building as ResourceProduction;

        if (resourceProduction != null)
        {
            // Handlers are attached before Set because Set fires the events right away when the
            // building is already past a threshold.
            productionTracker.OnOnePercentReached += ShowResourceNotification;
            productionTracker.OnOneHundredPercentReached += ShowResourceNotification;

            productionTracker.Set(resourceProduction);
        }
    }

    private void Reset()
    {
        hammerImg.gameObject.SetActive(false);
        bgImg.gameObject.SetActive(false);
        textObject.gameObject.SetActive(false);
        statusText.gameObject.SetActive(false);

        // The flag records whether this object added the per-second handler, so it only removes
        // what it added.
        if (_delegateSetForTimer)
        {
            SingletonMonoBehaviour<TalreRia.Timer, CreateOnRequest>.instance.EverySecond -= OnTimerSecondUpdate;
            _delegateSetForTimer = false;
        }

        // IsInit is true only after a successful tracker Set, which is when these handlers were
        // attached; Stop clears IsInit.
        if (productionTracker.IsInit)
        {
            productionTracker.Stop();
            productionTracker.OnOnePercentReached -= ShowResourceNotification;
            productionTracker.OnOneHundredPercentReached -= ShowResourceNotification;
        }

        _building = null;
        _timer = null;
    }

    private void SetLocalState(IBuilding theBuilding)
    {
        _building = theBuilding;

        // A building with no timer skips SetBuildState, so only the hidden state from Reset and
        // any resource notification apply.
        if (_building.HasTimer())
        {
            _timer = _building.GetTimer();

            SetBuildState(_timer.State);

            // Only incomplete timers need per-second checks; a finished timer's state is not
            // expected to change.
            if (_timer.IsIncomplete)
            {
                SingletonMonoBehaviour<TalreRia.Timer, CreateOnRequest>.instance.EverySecond += OnTimerSecondUpdate;
                _delegateSetForTimer = true;
            }
        }
    }

    private void Update()
    {
        // Runs every frame; the tracker returns at once when it is not set up or both thresholds
        // were already reached.
        productionTracker.CheckForResourceAccumulation();
    }

    private void ShowResourceNotification()
    {
        // Validate if we are upgrading.. in that case, we don't show it
        if (_building.IsUpgrading() || _building.ShouldAutoCompleteBuildingUpgrade())
        {
            return;
        }

        bgImg.gameObject.SetActive(true);
        hammerImg.gameObject.SetActive(true);
        hammerImg.ImageRef = _building.ActionIcon();
    }

    private void OnTimerSecondUpdate()
    {
        if (_timer != null)
        {
            // A state change, for example from InProgressBuilding to Completeable, rebuilds
            // everything through Show, which unsubscribes and subscribes again only if the timer
            // is still incomplete.
            if (_startingTimerState != _timer.State)
            {
                Show(_building);
            }
        }
    }

    private void SetBuildState(Timer.TimerState timerState)
    {
        // This recorded state is the baseline that OnTimerSecondUpdate compares against.
        _startingTimerState = timerState;

        notificationAnimation.SetAnimationState(timerState);

        // InProgressBuilding shows only the background and hammer; Completeable and Complete also
        // show localized status text with the speedup or checkmark sprite; other states add
        // nothing beyond the animation.
        switch (timerState)
        {
            case Timer.TimerState.InProgressBuilding:
                bgImg.gameObject.SetActive(true);
                hammerImg.gameObject.SetActive(true);
                hammerImg.ImageRef = hammerSprite;
                break;
            case Timer.TimerState.Completeable:
                statusText.text = LanguageManager.Get("SpeedUpActionFree");
                statusText.gameObject.SetActive(true);
                textObject.gameObject.SetActive(true);
                hammerImg.gameObject.SetActive(true);
                bgImg.gameObject.SetActive(true);
                hammerImg.ImageRef = speedUpSprite;
                break;
            case Timer.TimerState.Complete:
                statusText.text = LanguageManager.Get("Done");
                statusText.gameObject.SetActive(true);
                textObject.gameObject.SetActive(true);
                hammerImg.gameObject.SetActive(true);
                bgImg.gameObject.SetActive(true);
                hammerImg.ImageRef = checkmarkSprite;
                break;
        }
    }
}

/// <summary>
/// Tracks a production building's fill ratio (current amount divided by capacity) and fires each
/// threshold event at most once per Set. Crossing is checked immediately on Set and again on each
/// CheckForResourceAccumulation call.
/// </summary>
public class PassiveProductionTracker
{
    public System.Action OnOnePercentReached;
    public System.Action OnOneHundredPercentReached;

    private ResourceProduction resourceProduction;

    public bool HasReachedOnePercent { get; private set; }
    public bool HasReachedOneHundredPercent { get; private set; }
    public bool IsInit { get; private set; }

    public bool IsComplete
    {
        get { return HasReachedOnePercent && HasReachedOneHundredPercent; }
    }

    public float GetPercentageOfCapacity()
    {
        // The numerator is cast to float, so the division is floating point: 5 of 500 gives 0.01
        // rather than integer 0.
        return (float) resourceProduction.CurrentAmount() / resourceProduction.Capacity;
    }

    public void Set(ResourceProduction targetBuilding)
    {
        Reset();

        if (ReferenceEquals(targetBuilding, null))
        {
            return;
        }

        resourceProduction = targetBuilding;
        IsInit = true;

        SetInitialState();
    }

    private void SetInitialState()
    {
        var percentage = GetPercentageOfCapacity();

        // Reaching 100% also marks 1%, so the 1% event is skipped; a ratio of 1.2 fires only the
        // 100% event, while 0.5 fires only the 1% event.
        if (!HasReachedOneHundredPercent && percentage >= 1)
        {
            HasReachedOnePercent = true;
            HasReachedOneHundredPercent = true;

            DispatchOneHundredPercentReached();
        }

        if (!HasReachedOnePercent && percentage >= 0.01f)
        {
            HasReachedOnePercent = true;

            DispatchOnePercentReached();
        }
    }

    private void DispatchOnePercentReached()
    {
        // Each dispatch fires only if its flag is set and at least one handler is attached.
        if (HasReachedOnePercent && OnOnePercentReached != null)
        {
            OnOnePercentReached();
        }
    }

    private void DispatchOneHundredPercentReached()
    {
        if (HasReachedOneHundredPercent && OnOneHundredPercentReached != null)
        {
            OnOneHundredPercentReached();
        }
    }

    public void Stop()
    {
        Reset();
    }

    void Reset()
    {
        IsInit = false;
        HasReachedOnePercent = false;
        HasReachedOneHundredPercent = false;

        resourceProduction = null;
    }

    public void CheckForResourceAccumulation()
    {
        // Once both flags are set, polling does no further work until the next Set.
        if (!IsInit || (HasReachedOnePercent && HasReachedOneHundredPercent))
            return;

        var current = resourceProduction.CurrentAmount();
        var maximum = resourceProduction.Capacity;
        var percentage = (float) current/maximum;

        // Same ordering as SetInitialState; going from 0.5, where 1% already fired, to 1.0 fires
        // only the 100% event.
        if (!HasReachedOneHundredPercent && percentage >= 1)
        {
            HasReachedOnePercent = true;
            HasReachedOneHundredPercent = true;

            DispatchOneHundredPercentReached();
        }

        if (!HasReachedOnePercent && percentage >= 0.01f)
        {
            HasReachedOnePercent = true;

            DispatchOnePercentReached();
        }
    }
}
