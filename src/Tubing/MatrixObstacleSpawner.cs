/*
 * Spawns obstacles from the "Basic" entry at position zero and returns their MatrixObstacle
 * component.
 */
using UnityEngine;
namespace Tubing
{
    public class MatrixObstacleSpawner : Spawner
    {
        float currentRotation;
        public float _CurrentRotation
        {
            get => currentRotation;
            private set => currentRotation = value;
        }

        public MatrixObstacle GetMatrixObstacle()
        {
            return Spawn("Basic", Vector3.zero).GetComponent<MatrixObstacle>();
        }
    }
}
