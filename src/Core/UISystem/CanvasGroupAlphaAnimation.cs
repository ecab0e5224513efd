/*
 * Fades a CanvasGroup from StartAlpha to EndAlpha with a DOTween DOFade tween. Play stops any
 * running fade before starting. Stop kills the tween and sets alpha straight to EndAlpha, so
 * stopping jumps to the finished state.
 */
using DG.Tweening;
using UnityEngine;

namespace Core.UISystem
{
    public class CanvasGroupAlphaAnimation : AnimationBase
    {
        #region Public fields

        public CanvasGroup Group;

        /// <summary>
        /// Passed to DOFade as the duration in seconds, so a larger value gives a slower fade.
        /// </summary>
        public float TransitionSpeed = 1f;

        public float StartAlpha = 0f;

        public float EndAlpha = 1f;

        #endregion

        #region Public properties

        private Tweener AlphaTweener;

        public override bool IsPlaying
        {
            get
            {
                return AlphaTweener != null && AlphaTweener.IsPlaying();
            }
        }
        #endregion

        #region Public member functions

        public override void Play()
        {
            Stop();
            Group.alpha = StartAlpha;
            AlphaTweener = Group.DOFade(EndAlpha, TransitionSpeed);
            AlphaTweener.Play();
        }

        public override void Stop()
        {
            if (AlphaTweener != null)
            {
                AlphaTweener.Kill(false);
            }
            AlphaTweener = null;            
            Group.alpha = EndAlpha;           
        }
        #endregion
    }
}
