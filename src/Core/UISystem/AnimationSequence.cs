/*
 * Plays the entries of Animations one after another from a coroutine. Play starts entry 0, and
 * each frame the coroutine waits while the current entry plays, then calls AdvanceSequence.
 * AdvanceSequence starts the next entry whose GameObject is active in the hierarchy and passes
 * over inactive ones. CurrentIndex reaching Animations.Length ends the sequence.
 */
using System.Collections;
using UnityEngine;

namespace Core.UISystem
{
    public class AnimationSequence : AnimationBase
    {
        #region Public properties

        public AnimationBase[] Animations;

        private int CurrentIndex { get; set; }

        public override bool IsPlaying {
            get
            {
                // Example: with 3 entries, indices 0 to 2 count as playing and 3 means finished.
                return CurrentIndex < Animations.Length;
            }
        }

        #endregion
        #region Public member functions

        public override void Play()
        {
            if(Animations.Length > 0)
            {
                StartCoroutine(SequenceCoroutine());
            }            
        }

        public override void Stop()
        {
            // Each pass stops the current entry and advances, which starts the next one, so every
            // remaining active entry is briefly played and stopped before the index runs past the
            // end.
            while(IsPlaying)
            {
                SkipToNextSequence();
            }
        }
        #endregion

        #region Private member functions

        IEnumerator SequenceCoroutine()
        {
            CurrentIndex = 0;

            Animations[CurrentIndex].Play();

            while (IsPlaying)
            {
                if(Animations[CurrentIndex].IsPlaying)
                {
                    yield return null;
                }
                else
                {
                    AdvanceSequence();
                }
            }
        }

        public void AdvanceSequence()
        {
            CurrentIndex ++;
            if (IsPlaying)
            {
                if (Animations[CurrentIndex].gameObject.activeInHierarchy)
                {
                    Animations[CurrentIndex].Play();
                }
                else
                {
                    AdvanceSequence();
                }

            }
        }

        public void StopCurrentSequence()
        {
            if (IsPlaying && Animations[CurrentIndex].IsPlaying)
            {
                Animations[CurrentIndex].Stop();
            }
        }

        public void SkipToNextSequence()
        {
            StopCurrentSequence();
            AdvanceSequence();
        }

        #endregion
    }
}
