// Stand-in for Photon.Pun.IPunPrefabPool (where networked objects come from).
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Makes and removes the objects of PhotonNetwork.Instantiate and PhotonNetwork.Destroy.
    /// Instantiate returns the object inactive; PhotonNetwork activates it.
    /// </summary>
    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }
}
