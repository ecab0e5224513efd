/*
 * Describes UI animations for each button state and turns one state's settings into a single
 * DOTween sequence. ToSequence builds separate position, scale and material tracks, each from its
 * keys or, if a track has none, from a zero-length tween that holds the start value. It then
 * overlays the tracks from time zero and applies the state's own loop mode to the whole sequence.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace Core.UISystem
{
    [Serializable]
    public class UIAnimationConfig : ScriptableObject
    {
        [SerializeField]
        [Header("Button State Animation Configs")]
        public UIAnimationStateConfig PressedConfig;

        [SerializeField]
        public UIAnimationStateConfig HighlightedConfig;

        [SerializeField]
        public UIAnimationStateConfig DisabledConfig;

        [SerializeField]
        public UIAnimationStateConfig ToggledConfig;
    }

    [Serializable]
    public class UIAnimationStateConfig : ScriptableObject
    {
        public AnimationMotion motion;


        [SerializeField]
        public PositionAnimationSequence positionAnimationSequence;

        [SerializeField]
        [Space(10)]
        public ScaleNonUniformAnimationSequence scaleAnimationSequence;

        [Space(10)]
        [SerializeField]
        public MaterialAnimationSequence materialAnimationSequence;

        public Sequence ToSequence(Material instancedMaterial, Transform baseTransform, Vector3 startPosition, Vector3 startScale)
        {
            Sequence positionSequence = DOTween.Sequence();
            // Each track starts paused and is kept after it completes; a track that has keys is
            // replaced by a freshly built sequence instead.
            positionSequence.SetAutoKill(false);
            positionSequence.Pause();

            Sequence scaleSequence = DOTween.Sequence();
            scaleSequence.SetAutoKill(false);
            scaleSequence.Pause();

            Sequence materialSequence = DOTween.Sequence();
            materialSequence.SetAutoKill(false);
            materialSequence.Pause();

            if (positionAnimationSequence.SequenceKeys.Length > 0)
            {
                positionSequence = PositionAnimation.InitializeTween(positionAnimationSequence, baseTransform, startPosition);
            }
            else
            {
                // A zero-duration move still snaps the transform to startPosition when the
                // combined sequence plays, so a state with no position keys still resets position.
                positionSequence.Append(baseTransform.DOLocalMove(startPosition, 0));
            }

            if (scaleAnimationSequence.SequenceKeys.Length > 0)
            {
                scaleSequence = ScaleNonUniformAnimation.InitializeTween(scaleAnimationSequence, baseTransform, startScale);
            }
            else
            {
                scaleSequence.Append(baseTransform.DOScale(startScale, 0));
            }

            if (materialAnimationSequence.SequenceKeys.Length > 0)
            {
                materialSequence = MaterialAnimation.InitializeTween(materialAnimationSequence, instancedMaterial);
            }
            else
            {
                // Holds the material's "_Greyscale" value as read at build time, so the material
                // track always contains a tween.
                materialSequence.Append(instancedMaterial.DOFloat(instancedMaterial.GetFloat("_Greyscale"), "_Greyscale", 0));
            }

            // Inserting both tracks at time 0 runs all three in parallel, so the combined length
            // equals that of the longest track.
            materialSequence.Insert(0, scaleSequence);
            materialSequence.Insert(0, positionSequence);

            // This loop mode applies to the combined sequence, separately from the Motion set
            // inside each track's own sequence.
            if(motion == AnimationMotion.PING_PONG)
            {
                materialSequence.SetLoops(-1, LoopType.Yoyo);
            }
            else if (motion == AnimationMotion.LOOP)
            {
                materialSequence.SetLoops(-1, LoopType.Restart);
            }

            return materialSequence;
        }
    }
}
