// Stand-in for Photon.Realtime.DisconnectCause (why the client got disconnected).
namespace Photon.Realtime
{
    /// <summary>
    /// Reason handed to OnDisconnected.
    /// </summary>
    public enum DisconnectCause
    {
        Exception,
        ServerTimeout,
        ClientTimeout,
        DisconnectByServerLogic
    }
}
