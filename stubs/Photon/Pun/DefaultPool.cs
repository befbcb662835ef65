// Stand-in for Photon.Pun.DefaultPool (prefab pool reading Resources).
using System.Collections.Generic;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Finds prefabs by name in ResourceCache, else through Resources.Load (then caches them), and
    /// clones them inactive.
    /// </summary>
    public class DefaultPool : IPunPrefabPool
    {
        public readonly Dictionary<string, GameObject> ResourceCache = new Dictionary<string, GameObject>();

        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            if (!ResourceCache.TryGetValue(prefabId, out GameObject prefab))
            {
                prefab = Resources.Load<GameObject>(prefabId);
                if (prefab == null)
                {
                    Debug.LogError($"DefaultPool: no prefab \"{prefabId}\" in Resources.");
                    return null;
                }
                ResourceCache.Add(prefabId, prefab);
            }
            bool wasActive = prefab.activeSelf;
            if (wasActive)
            {
                prefab.SetActive(false);
            }
            GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
            if (wasActive)
            {
                prefab.SetActive(true);
            }
            return instance;
        }

        public void Destroy(GameObject gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
