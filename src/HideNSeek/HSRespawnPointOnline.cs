/*
 * Networked rescue point. Photon instantiation data supplies the target player id and arms the
 * trigger. Any non-seeker HSPlayer that touches it sends a Release event for that id to the master
 * client. Only the owner of the PhotonView destroys the object across the network.
 */
using UnityEngine;

using HideNSeek.Managers;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

namespace HideNSeek
{
    [RequireComponent(typeof(PhotonView))]
    public class HSRespawnPointOnline : MonoBehaviour, IPunInstantiateMagicCallback
    {
        private string targetPlayer;
        private bool interactable = false;

        private PhotonView view;
        private void Awake()
        {
            view = GetComponent<PhotonView>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!interactable)
                return;

            if (other.gameObject.TryGetComponent(out HSPlayer player))
            {
                // HSSeeker derives from HSPlayer, so it has to be filtered out here explicitly.
                if (player is HSSeeker)
                    return;

                //Example on how to raise a event to release a player
                HSEventManager.RaiseEvent((byte)NetFunctions.Release, new string[] {targetPlayer}, new RaiseEventOptions { Receivers = ReceiverGroup.MasterClient }, SendOptions.SendUnreliable);
                Remove();

            }
        }

        public void Remove()
        {
            // Non-owners skip the call and leave removal to the owning client.
            if (view.IsMine)
                PhotonNetwork.Destroy(gameObject);
        }

        private void Activate()
        {
            interactable = true;
        }

        public void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            targetPlayer = info.photonView.InstantiationData[0] as string;
            Activate();
        }
    }
}
