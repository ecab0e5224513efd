/*
 * Asset listing particle prefabs for the pressed, highlighted, disabled and enabled states.
 * ParticleAnimation clones these arrays and plays them on the matching selectable events.
 */
namespace Core.UISystem
{
    using System;
    using UnityEngine;

    [Serializable]
    public class ParticleAnimationConfig : ScriptableObject
    {
        [SerializeField]
        public ParticleSystem[] PressedParticles;

        [SerializeField]
        [Space(10)]
        public ParticleSystem[] HighlightedParticles;

        [SerializeField]
        [Space(10)]
        public ParticleSystem[] DisabledParticles;

        [SerializeField]
        [Space(10)]
        public ParticleSystem[] EnabledParticles;
    }
}
