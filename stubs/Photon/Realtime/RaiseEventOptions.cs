// Stand-in for Photon.Realtime.RaiseEventOptions (options of a raised event).
namespace Photon.Realtime
{
    /// <summary>
    /// Options of PhotonNetwork.RaiseEvent; only the receiver group is used.
    /// </summary>
    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }
}
