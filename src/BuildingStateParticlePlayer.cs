/*
 * Maps building states to groups of particle systems: each StateParticle pairs one trigger state
 * with the systems to start or stop. Play and stop act on every entry whose trigger matches, so a
 * state listed twice drives both groups. BuildingController calls PlayStateParticles on each
 * display update.
 */
using UnityEngine;

public class BuildingStateParticlePlayer : MonoBehaviour
{
    public BuildingStateParticlePlayer.StateParticle[] stateParticles;

    /// <summary>
    /// Systems of other states are not touched, so particles from an earlier state keep playing
    /// until stopped.
    /// </summary>
    public void PlayStateParticles(BuildingState state)
    {
        for (int i = 0; i < stateParticles.Length; i++)
        {
            BuildingStateParticlePlayer.StateParticle stateParticle = stateParticles[i];
            if (stateParticle.triggerState == state)
            {
                for (int j = 0; j < stateParticle.particles.Length; j++)
                {
                    ParticleSystem particleSystem = stateParticle.particles[j];
                    particleSystem.Play();
                }
            }
        }
    }

    public void StopStateParticles(BuildingState state)
    {
        for (int i = 0; i < stateParticles.Length; i++)
        {
            BuildingStateParticlePlayer.StateParticle stateParticle = stateParticles[i];
            if (stateParticle.triggerState == state)
            {
                for (int j = 0; j < stateParticle.particles.Length; j++)
                {
                    ParticleSystem particleSystem = stateParticle.particles[j];
                    particleSystem.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Stops every system in every entry, whatever its trigger state.
    /// </summary>
    public void StopAllParticles()
    {
        for (int i = 0; i < stateParticles.Length; i++)
        {
            BuildingStateParticlePlayer.StateParticle stateParticle = stateParticles[i];
            for (int j = 0; j < stateParticle.particles.Length; j++)
            {
                ParticleSystem particleSystem = stateParticle.particles[j];
                particleSystem.Stop();
            }
        }
    }

    [System.Serializable]
    public class StateParticle
    {
        /// <summary>
        /// One state may appear in several entries; each matching entry is handled.
        /// </summary>
        public BuildingState triggerState;

        public ParticleSystem[] particles;
    }
}
