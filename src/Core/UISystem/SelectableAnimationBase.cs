/*
 * Runs keyframe animations with coroutines instead of tweens, leaving subclasses to decide how a
 * single key, or a blend between two keys, is applied. StartAnimation stops any running animation,
 * then applies a lone key at once or starts ProcessAnimation. ProcessAnimation plays one
 * key-to-key segment at a time through UpdateAnimation and picks the next pair based on the
 * sequence's motion mode. IsPlaying stays true until that loop ends or StopAnimation clears it.
 */
namespace Core.UISystem
{
    using System.Collections;
    using UnityEngine;

    public abstract class SelectableAnimationBase<S, F> : MonoBehaviour
        where S : AnimationSequenceData<F>
        where F : AnimationKeyFrameData
    {
        public bool IsPlaying { get; private set; }

        private Coroutine processRoutine;
        private Coroutine updateRoutine;

        protected void StopAnimation()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                // Stopped by reference, matching how StartAnimation and ProcessAnimation start them.
                if (processRoutine != null) StopCoroutine(processRoutine);
                if (updateRoutine != null) StopCoroutine(updateRoutine);
            }
        }

        protected void StartAnimation(S sequenceData)
        {
            StopAnimation();

            if (sequenceData == null || sequenceData.SequenceKeys == null)
            {
                return;
            }

            // A single key has nothing to blend with, so it is applied directly and IsPlaying
            // stays false; with zero keys nothing happens.
            if (sequenceData.SequenceKeys.Length > 1)
            {
                processRoutine = StartCoroutine(ProcessAnimation(sequenceData));
            }
            else if (sequenceData.SequenceKeys.Length == 1)
            {
                ApplyKeyData(sequenceData.SequenceKeys[0]);
            }
        }

        protected IEnumerator ProcessAnimation(S sequenceData)
        {
            // This is set before the first yield, so it is already true when StartAnimation
            // returns, and StopAnimation can end this run.
            IsPlaying = true;
            bool isForward = true;
            int index = 0;

            while (IsPlaying)
            {
                if (isForward)
                {
                    updateRoutine = StartCoroutine(UpdateAnimation(sequenceData.SequenceKeys[index], sequenceData.SequenceKeys[index + 1]));
                    yield return updateRoutine;
                }
                else
                {
                    updateRoutine = StartCoroutine(UpdateAnimation(sequenceData.SequenceKeys[index], sequenceData.SequenceKeys[index - 1]));
                    yield return updateRoutine;
                }

                // With keys 0, 1 and 2, single play runs 0→1, then 1→2, then stops.
                if (sequenceData.Motion == AnimationMotion.SINGLE_PLAY)
                {
                    index += 1;

                    if (index == sequenceData.SequenceKeys.Length - 1)
                    {
                        IsPlaying = false;
                    }
                }
                else if (sequenceData.Motion == AnimationMotion.PING_PONG)
                {
                    // Ping-pong runs 0→1, 1→2, 2→1, 1→0 and repeats, turning around at either end.
                    if (isForward)
                    {
                        index += 1;

                        if (index == sequenceData.SequenceKeys.Length - 1)
                        {
                            isForward = false;
                        }
                    }
                    else
                    {
                        index -= 1;

                        if (index == 0)
                        {
                            isForward = true;
                        }
                    }
                }
                else if (sequenceData.Motion == AnimationMotion.LOOP)
                {
                    // Loop runs 0→1 and 1→2, then resets to 0 and starts again at 0→1, with no
                    // segment from the last key back to the first.
                    index += 1;

                    if (index == sequenceData.SequenceKeys.Length - 1)
                    {
                        index = 0;
                    }
                }
            }
        }

        public abstract void ApplyKeyData(F keyData);

        /// <summary>
        /// The last percent inside the loop can exceed 1. With a duration of 0.1 and steps of 0.03,
        /// it reaches 1.2 before the loop exits, and the final call at 1.0 then sets the exact end
        /// value. A duration of zero or less skips straight to that final call.
        /// </summary>
        private IEnumerator UpdateAnimation(F currentFrameData, F nextFrameData)
        {
            if (currentFrameData.Duration > 0)
            {
                float timer = 0.0f;
                // Delta time is read at every step, so the timing follows elapsed time.
                while (timer <= currentFrameData.Duration)
                {
                    timer += Time.deltaTime;
                    float lerpPercent = (timer / currentFrameData.Duration);
                    ApplyAnimation(currentFrameData, nextFrameData, lerpPercent);
                    yield return null;
                }
            }

            ApplyAnimation(currentFrameData, nextFrameData, 1.0f);
        }

        public abstract void ApplyAnimation(F startFrame, F endFrame, float lerpPercent);
    }
}
