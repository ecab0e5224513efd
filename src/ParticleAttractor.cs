using UnityEngine;

/// <summary>
/// Draws the particles of a particle system toward this object; attraction is the pull, in units
/// per second squared, and can be changed while the particles fly.
/// </summary>
public class ParticleAttractor : MonoBehaviour
{
    public ParticleSystem particles;
    public float attraction;

    private ParticleSystem.Particle[] buffer;

    /// <summary>
    /// Runs after the particle system has moved its particles this frame. Particle positions are
    /// taken as world positions, so the system should simulate in world space.
    /// </summary>
    void LateUpdate()
    {
        if (buffer == null || buffer.Length < particles.maxParticles)
        {
            buffer = new ParticleSystem.Particle[particles.maxParticles];
        }

        int count = particles.GetParticles(buffer);
        Vector3 target = transform.position;
        for (int i = 0; i < count; i++)
        {
            Vector3 toTarget = (target - buffer[i].position).normalized;
            buffer[i].velocity += toTarget * attraction * Time.deltaTime;
        }
        particles.SetParticles(buffer, count);
    }
}
