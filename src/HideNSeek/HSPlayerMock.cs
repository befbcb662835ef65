/*
 * On Photon instantiation, renames the GameObject to the first instantiation-data item when that
 * item is a non-empty string, so players can be matched by name.
 */
using Photon.Pun;
using UnityEngine;

namespace HideNSeek
{
    public class HSPlayerMock : MonoBehaviour, IPunInstantiateMagicCallback
    {
        void IPunInstantiateMagicCallback.OnPhotonInstantiate(PhotonMessageInfo info)
        {
          

            Debug.Log("Instantiation callback!");

            string name = info.photonView.InstantiationData[0] as string;

            if (string.IsNullOrEmpty(name)) return;

            info.photonView.gameObject.name = name;
        }
    }
}
