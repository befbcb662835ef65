/*
 * Counts ready acknowledgements for one step and runs its callback when the count reaches the
 * target: all players, all but one, or exactly one.
 */
using System;
using Photon.Pun;
using Photon.Realtime;

namespace Uno
{
    public class ViewWaiter
    {
        private int readys;
        private ReceiverGroup receiverGroup;
        private Action output;

        /// <summary>
        /// The equality check reruns on every set and, through Lobby.onPlayerLeftRoom, when a
        /// player leaves. A departure can therefore complete the step, and the hook is cleared
        /// first.
        /// </summary>
        public int _Readys { get => readys; set { readys = value; if ((receiverGroup == ReceiverGroup.All ? readys == PhotonNetwork.CurrentRoom.PlayerCount : receiverGroup == ReceiverGroup.Others ? readys == PhotonNetwork.CurrentRoom.PlayerCount - 1 : readys == 1) ? true : false) { Lobby.onPlayerLeftRoom = null; output(); } } }

        public ViewWaiter(ReceiverGroup receiverGroup, Action output)
        {
            Lobby.onPlayerLeftRoom = () => { if ((receiverGroup == ReceiverGroup.All ? readys == PhotonNetwork.CurrentRoom.PlayerCount : receiverGroup == ReceiverGroup.Others ? readys == PhotonNetwork.CurrentRoom.PlayerCount - 1 : readys == 1) ? true : false) { Lobby.onPlayerLeftRoom = null; output(); }};
            this.receiverGroup = receiverGroup;
            this.output = output;
        }
    }
}
