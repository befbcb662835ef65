// Stand-in for Photon.Pun.PhotonMessageInfo (context of a network message).
namespace Photon.Pun
{
    /// <summary>
    /// Context handed to OnPhotonInstantiate: the view of the object that was instantiated.
    /// </summary>
    public struct PhotonMessageInfo
    {
        public readonly PhotonView photonView;

        internal PhotonMessageInfo(PhotonView view)
        {
            photonView = view;
        }
    }
}
