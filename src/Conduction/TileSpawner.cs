/*
 * Spawns one road tile from the base Spawner's pool at a z position, using a random prefab name
 * unless an id is given, and returns its TileBehaviour, or null when the stock is empty.
 */
using UnityEngine;

namespace Conduction
{
    public class TileSpawner : Spawner
    {
        /// <summary> Returns the generated gameObject </summary>
        public TileBehaviour SpawnTile(float spawnPosZ, string id = null)
        {
            TileBehaviour toReturn = null;
            
            if (stock.Count > 0)
            {
                toReturn = Spawn(id == null ? prefabs[Random.Range(0, prefabs.Count)].name : id, Vector3.forward * spawnPosZ).GetComponentInChildren<TileBehaviour>();
            }

            return toReturn;
        }
    }
}
