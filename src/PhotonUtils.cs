/*
 * Registers a prefab under its name in Photon's default pool cache; it is skipped for a custom
 * pool or a null prefab.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public static class PhotonUtils
{
    public static void AddPrefabToPool(GameObject prefab)
    {
        if (PhotonNetwork.PrefabPool is DefaultPool pool)
        {
            if (prefab != null)
            {
                pool.ResourceCache.Add(prefab.name, prefab);
            }
        }
    }
}
