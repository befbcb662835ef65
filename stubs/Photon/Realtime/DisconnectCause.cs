// Stand-in for Photon.Realtime.DisconnectCause (why the client got disconnected).
namespace Photon.Realtime
{
    /// <summary>
    /// Reason handed to OnDisconnected. The stand-in only disconnects when the host calls
    /// Photon.Pun.StandInCloud.DropConnection.
    /// </summary>
    public enum DisconnectCause
    {
        Exception,
        ServerTimeout,
        ClientTimeout,
        DisconnectByServerLogic
    }
}
