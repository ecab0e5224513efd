/*
 * Plays a DOTween sequence on an icon for each timer state. Awake records the image's material and
 * makes a copy of it, and stores the transform's rest position and scale. Each config builds its
 * sequence from the copy and that rest pose. SetAnimationState kills any running sequence before
 * choosing the next one, so two sequences never drive the icon at once.
 */
using Core.UISystem;
using AlvaTra;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class Notification3DIconAnimation : MonoBehaviour
{
    public Transform animatedTransform;
    public Image animatedImage;

    public UIAnimationStateConfig speedupState;
    public UIAnimationStateConfig buildingState;
    public UIAnimationStateConfig actionState;
    public UIAnimationStateConfig claimableState;

    private Sequence _currentSequence;
    private Material _originalMaterial;
    private Material _instancedMaterial;
    private Vector3 _originalScale;
    private Vector3 _originalPosition;

    private void Awake()
    {
        _originalMaterial = animatedImage.material;
        // Tweens run on this copy, so material changes do not reach other images sharing the
        // original material.
        _instancedMaterial = new Material(_originalMaterial);
        _instancedMaterial.name += "(instanced)";

        // The rest scale and position are captured once and handed to every sequence, so each
        // animation starts from the same pose rather than wherever the last one stopped.
        _originalScale = animatedTransform.localScale;
        _originalPosition = animatedTransform.localPosition;
    }

    public void SetAnimationState(Timer.TimerState timerState)
    {
        if (_currentSequence != null)
        {
            _currentSequence.Kill();
        }

        switch (timerState)
        {
            case Timer.TimerState.None:
                // The None state puts the shared original material back and leaves no sequence
                // running.
                animatedImage.material = _originalMaterial;
                _currentSequence = null;
                break;
            case Timer.TimerState.InProgressBuilding:
                StartAnimation(buildingState);
                break;
            case Timer.TimerState.InProgressAction:
                StartAnimation(actionState);
                break;
            // Completeable maps to the speedup animation and Complete maps to the claimable one.
            case Timer.TimerState.Completeable:
                StartAnimation(speedupState);
                break;
            case Timer.TimerState.Complete:
                StartAnimation(claimableState);
                break;
        }
    }

    public void StartAnimation(UIAnimationStateConfig animationConfig)
    {
        // With a null config nothing plays and the image keeps whichever material it already had.
        if (ReferenceEquals(animationConfig, null))
            return;
        
        animatedImage.material = _instancedMaterial;
        _currentSequence = animationConfig.ToSequence(_instancedMaterial, animatedTransform, _originalPosition, _originalScale);
        _currentSequence.Play();
    }
}
