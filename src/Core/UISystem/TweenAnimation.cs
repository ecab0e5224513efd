/*
 * Base for DOTween-driven animations: subclasses build AnimationSequence, and IsPlaying reads it,
 * so the sequence must exist first. SetLooping makes a tween repeat forever for LOOP or PING_PONG
 * and leaves any other motion to play once.
 */
using DG.Tweening;
using UnityEngine;

namespace Core.UISystem
{
    public abstract class TweenAnimation : AnimationBase
    {
        protected Sequence AnimationSequence;

        public override bool IsPlaying
        {
            get
            {
                return this.AnimationSequence.IsPlaying();
            }
        }

        public static void SetLooping(Tweener tween, AnimationMotion motion)
        {
            if (motion == AnimationMotion.LOOP)
            {
                tween.SetLoops(-1, LoopType.Restart);
            }
            else if (motion == AnimationMotion.PING_PONG)
            {
                tween.SetLoops(-1, LoopType.Yoyo);
            }
        }
    }
}
