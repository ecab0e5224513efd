/*
 * Plays particle bursts on a UI element when its selectable handler reports changes.
 * CreateParticlesFromConfig clones each prefab array from a config, parents the clones at this
 * transform's origin and stores them per state. Start finds a handler on the same object if none
 * is set and subscribes to it, and OnDestroy unsubscribes. Highlight, click and interactable
 * events then play the matching array without stopping the others.
 */
namespace Core.UISystem {
    using UnityEngine;

    public class ParticleAnimation : MonoBehaviour
    {
        [HideInInspector]
        public ParticleAnimationConfig myConfig;
        [HideInInspector]
        public ParticleSystem[] PressedParticles;
        [HideInInspector]
        public ParticleSystem[] HighlightedParticles;
        [HideInInspector]
        public ParticleSystem[] DisabledParticles;
        [HideInInspector]
        public ParticleSystem[] EnabledParticles;

        private Transform myTrans;
        [HideInInspector]
        public SelectableUIEventHandler Selectable;

        private void Start()
        {
            TryCache();

            // If no handler is found, the component stays silent; OnDestroy repeats this check so
            // it never unsubscribes from null.
            if (Selectable != null)
            {
                Subscribe();
            }
        }

        private void OnDestroy()
        {
            if (Selectable != null)
            {
                Unsubscribe();
            }
        }

        /// <summary>
        /// Fills the cached transform and handler only when they are missing, so an assigned
        /// handler is kept. It is called from Start and also from CreateParticlesFromConfig, which
        /// needs the transform for parenting whenever it runs.
        /// </summary>
        private void TryCache()
        {
            if (myTrans == null)
            {
                myTrans = transform;
            }

            if (Selectable == null)
            {
                Selectable = GetComponent<SelectableUIEventHandler>();
            }
        }

        private void Subscribe()
        {
            Selectable.SelectionChanged += OnSelectableStateChanged;
            Selectable.SelectableClicked += OnSelectableClicked;
            Selectable.InteractableChanged += OnInteractableChanged;
        }

        private void Unsubscribe()
        {
            Selectable.SelectableClicked -= OnSelectableClicked;
            Selectable.SelectionChanged -= OnSelectableStateChanged;
            Selectable.InteractableChanged -= OnInteractableChanged;
        }

        /// <summary>
        /// A null array in the config leaves the existing field unchanged, while an empty array
        /// sets the field to null through CreateArray. Clones made by earlier calls are not removed
        /// here.
        /// </summary>
        public void CreateParticlesFromConfig(ParticleAnimationConfig config)
        {
            TryCache();

            if (config.PressedParticles != null)
            {
                PressedParticles = CreateArray(config.PressedParticles);
            }

            if (config.HighlightedParticles != null)
            {
                HighlightedParticles = CreateArray(config.HighlightedParticles);
            }

            if (config.DisabledParticles != null)
            {
                DisabledParticles = CreateArray(config.DisabledParticles);
            }

            if (config.EnabledParticles != null)
            {
                EnabledParticles = CreateArray(config.EnabledParticles);
            }
        }

        /// <summary>
        /// Returns null for null or empty input, and PlayArray and StopArray skip null. Each prefab
        /// is cloned, made a child of this transform and reset to zero local position and rotation,
        /// keeping input order.
        /// </summary>
        public ParticleSystem[] CreateArray(ParticleSystem[] initial)
        {
            if (initial == null)
            {
                return null;
            }

            if (initial.Length == 0)
            {
                return null;
            }

            ParticleSystem[] array = new ParticleSystem[initial.Length];

            for (int i = 0; i < initial.Length; i++)
            {
                ParticleSystem inst = Instantiate(initial[i]);
                Transform instTrans = inst.transform;
                instTrans.SetParent(myTrans);
                instTrans.localPosition = Vector3.zero;
                instTrans.localRotation = Quaternion.identity;
                array[i] = inst;
            }

            return array;
        }

        private void OnSelectableStateChanged(SelectionState newState)
        {
            // Only the highlighted state plays particles; every other selection state is ignored.
            if (newState == SelectionState.HIGHLIGHTED)
                PlayArray(HighlightedParticles);
        }

        private void OnSelectableClicked()
        {
            PlayArray(PressedParticles);
        }

        /// <summary>
        /// False plays the disabled set and true plays the enabled set.
        /// </summary>
        private void OnInteractableChanged(bool target)
        {
            if (!target)
            {
                PlayArray(DisabledParticles);
                return;
            }

            PlayArray(EnabledParticles);
        }

        public void PlayArray(ParticleSystem[] parts)
        {
            if (parts == null)
            {
                return;
            }

            for (int i = 0; i < parts.Length; i++)
            {
                ParticleSystem p = parts[i];

                // Skips empty slots, including clones that were destroyed, since destroyed Unity
                // objects compare equal to null.
                if (p != null)
                {
                    parts[i].Play();
                }
            }
        }

        public void StopArray(ParticleSystem[] parts)
        {
            if (parts == null)
            {
                return;
            }

            for (int i = 0; i < parts.Length; i++)
            {
                ParticleSystem p = parts[i];

                if (p != null)
                {
                    parts[i].Stop();
                }
            }
        }

        /// <summary>
        /// Detaches each ParticleSystem found on this object or below it, then destroys it in play
        /// mode only. Outside play mode the objects are just moved to the scene root.
        /// </summary>
        public void ClearAllChildParticles()
        {
            ParticleSystem[] children = GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem child in children)
            {
                child.transform.SetParent(null);

                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }
}
