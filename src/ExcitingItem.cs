using DG.Tweening;
using UnityEngine;

/// <summary>
/// A single reward item shown by the exciting panel.
/// </summary>
public class ExcitingItem : ItemDisplay
{
    public ParticleSystem particleDot;
    public bool unlockable;

    // pulse the item to show it can be unlocked
    public void PlayUnlockingAnimation()
    {
        // The pulse shrinks by 0.1 from the current x scale and returns to it; a scale of 1 goes
        // to 0.9 and back.
        float baseScale = transform.localScale.x;
        Sequence pulseSequence = DOTween.Sequence();
        // Loops 1000 times rather than forever, each cycle being 0.3 + 0.3 + 0.4 = 1 second, so
        // the pulse runs for about 1000 seconds.
        pulseSequence.SetLoops(1000);
        pulseSequence.Append(transform.DOScale(baseScale - 0.1f, 0.3f));
        pulseSequence.Append(transform.DOScale(baseScale, 0.3f));
        pulseSequence.AppendInterval(0.4f);
    }
}
