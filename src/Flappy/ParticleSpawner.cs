/*
 * Listens for Obstacle.OnDestroyed, plays an "obstacle destroy" effect where the obstacle was, and
 * deactivates the effect once its particles have finished.
 */
using UnityEngine;
using System;
using System.Collections;
using Debug = UnityEngine.Debug;

namespace Flappy
{
    public class ParticleSpawner : global::Spawner
    {
        private void OnEnable()
        {
            // Removing before adding keeps repeated enables from subscribing twice.
            Obstacle.OnDestroyed -= DestroyParticles;
            Obstacle.OnDestroyed += DestroyParticles;
        }

        private void OnDisable()
        {
            Obstacle.OnDestroyed -= DestroyParticles;
        }

        private void DestroyParticles(GameObject gameObject)
        {
            var spawnPoint = gameObject.transform;
            
            foreach (Transform child in gameObject.transform)
            {
                // Of the direct children whose name contains "ppivot" in any case, the last one
                // wins; with no match, the obstacle's own transform is used.
                if(child.name.ToLower().Contains("ppivot")) spawnPoint = child;
            }
            
            // No effect is spawned when the spawn point's parent is inactive.
            if (spawnPoint.parent.gameObject.activeSelf)
            {
                var balloon = Spawn("obstacle destroy", spawnPoint.position);
            
                StartCoroutine(DeactivateParticles(balloon.GetComponentInChildren<ParticleSystem>()));
            }
        }

        private IEnumerator DeactivateParticles(ParticleSystem particleSystem)
        {
            // Waits for the effect's duration plus its longest start lifetime, e.g. 1 + 0.5 = 1.5
            // seconds.
            yield return new WaitForSeconds(particleSystem.main.duration + particleSystem.main.startLifetime.constantMax);
            particleSystem.gameObject.SetActive(false);
        }
    } 
}
