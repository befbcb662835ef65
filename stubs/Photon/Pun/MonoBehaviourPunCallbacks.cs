// Stand-in for Photon.Pun.MonoBehaviourPunCallbacks (receiver of the network callbacks).
using System.Collections.Generic;
using Photon.Realtime;

namespace Photon.Pun
{
    /// <summary>
    /// While enabled, gets the callbacks of PhotonNetwork, one frame after the call that caused them.
    /// </summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnEnable()
        {
            PhotonNetwork.AddCallbackTarget(this);
        }

        public virtual void OnDisable()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
        }

        /// <summary>
        /// Only these callbacks exist here, unlike Photon's class, which also offers OnLeftRoom,
        /// OnMasterClientSwitched and others, so overriding those fails to compile.
        /// </summary>
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnDisconnected(DisconnectCause cause)
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnRoomListUpdate(List<RoomInfo> roomList)
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnCreateRoomFailed(short returnCode, string message)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnJoinRoomFailed(short returnCode, string message)
        {
        }

        public virtual void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public virtual void OnPlayerLeftRoom(Player otherPlayer)
        {
        }
    }
}
