/*
 * Animates a stat display from a start value to an end value out of a total. The number counts in
 * a coroutine shaped by statCurve, while the fill bar's X scale tweens with DOTween over the same
 * half second. The fill scale is the value divided by the total, so 30 of 120 gives 0.25.
 * SetStatsToZero shows 0 and empties the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using TMPro;

public class StatProgressAnimation : MonoBehaviour
{
    public RectTransform statIcon;

    public TextMeshProUGUI statText;

    public RectTransform statFill;

    public int statNum;

    public AnimationCurve statCurve;
    
    public void SetStatsToZero()
    {
        statText.text = 0.ToString();
        Vector3 scale = statFill.localScale;
        scale.x = 0;
        statFill.localScale = scale;
    }

    public void StartAnimationFromZero(int currentNum, int totalNum)
    {
        StartAnimationWithBeginStats(0, currentNum, totalNum);
    }

    public void StartAnimationWithBeginStats(int startNum, int endNum, int totalNum)
    {
        Debug.Log("stats start value: " + startNum + " end value: " + endNum + "total value: " + totalNum + "~~~~~~~~~~~~~~~~~~~~~~~~~~");
        statText.text = startNum.ToString();
        var animationTime = 0.5f;
        StartCoroutine(AnimateProgressBarInt(startNum, endNum, totalNum, animationTime));
        float begin = (float)startNum / (float)totalNum;
        float target = (float)endNum / (float)totalNum;
        // The bar jumps to the start fraction before tweening, so 20 to 50 out of 100 runs from
        // 0.2 to 0.5.
        Vector3 beginScale = statFill.localScale;
        beginScale.x = begin;
        statFill.localScale = beginScale;
        statFill.DOScaleX(target, animationTime);
    }
    
    private IEnumerator AnimateProgressBarInt(int startInt, int endInt, int totalInt, float interval = 1.5f)
    {
        float timer = 0;
        float animationTime = interval;
        float dt = Time.deltaTime;

        while (timer < animationTime)
        {
            // Waits one frame before each update, so the first change appears a frame after the
            // start.
            yield return null;
            dt = Time.deltaTime;
            timer += dt;

            // statCurve maps normalized time to the blend between start and end, and the int cast
            // truncates toward zero.
            float lerpPercent = statCurve.Evaluate(timer / animationTime);
            int score = (int)Mathf.Lerp(startInt, endInt, lerpPercent);

            statText.text = string.Format("{0}", score);
        }

        // Sets the exact end value, since the last frame's curve sample may not land on it.
        statText.text = string.Format("{0}", endInt);

    }
}
