/*
 * Asset holding a spawner's prefab list, loaded through Resources by Spawner.InitFromResources.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Spawner Configuration", menuName = "Scriptable Objects/Spawner Configuration")]
public class SpawnerConfiguration : ScriptableObject
{
    public List<SpawnerAssetInfo> data;
}
