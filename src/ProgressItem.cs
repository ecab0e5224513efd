/*
 * Fills a material-based progress bar and an optional "current/total" or percentage label, either
 * at once or animated over an interval along animationCurve. Callers pass counts or a fraction,
 * and counts are turned into a fraction of the total. The fraction is clamped to 0–1 where it is
 * set directly, and an optional colour band picked from it is written to a material property.
 * Animated calls run as coroutines, so overlapping calls each keep writing the fill until their
 * own interval ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Displays nothing on its own. Does not update itself. Use the supplied methods within
/// this script to modify the UI elements on it indirectly.
/// Inspectable UI elements provide easy transitions between elements and can fill an
/// image you provide as a sprite.
/// </summary>
public class ProgressItem : MonoBehaviour
{
    [Header("Fill Target")]
    public UIMaterialFill materialFill;
    
    [Header("Text Pointers")]
    public TextMeshProUGUI valueText;
    /// <summary>
    /// Cached from valueText so the label can be shown or hidden as a whole. TryCache fills it
    /// lazily because the setters can be called before Awake has run.
    /// </summary>
    private GameObject valueGameObject;
	/// <summary>
	/// The last values passed in; SetProgressBarWithNums clamps currentNum to totalNum.
	/// </summary>
	public int totalNum;
    public int currentNum;

    [Header("Color FX")]
    public bool enableColorChange;
    public ColorChange myColorChange;
    /// <summary>
    /// Four colour bands chosen by fill fraction: below 0.15, below 0.4, below 0.65, and everything
    /// above.
    /// </summary>
    [System.Serializable]
    public class ColorChange
    {
        [Header("Shader Target")]
        public string materialPropertyTarget;
        [Header("Colors")]
        public Color fifteenPercent;
        public Color fourtyPercent;
        public Color sixtyFivePercent;
        public Color hundredPercent;
    }

    //---------------------
    public AnimationCurve animationCurve;
    

    //---------------------

    /// <summary>
    /// Set the defaults
    /// </summary>
    void Awake()
    {
        TryCache();
    }

    void TryCache()
    {
        if (valueGameObject == null && valueText != null)
        {
            valueGameObject = valueText.gameObject;
        }
    }
    //---------------------
    void OnDestroy()
    {
        Clear();
    }
    //---------------------

    /// <summary>
    /// Cleanup
    /// </summary>
    public void Clear()
    {

    }

    /// <summary>
    /// Shows startInt of totalInt at once, then animates to endInt. For example, 3, 7 and 10 set
    /// the fill to 0.3 and the label to "3/10", then move towards 0.7 and "7/10". Nothing is
    /// clamped here.
    /// </summary>
    public void SetProgressBarWithNumsAnimate(int startInt, int endInt, int totalInt, bool showText = false, float interval = 1.5f)
    {
        totalNum = totalInt;
        currentNum = endInt;
        float progressPercentage = (float)startInt / totalNum;
        if (materialFill != null)
        {
            materialFill.fillAmount = progressPercentage;
        }
        TryCache();
        if (showText && valueText != null)
        {
            valueGameObject.SetActive(true);
            valueText.text = string.Format("{0}/{1}", startInt, totalNum);
        }
        else if (valueText != null)
        {
            valueGameObject.SetActive(false);
        }
        // The coroutine only rewrites the label text and leaves the visibility set above
        // untouched.
        StartCoroutine(AnimateProgressBarInt(startInt, endInt, totalInt, showText, interval));
    }

    public void SetProgressBarWithNums(int current, int total, bool animate = false, bool showText = false, float interval = 1.5f)
    {
        totalNum = total;
        currentNum = current;
        TryCache();
        // Nothing changes, including the label, when total is zero or negative or there is no fill
        // component.
        if (totalNum > 0 && materialFill != null)
        {
            // Over-full counts are clamped, so 12 of 10 shows "10/10" and a full bar.
            if (currentNum > totalNum)
            {
                currentNum = totalNum;
            }
            var perc = (float)currentNum / totalNum;
            if (showText && valueText != null)
            {
                valueGameObject.SetActive(true);
                valueText.text = string.Format("{0}/{1}", currentNum, totalNum);
            }
            else if (valueText != null)
            {
                // The label is hidden during the fill call and shown again afterwards when
                // showText is set. The fill call gets showText false, so it never replaces the
                // count with a percentage.
                valueText.gameObject.SetActive(false);
            }
            SetProgressBarWithPerc(perc, animate, false);
            if (showText && valueText != null)
            {
                valueText.gameObject.SetActive(true);
            }
        }
    }



    /// <summary>
    /// Causes the progress bar to fill
    /// </summary>
    public void SetProgressBarWithPerc(float percentage, bool animate = false, bool showText = false, float interval = 1.5f)
    {
        // Clamps to 0–1, so -0.2 fills nothing and 1.3 fills completely.
        if (percentage < 0)
        {
            percentage = 0f;
        }
        if (percentage > 1)
        {
            percentage = 1f;
        }

        if (!animate)
        {
            if (materialFill != null)
            {
                materialFill.SetFill(percentage);
            }
            if (showText && !ReferenceEquals(valueText, null))
            {
                // "{0:0%}" multiplies by 100 and rounds, so 0.426 shows "43%".
                valueText.text = string.Format("{0:0%}", percentage);
            }
        }
        else
        {
            // Animates from the current fill, or from 0 when there is no fill component; this path
            // does not update the label.
            float start = 0;
            if (materialFill != null)
            {
                start = materialFill.fillAmount;
            }
            StartCoroutine(AnimateProgressBar(start, percentage, false));
        }
        // The colour is picked from the target fraction, not the animated one, so it switches when
        // an animation starts. For example, 0.5 falls in the sixtyFivePercent band.
        if (enableColorChange)
        {
            Color colorToSet = new Color(0, 0, 0);
            if (percentage < 0.15)
            {
                colorToSet = myColorChange.fifteenPercent;
            }
            else if (percentage < 0.4)
            {
                colorToSet = myColorChange.fourtyPercent;
            }
            else if (percentage < 0.65)
            {
                colorToSet = myColorChange.sixtyFivePercent;
            }
            else
            {
                colorToSet = myColorChange.hundredPercent;
            }
            if (materialFill != null)
            {
                materialFill.SetColor(myColorChange.materialPropertyTarget, colorToSet);
            }
        }
    }

    #region Animations

    IEnumerator AnimateProgressBar(float startPerc, float endPerc, bool showText = false, float interval = 1.5f)
    {
        //Animation properties
        float timer = 0;
        // interval is the duration in seconds.
        float animationTime = interval;
        // The frame time is read again and added every frame.
        while (timer < animationTime)
        {
            yield return null;
            // The first fill is written one frame after the call, because the yield comes before
            // the time step.
            timer += Time.deltaTime;
            // The curve is sampled at elapsed time over the interval, and LerpUnclamped lets curve
            // values outside 0–1 overshoot the start or end fill.
            float lerpPercent = animationCurve.Evaluate(timer / animationTime);
            if (materialFill != null)
            {
                materialFill.SetFill(Mathf.LerpUnclamped(startPerc, endPerc, lerpPercent));
            }
            if (showText && !ReferenceEquals(valueText, null))
            {
                // Shows the curve value as the percentage, not the fill fraction.
                valueText.text = string.Format("{0:0%}", lerpPercent);
            }
        }
        //Set to final
        var finalLerp = animationCurve.Evaluate(1f);
        if (materialFill != null)
        {
            materialFill.SetFill(Mathf.LerpUnclamped(startPerc, endPerc, finalLerp));
        }
        if (showText && !ReferenceEquals(valueText, null))
        {
            valueText.text = string.Format("{0:0%}", finalLerp);
        }
    }

    IEnumerator AnimateProgressBarInt(int startInt, int endInt, int totalInt, bool showText = false, float interval = 1.5f)
    {
        //Animation properties
        float timer = 0;
        float animationTime = interval;
        while (timer < animationTime)
        {
            yield return null;
            timer += Time.deltaTime;
            float lerpPercent = animationCurve.Evaluate(timer / animationTime);

            // Fractions are recomputed each frame from the ints, so 3 and 7 of 10 give 0.3 and
            // 0.7.
            var startFloat = (float)startInt / totalInt;
            var endFloat = (float)endInt / totalInt;

            if (materialFill != null)
            {
                materialFill.SetFill(Mathf.LerpUnclamped(startFloat, endFloat, lerpPercent));
            }
            if (showText && !ReferenceEquals(valueText, null))
            {
                // Mathf.Lerp clamps and the cast truncates, so an interpolated 6.9 shows "6/10",
                // and halfway from 3 to 7 on a linear curve shows "5/10".
                var score = (int)Mathf.Lerp(startInt, endInt, lerpPercent);
                valueText.text = string.Format("{0}/{1}", score, totalInt);
            }
        }
        //Set to final
        var finalLerp = animationCurve.Evaluate(1f);
        if (materialFill != null)
        {
            materialFill.SetFill(Mathf.LerpUnclamped((float)startInt / totalInt, (float)endInt / totalInt, finalLerp));
        }
        if (showText && !ReferenceEquals(valueText, null))
        {
            // The label ends on the exact endInt, while the fill ends on the curve's value at 1.
            valueText.text = string.Format("{0}/{1}", endInt, totalInt);
        }
    }
    #endregion
}
