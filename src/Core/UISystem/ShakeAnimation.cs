/*
 * Shakes Target, or this component's own transform when Target is unset, using a DOTween position
 * shake of Duration seconds and Strength. IsPlaying and Stop act on the tween from the most recent
 * Play.
 */
using UnityEngine;

using DG.Tweening;

namespace Core.UISystem
{
    public class ShakeAnimation : AnimationBase
    {
        public Transform Target;
        public float Duration = 1f;
        public float Strength = 10;
        public Tweener ShakeTween;

        public override bool IsPlaying
        {
            get
            {
                return ShakeTween.IsPlaying();
            }
        }

        public override void Play()
        {
            ShakeTween = (Target != null ? Target : transform).DOShakePosition(Duration, Strength);
        }

        public override void Stop()
        {
            // Passing true completes the tween before killing it, so the target ends at the
            // tween's end state rather than mid-shake.
            ShakeTween.Kill(true);
        }
    }
}
