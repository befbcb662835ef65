/*
 * Hands out pooled game pieces by delegating to sibling spawner components: tubes by type and
 * rotation, start tubes, obstacles and water. Spawners are cached in Start, and each spawn method
 * fetches its spawner again if the cache is still empty, so calls made before Start still reach
 * it. GetAllActiveTubes reads the tube spawner's stock to list the pieces currently in use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tubing
{
    public class TubingElementsFactory: MonoBehaviour
    {
        private TubeSpawner tubeSpawner;
        private WaterSpawner waterSpawner;
        private MatrixObstacleSpawner obstacleSpawner;

        private void Start()
        {
            tubeSpawner = GetComponent<TubeSpawner>();
            waterSpawner = GetComponent<WaterSpawner>();
            obstacleSpawner = GetComponent<MatrixObstacleSpawner>();
        }

        public Tube SpawnTube()
        {
            if(tubeSpawner == null)
            {
                tubeSpawner = GetComponent<TubeSpawner>();
            }

            return tubeSpawner.GetTube();
        }
        /// <summary>
        /// A null rotation index is passed on as 0.
        /// </summary>
        public Tube SpawnTube(string id, int? rotIndex = null)
        {
            if (tubeSpawner == null)
            {
                tubeSpawner = GetComponent<TubeSpawner>();
            }
            
            return tubeSpawner.GetTube(id, rotIndex == null? 0 : rotIndex.Value);
        }

        /// <summary>
        /// Takes a split instruction such as {"I", "1"}. The first element is the tube type and the
        /// optional second is the rotation index. A missing or unparsable second element leaves
        /// rotation 0, and an empty array throws on the first element.
        /// </summary>
        public Tube SpawnTube(string[] typeNRotData)
        {
            int rotIndex = 0;
            if (typeNRotData.Length > 1)
            {
                int.TryParse(typeNRotData[1],out rotIndex);
            }

            if (tubeSpawner == null)
            {
                tubeSpawner = GetComponent<TubeSpawner>();
            }

            return tubeSpawner.GetTube(typeNRotData[0], rotIndex);
        }

        public StartTube SpawnStartTube(int rotIndex)
        {
            if (tubeSpawner == null)
            {
                tubeSpawner = GetComponent<TubeSpawner>();
            }

            return tubeSpawner.GetStartTube(rotIndex);
        }

        public MatrixObstacle SpawnObstacle()
        {
            if (obstacleSpawner == null)
            {
                obstacleSpawner = GetComponent<MatrixObstacleSpawner>();
            }

            return obstacleSpawner.GetMatrixObstacle();
        }

        public Water SpawnWater(Transform position)
        {
            if (waterSpawner == null)
            {
                waterSpawner = GetComponent<WaterSpawner>();
            }

            return waterSpawner.GetWater(position);
        }

        /// <summary>
        /// Merges every stock list, leaving out the "F Tile", "Final" and "Start" entries unless
        /// includeFinalTubes is true. It then keeps only objects whose own active flag is set,
        /// ignoring the state of their parents.
        /// </summary>
        public List<GameObject> GetAllActiveTubes(bool includeFinalTubes)
        {
            List<GameObject> auxStock = new List<GameObject>();
            foreach(string id in tubeSpawner._Stock.Keys)
            {
                if (!includeFinalTubes)
                {
                    if (id != "F Tile" && id != "Final" && id != "Start")
                    {
                        auxStock.AddRange(tubeSpawner._Stock[id]);
                    }
                }
                else
                {
                    auxStock.AddRange(tubeSpawner._Stock[id]);
                }
            }
            List<GameObject> activeTubes = new List<GameObject>();
            foreach(GameObject go in auxStock)
            {
                if (go.activeSelf)
                {
                    activeTubes.Add(go);
                }
            }
            return activeTubes;
        }
    }
}
