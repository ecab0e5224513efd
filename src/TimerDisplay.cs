/*
 * Countdown display driven by the global per-second tick, plus a per-frame slider or material fill
 * taken from a duration. SetInternal clears old state and stores the callbacks. It then forces one
 * update and subscribes to the tick only if the timer is still running. Each tick writes the text,
 * runs the every-second callback and may fire the free-complete callback once. When the timer
 * finishes, the tick fires the complete callback and clears, which unsubscribes.
 */
using AlvaTra;
using TalreRia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimerDisplay : MonoBehaviour
{
    public TextMeshProUGUI valueTxt;
    public Slider slider;
    public UIMaterialFill materialFill;

    private Timestamp _timer;
    private Timestamp.IDuration _duration;

    private System.Action _completeAction;
    private System.Action _everySecondAction;
    private System.Action _freeCompleteAction;
    private string _fullString;

    private bool supportsFreeSpeedup = false; // Does this do 'fast-forward' based on time passing.
    private bool isFreeCompleteable = false;

    private void OnDestroy()
    {
        Clear();
    }

    public void Clear()
    {
        // The exists check lets clearing, including from OnDestroy, skip the singleton when none
        // is present.
        if (SingletonMonoBehaviour<TalreRia.Timer, CreateOnRequest>.exists)
        {
            SingletonMonoBehaviour<TalreRia.Timer, CreateOnRequest>.instance.EverySecond -= UpdateTimeRemaining;
        }

        // Clear leaves _timer, _duration and supportsFreeSpeedup untouched, so the fill keeps
        // reading the last duration after completion.
        _freeCompleteAction = _everySecondAction = _completeAction = null;
        _fullString = null;
        isFreeCompleteable = false;


        if (valueTxt != null)
        {
            valueTxt.text = string.Empty;
        }
    }

    public void Set(Timestamp time, System.Action completeAction = null, System.Action everySecondAction = null, string fullString = null)
    {
        SetInternal(time, completeAction, everySecondAction, null, fullString);
    }

    // Same as set, but based on a duration object and the time completion object
    public void SetWithDuration(Timestamp time, Timestamp.IDuration duration, System.Action completeAction = null)
    {
        // _duration must be set before SetInternal, and it survives that call because Clear does
        // not reset it.
        _duration = duration;
        SetInternal(time, completeAction);
    }

    void SetInternal(Timestamp time, System.Action completeAction = null, System.Action everySecondAction = null, System.Action freeCompleteAction = null, string fullString = null)
    {
        Clear();

        _timer = time;
        _completeAction = completeAction;
        _everySecondAction = everySecondAction;
        _freeCompleteAction = freeCompleteAction;
        _fullString = fullString;

        // If the timer has already finished, this update fires the complete callback and clears,
        // and the check below then skips subscribing.
        UpdateTimeRemaining();  // Force update on start

        if (_timer.IsIncomplete)
        {
            SingletonMonoBehaviour<TalreRia.Timer, CreateOnRequest>.instance.EverySecond += UpdateTimeRemaining;
        }
    }

    // 'Duration' version of the set that tracks everything including speedups ..option
    public void Set(AlvaTra.Timer time, System.Action completeAction = null, System.Action everySecondAction = null, System.Action freeCompleteAction = null)
    {
        // The timer serves as both the duration behind the fill and the source of the
        // remaining-seconds timestamp.
        _duration = time;

        supportsFreeSpeedup = time.supportsFreeSpeedup;
        isFreeCompleteable = false;

        SetInternal(time.secondsRemaining, completeAction, everySecondAction, freeCompleteAction);
    }

    private void UpdateTimeRemaining()
    {
        if (valueTxt != null)
        {
            if (_fullString == null)
            {
                valueTxt.text = _timer.FormatSecondsFromNow();
            }
            else
            {
                // _fullString is a format string whose {0} receives the remaining time, for
                // example "Ends in {0}".
                valueTxt.text = string.Format(_fullString, _timer.FormatSecondsFromNow());
            }
        }

        if(!ReferenceEquals(_everySecondAction, null))
        {
            _everySecondAction();
        }

        if(!ReferenceEquals(_freeCompleteAction, null) && supportsFreeSpeedup && isFreeCompleteable == false)
        {
            // With 240 seconds left and a free allowance of 300, Max(0, -60) is 0, so the
            // free-complete callback fires; the flag keeps it to one call per Set.
            if(Mathf.Max(0, _timer.SecondsFromNow - Character.Instance.freeTimerSpeedupSeconds) <= 0.0f)
            {
                isFreeCompleteable = true;
                _freeCompleteAction();
            }
        }

        // While time remains, the method stops here and waits for the next tick.
        if (_timer.IsIncomplete)
            return;

        if (!ReferenceEquals(_completeAction, null))
        {
            _completeAction();
        }

        // After completion, Clear unsubscribes from the tick and blanks the text.
        Clear();
    }

    private void UpdateSlider()
    {
        if (_duration != null)
        {
            if (slider != null)
            {
                slider.value = _duration.PercentComplete;
            }
            if (materialFill != null)
            {
                materialFill.SetFill(_duration.PercentComplete);
            }
        }
    }

    /// <summary>
    /// The fill updates every frame for smooth motion, while the text changes only on the
    /// per-second tick.
    /// </summary>
    void Update()
    {
        UpdateSlider();
    }

}
