/*
 * Plays named clips on a legacy Animation component for a map node. Appear and disappear each run
 * their own coroutine, which waits for the clip to end, then turns the animator off, resets the
 * scale to one and invokes an optional callback. Select and deselect share one tracked coroutine,
 * so starting either stops the other's run before crossfading to the selected or idle clip.
 */
using System.Collections;

using UnityEngine;

namespace Map.Nodes {
    public class NodeAnimationController : MonoBehaviour {
        private const string Idle = "NodeIdle";
        private const string Appear = "NodeAppear";
        private const string Disappear = "NodeDisappear";
        private const string Selected = "NodeSelected";

        public delegate void AnimationFinshedHandler();

        /// <summary>
        /// Only the select and deselect coroutines are stored here. Appear and disappear runs are
        /// not tracked and cannot be stopped by these triggers.
        /// </summary>
        private Coroutine AnimationCoroutine;

        public Animation NodeAnimator;

        public void TriggerAppear(AnimationFinshedHandler finishedCallback) {
            StartCoroutine(AnimationPlayCoroutine(finishedCallback, Appear));
        }

        public void TriggerDisappear(AnimationFinshedHandler finishedCallback) {
            StartCoroutine(AnimationPlayCoroutine(finishedCallback, Disappear));
        }

        public void TriggerSelected() {
            // Stopping the running coroutine first keeps a quick select and deselect from fighting
            // over the same clips.
            if (AnimationCoroutine != null) {
                StopCoroutine(AnimationCoroutine);
                AnimationCoroutine = null;
            }
            AnimationCoroutine = StartCoroutine(SelectAnimation());
        }

        public void TriggerDeselected() {
            if (AnimationCoroutine != null) {
                StopCoroutine(AnimationCoroutine);
                AnimationCoroutine = null;
            }
            AnimationCoroutine = StartCoroutine(DeselectAnimation());
        }

        private IEnumerator SelectAnimation() {
            PlayClip(Idle);

            // While any clip is still playing, a 0.25 second crossfade to the selected clip is
            // requested again each frame. Once nothing is playing, the selected clip is started
            // directly.
            while (NodeAnimator.isPlaying) {
                NodeAnimator.CrossFade(Selected, 0.25f);
                yield return null;
            }
            PlayClip(Selected);
        }

        private IEnumerator DeselectAnimation() {
            // Until nothing is playing, a crossfade to idle is requested each frame. After that
            // the animator is switched off.
            while (NodeAnimator.isPlaying) {
                NodeAnimator.CrossFade(Idle, 0.25f);
                yield return null;
            }
            NodeAnimator.enabled = false;
            // The scale is reset to one so the node does not stay at whatever scale the last
            // animation frame left.
            transform.localScale = Vector3.one;
        }

        private IEnumerator AnimationPlayCoroutine(AnimationFinshedHandler finishedCallback, string animation) {
            // The animator is left enabled until the clip ends, then disabled. This matches the
            // other coroutines.
            PlayClip(animation);

            while (NodeAnimator.isPlaying) {
                yield return null;
            }
            NodeAnimator.enabled = false;
            transform.localScale = Vector3.one;

            if (finishedCallback != null) {
                // Runs only after the clip has finished and the scale has been reset.
                finishedCallback.Invoke();
            }
        }

        private void PlayClip(string animation) {
            NodeAnimator.Play(animation);
            // The component is enabled here because the coroutines disable it when they finish.
            NodeAnimator.enabled = true;
        }
    }
}
