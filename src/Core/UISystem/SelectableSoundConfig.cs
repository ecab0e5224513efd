using UnityEngine;
using UnityEngine.Audio;

namespace Core.UISystem
{
    /// <summary>
    /// This is a config that defines sound effects for the Selectable interface.  This is for easy
    /// readability and data reuse for SelectableSoundEffect
    /// </summary>
    public class SelectableSoundConfig : ScriptableObject
    {
        /// <summary>
        /// Mixer group to use for the audiosource playing the clip
        /// </summary>
        [Header("Mixer Settings")]
        [Tooltip("The mixer group used to play this sound")]
        public AudioMixerGroup MixerGroup;

        /// <summary>
        /// These are the clips that get played when the Selectable state is set to "Pressed"
        /// One clip is randomly chosen from this list and played
        /// </summary>
        [Header("Audio Clips")]
        [Tooltip("Clips to play when the button is Pressed")]
        public AudioClipSet Pressed;

        /// <summary>
        /// These are the clips that get played when the Selectable state is set to "Highlighted"
        /// One clip is randomly chosen from this list and played
        /// </summary>
        [Tooltip("Clips to play when the button is Highlighted")]
        public AudioClipSet Highlighted;

        /// <summary>
        /// These are the clips that get played when the Selectable state is set to "Disabled"
        /// One clip is randomly chosen from this list and played
        /// </summary>
        [Tooltip("Clips to play when the button is Disabled")]
        public AudioClipSet Disabled;

        /// <summary>
        /// These are the clips that get played when the Selectable state is set to "Enabled"
        /// One clip is randomly chosen from this list and played
        /// </summary>
        [Tooltip("Clips to play when the button is Enabled")]
        public AudioClipSet EnabledSet;

        /// <summary>
        /// This defines the volume and pitch of the sound in the source.  If randomize is
        /// enabled, then the volume and pitch are random values between the minimum and maximum
        /// values you specify
        /// </summary>
        [Header("Randomization")]
        [Tooltip("Should this Config randomize sounds?")]
        public bool RandomizeClipSettings;

        /// <summary>
        /// x is the minimum and y the maximum. The default of (1,1) always gives full volume, even
        /// when randomising is on.
        /// </summary>
        [Tooltip("Min & Max Volume values.  A number will be randomly picked from between these two each time a sound is played.")]
        public Vector2 RandomVolume = Vector2.one;

        /// <summary>
        /// x is the minimum and y the maximum. The default of (1,1) always gives normal pitch, even
        /// when randomising is on.
        /// </summary>
        [Tooltip("Min & Max Pitch values.  A number will be randomly picked from between these two each time a sound is played.")]
        public Vector2 RandomPitch = Vector2.one;

        /// <summary>
        /// Holds an array of audio clips
        /// </summary>
        [System.Serializable]
        public class AudioClipSet
        {
            /// <summary>
            /// When this array is null or empty, GetRandomClip returns null, and callers then play
            /// nothing.
            /// </summary>
            public AudioClip[] AudioClips;

            public AudioClip GetRandomClip()
            {
                if (AudioClips != null && AudioClips.Length > 0)
                {
                    // The integer overload of Random.Range excludes its upper bound, so the index
                    // runs from 0 to Length - 1.
                    return AudioClips[Random.Range(0, AudioClips.Length)];
                }

                return null;
            }
        }

        /// <summary>
        /// Shared by every config and holds no clips, so it always yields null. It is returned for
        /// NORMAL and for any unlisted state.
        /// </summary>
        private static AudioClipSet EmptyClipSet = new AudioClipSet();

        /// <summary>
        /// Gets the in-state audio clip map if defined.  Returns empty clip map if not defined.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public AudioClipSet GetStateClipSet(SelectionState state)
        {
            switch(state)
            {
                case SelectionState.HIGHLIGHTED:
                {
                    return Highlighted;
                }
                case SelectionState.PRESSED:
                {
                    return Pressed;
                }
                case SelectionState.DISABLED:
                {
                    return Disabled;
                }
                default:
                {
                    return EmptyClipSet;
                }
            }
        }
    }
}
