// Stand-in for Photon.Pun.PhotonView (network identity of a GameObject).
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Marks a GameObject as networked. Objects made by PhotonNetwork.Instantiate belong to the
    /// player that made them; objects of the scene belong to the master client.
    /// </summary>
    public class PhotonView : MonoBehaviour
    {
        internal Player owner;

        public object[] InstantiationData { get; set; }

        public bool IsMine => owner != null ? owner == PhotonNetwork.LocalPlayer : PhotonNetwork.IsMasterClient;

        private void OnDestroy()
        {
            PhotonNetwork.NetworkViews.Remove(this);
        }
    }
}
