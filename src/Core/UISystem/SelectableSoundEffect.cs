/*
 * Plays a one-shot sound through AudioSourceTransform.instance whenever the
 * SelectableUIEventHandler on the same object reports a new selection state, a click or a change
 * of interactability. Each handler picks a clip set from SoundConfig: GetStateClipSet for the
 * state, or EnabledSet when the object becomes interactable. It draws one random clip and hands it
 * to PlayClip, which skips null clips and plays the rest at pitch and volume 1, or at values drawn
 * from the config ranges. Subscriptions are made in Start, once the handler has been fetched.
 */
using UnityEngine;
namespace Core.UISystem
{
    /// <summary>
    /// Plays the sounds of a SelectableSoundConfig when a unity Selectable changes state.
    /// this works via the EventSystem
    /// </summary>
    [RequireComponent(typeof(SelectableUIEventHandler))]
    public class SelectableSoundEffect : MonoBehaviour
    {
        /// <summary>
        /// HideInInspector keeps this field out of the default inspector, so the config has to be
        /// assigned from code or a custom editor.
        /// </summary>
        [HideInInspector]
        public SelectableSoundConfig SoundConfig;

        private SelectableUIEventHandler Selectable { get; set; }

        private void Start()
        {
            Selectable = GetComponent<SelectableUIEventHandler>();

            Selectable.SelectionChanged += OnSelectableStateChanged;
            Selectable.SelectableClicked += OnSelectableClicked;
            Selectable.InteractableChanged += OnInteractableChanged;
        }

        private void OnDestory()
        {
            Selectable.SelectableClicked -= OnSelectableClicked;
            Selectable.SelectionChanged -= OnSelectableStateChanged;
            Selectable.InteractableChanged -= OnInteractableChanged;
        }

        private void OnSelectableStateChanged(SelectionState newState)
        {
            if (SoundConfig != null)
            {
                // In the NORMAL state GetStateClipSet returns the shared empty set, whose clip
                // array is null, so GetRandomClip yields null and PlayClip plays nothing.
                PlayClip(SoundConfig.GetStateClipSet(newState).GetRandomClip());
            }
        }

        private void OnSelectableClicked()
        {
            if (SoundConfig != null)
            {
                // A press that ends in a click can draw from the Pressed set twice: once here and
                // once from the PRESSED state change raised on pointer down.
                PlayClip(SoundConfig.GetStateClipSet(SelectionState.PRESSED).GetRandomClip());
            }
        }

        private void OnInteractableChanged(bool target)
        {
            if (target == false)
            {
                if (SoundConfig != null)
                {
                    PlayClip(SoundConfig.GetStateClipSet(SelectionState.DISABLED).GetRandomClip());
                }
            }
            else
            {
                if (SoundConfig != null)
                {
                    PlayClip(SoundConfig.EnabledSet.GetRandomClip());
                }
            }
        }

        private void PlayClip(AudioClip clip)
        {
            if (clip != null)
            {
                if (SoundConfig.RandomizeClipSettings)
                {
                    // The RandomPitch draw comes before the RandomVolume draw in this argument
                    // list, matching the fixed 1, 1 pair in the other branch.
                    AudioSourceTransform.instance.PlayOnce(clip, SoundConfig.MixerGroup, Random.Range(SoundConfig.RandomPitch.x, SoundConfig.RandomPitch.y), Random.Range(SoundConfig.RandomVolume.x, SoundConfig.RandomVolume.y), 0);
                }
                else
                {
                    AudioSourceTransform.instance.PlayOnce(clip, SoundConfig.MixerGroup, 1, 1, 0);
                }
            }
        }
    }
}
