/*
 * Spawns the entry named "Water" at the given transform and returns its Water component.
 */
using UnityEngine;

namespace Tubing
{
    public class WaterSpawner : Spawner
    {
        public Water GetWater(Transform position)
        {
            return Spawn("Water", position).GetComponent<Water>();
        }
    }
}
