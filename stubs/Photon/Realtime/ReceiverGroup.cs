// Stand-in for Photon.Realtime.ReceiverGroup (who gets a raised event).
namespace Photon.Realtime
{
    /// <summary>
    /// Receivers of an event: everyone but the sender, everyone, or the master client only.
    /// </summary>
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2
    }
}
