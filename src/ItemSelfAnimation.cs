/*
 * Plays an appear effect with DOTween. The item starts invisible at 1.5 scale and fades to 0.2
 * after a delay, then the flash fades in. Finally the item fades in fully while shrinking to
 * normal size and the flash fades out. The effect does nothing unless all three references are
 * set.
 */
using DG.Tweening;
using UnityEngine;

public class ItemSelfAnimation : MonoBehaviour
{
    public RectTransform selfScaleTransform;
    public CanvasGroup selfCanvasGroup;

    public CanvasGroup flashCanvas;

    public void DoItemShowUpAnimation(float interval, float startDelay = 0.0f)
    {
        if(selfCanvasGroup != null && selfScaleTransform != null && flashCanvas != null)
        {
            selfCanvasGroup.alpha = 0.0f;
            selfScaleTransform.localScale = new Vector3(1.5f, 1.5f, 1.0f);

            flashCanvas.alpha = 0.0f;

            // Show up flash
            Sequence seq = DOTween.Sequence();
            // For example, interval 1 with startDelay 0.2 waits 0.7 seconds.
            seq.AppendInterval(interval * 0.5f + startDelay);
            seq.Append(selfCanvasGroup.DOFade(0.2f, 0.1f));
            seq.Append(flashCanvas.DOFade(0.9f, interval * 0.2f));
            seq.Append(selfCanvasGroup.DOFade(1.0f, interval));

            // Join runs alongside the last appended fade, so scaling and the flash fade-out
            // overlap the final fade-in.
            seq.Join(selfScaleTransform.DOScale(1.0f, interval));
            seq.Join(flashCanvas.DOFade(0.0f, interval));
        }
    }
}
