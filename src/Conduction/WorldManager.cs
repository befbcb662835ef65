/*
 * Keeps the chain of active road tiles. It spawns a starting tile named "Tile", then spawns the
 * next one ahead of the current tile each time a tile's threshold trigger fires. Hidden tiles are
 * unsubscribed and removed from the list. Each frame the game manager has it retune every tile's
 * tween to the taxi speed, or pause them all.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Conduction
{
    public class WorldManager : MonoBehaviour
    {
        public TileBehaviour PcurrentTile { get; private set; }

        private List<TileBehaviour> tiles;
        private float nextSpawnPos;
        private TileSpawner spawner;

        private void Awake()
        {
            tiles = new List<TileBehaviour>();
        }

        private void Start()
        {
            spawner = FindObjectOfType<TileSpawner>();
            nextSpawnPos = 0f;
            SpawnTile("Tile");
        }

        private void SpawnTile()
        {
            // The new tile goes at the current tile's world z plus the local z offset recorded
            // from it. Example: current parent at z 50 with offset 100 places the new tile at 150.
            var prevTilePos = PcurrentTile == null ? 0 : PcurrentTile.Pparent.transform.position.z;
            PcurrentTile = spawner.SpawnTile(nextSpawnPos + prevTilePos);
            
            nextSpawnPos = PcurrentTile.transform.localPosition.z;
            PcurrentTile.OnNextTileThreshold += SpawnTile;
            PcurrentTile.OnHideTile += HideTile;
            tiles.Add(PcurrentTile);
        }

        /// <summary>
        /// Same as the overload above, but spawns the prefab named by id.
        /// </summary>
        private void SpawnTile(string id)
        {
            var prevTilePos = PcurrentTile == null ? 0 : PcurrentTile.Pparent.transform.position.z;
            PcurrentTile = spawner.SpawnTile(nextSpawnPos + prevTilePos, id);

            nextSpawnPos = PcurrentTile.transform.localPosition.z;
            PcurrentTile.OnNextTileThreshold += SpawnTile;
            PcurrentTile.OnHideTile += HideTile;
            tiles.Add(PcurrentTile);
        }

        private void HideTile(TileBehaviour tile)
        {
            // Unsubscribing matters because SpawnTile subscribes again whenever a tile is spawned;
            // without this, a reused tile would run each handler twice.
            tile.OnNextTileThreshold -= SpawnTile;
            tile.OnHideTile -= HideTile;
            tiles.Remove(tile);
        }

        public void AdjustTilesDurationBasedOnSpeed(float speed)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                // Duration is the remaining distance over speed, so each tile travels at the
                // taxi's speed. Example: a tile at z 10 with speed 20 gets |-190-10|/20 = 10
                // seconds.
                tiles[i].MoveToEndPosition(Mathf.Abs(TileBehaviour.PendPosition - tiles[i].Pparent.transform.localPosition.z)/speed);
            }
        }

        public void TilesPauseSetActive(bool setActive)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                tiles[i].PauseSetActive(setActive);
            }
        }
    }
}
