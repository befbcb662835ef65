/*
 * Ties a particle system's playback to this component's enabled state: it plays when enabled and
 * stops when disabled.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class EnvironmentParticles : MonoBehaviour
{
    private ParticleSystem particle;

    private void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

    private void OnEnable()
    {
        particle.Play();
    }

    private void OnDisable()
    {
        particle.Stop();
    }
}
