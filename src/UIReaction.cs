using DG.Tweening;
using UnityEngine;

/// <summary>
/// A short scale tween on this object: Enter pops it in from nothing to its own scale, Exit
/// shrinks it away to nothing.
/// </summary>
public class UIReaction : MonoBehaviour
{
    public enum UIEventType
    {
        Enter,
        Exit
    }

    [Tooltip("Seconds each reaction takes")]
    public float duration = 0.25f;
    public Ease enterEase = Ease.OutBack;
    public Ease exitEase = Ease.InQuad;

    private Vector3 shownScale;
    private bool scaleCached = false;

    void Awake()
    {
        TryCacheScale();
    }

    /// <summary>
    /// Starts the reaction after delay seconds, stopping any reaction still playing on this object.
    /// Enter starts from zero scale at once, so nothing shows during the delay.
    /// </summary>
    public void DoReaction(UIEventType type, float delay = 0f)
    {
        TryCacheScale();
        transform.DOKill();

        if (type == UIEventType.Enter)
        {
            transform.localScale = Vector3.zero;
            transform.DOScale(shownScale, duration).SetDelay(delay).SetEase(enterEase);
        }
        else
        {
            transform.DOScale(Vector3.zero, duration).SetDelay(delay).SetEase(exitEase);
        }
    }

    /// <summary>
    /// The scale the object has before any reaction ran is the one Enter returns it to.
    /// </summary>
    private void TryCacheScale()
    {
        if (!scaleCached)
        {
            shownScale = transform.localScale;
            scaleCached = true;
        }
    }
}
