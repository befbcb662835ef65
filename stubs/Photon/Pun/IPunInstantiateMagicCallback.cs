// Stand-in for Photon.Pun.IPunInstantiateMagicCallback (notice of a network instantiation).
namespace Photon.Pun
{
    /// <summary>
    /// Components of an object made by PhotonNetwork.Instantiate get this call once it is active.
    /// </summary>
    public interface IPunInstantiateMagicCallback
    {
        void OnPhotonInstantiate(PhotonMessageInfo info);
    }
}
