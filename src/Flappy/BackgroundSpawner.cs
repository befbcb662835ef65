/*
 * Keeps a continuous strip of background tiles. On each unpaused frame it asks the sibling Spawner
 * for a random tile at this object's position. A tile is spawned whenever the last one has moved
 * at least its own width away, less an overlap fraction.
 */
using System;
using UnityEngine;

namespace Flappy
{
    [RequireComponent(typeof(Spawner))]
    public class BackgroundSpawner : MonoBehaviour
    {
        [SerializeField, Range(0, 1)] private float tileSeparationFix;
        private Spawner spawner;
        private Transform lastRoot;
        private void Awake()
        {
            spawner = GetComponent<Spawner>();
        }

        private void Update()
        {
            if (MonoBehaviourSingleton<PauseGameManager>.Instance.softPaused) return;
            if (CheckFreeSpace())
            {
                SpawnObstacle();
            }
        }

        private bool CheckFreeSpace()
        {
            // With no tile spawned yet, the first one appears immediately.
            if (lastRoot == null) return true;
            float rootSize = GetBounds(lastRoot.GetComponentsInChildren<SpriteRenderer>()).x;
            // With a combined tile width of 10 and tileSeparationFix 0.1, a new tile appears once
            // the last one is 9 units away, so neighbouring tiles overlap by 1 unit.
            if (Vector3.Distance(transform.position, lastRoot.position) >= rootSize * (1 - tileSeparationFix))
            {
                return true;
            }
            return false;
        }

        private void SpawnObstacle()
        {
            var go = spawner.SpawnRandom(new System.Random((int)System.DateTime.Now.Ticks), transform.position).transform;
            lastRoot = go;
        }

        /// <summary>
        ///  Method that gets the bounds of multiple sprites.
        /// </summary>
        /// <param name="sprites"> Sprite array.</param>
        /// <returns> Bounds vector.</returns>
        private Vector2 GetBounds(SpriteRenderer[] sprites)
        {
            // Starting from the first sprite's bounds keeps the union from including the world
            // origin, so the array must hold at least one renderer.
            Bounds bounds = sprites[0].bounds;
            foreach (var sprite in sprites)
            {
                bounds.Encapsulate(sprite.bounds);
            }
            return bounds.size;
        }

    }
}
