/*
 * Offline rescue point. Once it is given a target player id, the first IHidingPlayer to touch it
 * sends a Release event for that id to the master client, and the point then destroys itself.
 */
using UnityEngine;

using HideNSeek.Managers;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

namespace HideNSeek
{
    public class HSRespawnPointOffline : MonoBehaviour
    {
        private string targetPlayer;
        private bool interactable = false;

        private void OnTriggerEnter(Collider other)
        {
            if (!interactable)
                return;
            print("Trigger");

            if (other.gameObject.TryGetComponent(out IHidingPlayer player))
            {
                //Example on how to raise a event to release a player
                HSEventManager.RaiseEvent((byte)NetFunctions.Release, new string[] { targetPlayer }, new RaiseEventOptions { Receivers = ReceiverGroup.MasterClient }, SendOptions.SendUnreliable);

                Remove();
            }
        }

        public void Remove()
        {
            // Destroy takes effect at the end of the frame, so clearing interactable first stops
            // further triggers in that frame from sending a second Release.
            interactable = false;
            Destroy(gameObject);
        }

        private void Activate()
        {
            interactable = true;
        }

        public void OnInstantiate(string target)
        {
            targetPlayer = target;
            interactable = true;
        }
    }
}
