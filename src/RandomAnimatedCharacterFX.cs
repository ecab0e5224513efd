using System;
using UnityEngine;

/// <summary>
/// This system can play Particle Systems and sound for a given animated character 
/// </summary>
[Serializable]
public class RandomAnimatedCharacterFX : MonoBehaviour
{
    [Header("Particle Settings")]
    public ParticleSystem[] particles;

    [Header("Audio Settings")]
    public AudioSource audioSource;
    public AudioClip[] audioClips;

    //currently do not haave a name for each particle
    //so just need to post the particle ID 
    public void PlayParticle(int id)
    {
        // Only the upper bound is checked; a negative id would throw.
        if (id < particles.Length && particles[id] != null)
        {
            particles[id].Play();
        }
    }

    public void StopParticle(int id)
    {
        if (id < particles.Length && particles[id] != null)
        {
            particles[id].Stop();
        }
    }

    public void StopAllParticles()
    {
        // Unlike the single-id methods, a null entry here throws.
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
        }
    }

    public void PlayAudioClip(int id)
    {
        if (audioSource != null && id < audioClips.Length)
        {
            // A clip already playing is not interrupted; the new request is dropped.
            if (audioSource.isPlaying) { return; }

            audioSource.clip = audioClips[id];
            audioSource.Play();
        }
    }

    public void StopAudioClip()
    {
        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }
}
