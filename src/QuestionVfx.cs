/*
 * Scene-bound singleton whose ShowVfx restarts every particle system under it, collected once in
 * Awake. Stop before Play makes a running effect begin again from the start.
 */
using UnityEngine;

public class QuestionVfx : MonoBehaviourSingleton<QuestionVfx>
{
    private ParticleSystem[] systems;
    public void ShowVfx()
    {
        foreach (var system in systems)
        {
            system.Stop();
            system.Play();
        }
    }
    protected override bool Persistent => false;
    protected override void Awake()
    {
        base.Awake();
        systems = GetComponentsInChildren<ParticleSystem>();
    }
}
