/*
 * Each unpaused frame, spawns a random Obstacle from the required Spawner at this position:
 * immediately if none has spawned yet, otherwise once the last one is farther away than its width
 * and spawnTimeOffset seconds have passed.
 */
using UnityEngine;
using System;

namespace Flappy
{
    [RequireComponent(typeof(Spawner))]
    public class ObstacleSpawner : MonoBehaviour
    {
        public static Obstacle lastSpawned;
        Spawner spawner;

        [SerializeField] [Range(0, 1)] float weightThreshold;
        [SerializeField] float spawnTimeOffset;
        float timer;

        private void OnValidate()
        {
            // Clamps a negative offset to 0 in the editor.
            if(spawnTimeOffset < 0) { spawnTimeOffset = 0; }
        }

        void Awake()
        {
            spawner = GetComponent<Spawner>();
        }

        void Update()
        {
            if(MonoBehaviourSingleton<PauseGameManager>.Instance.paused) { return; }

            timer += Time.deltaTime;
            if(CheckSpawningConditions())
            {
                // A new System.Random is seeded from DateTime.Now.Ticks, truncated to int, on
                // every spawn.
                lastSpawned = spawner.SpawnRandom<Obstacle>(new System.Random((int)DateTime.Now.Ticks), transform.position);
                // Enabling movement first lets SetSpeed apply the current progression.
                lastSpawned.canMove = true;
                lastSpawned.SetSpeed(FBGameManager._Instance._ProgressionValue);
            }
        }

        bool CheckSpawningConditions()
        {
            // The first spawn skips the timer and does not reset it.
            if(lastSpawned == null) { return true; }

            // With width 4 and an offset of 1.5, a spawn waits until the last obstacle is more
            // than 4 units away and 1.5 seconds have passed.
            if(Vector3.Distance(transform.position, lastSpawned.transform.position) > lastSpawned.width && timer >= spawnTimeOffset)
            {
                timer = 0;
                return true;
            }

            return false;
        }
    } 
}
