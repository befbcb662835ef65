// Stand-in for ExitGames.Client.Photon.DebugLevel (log levels of the Photon clients).
namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Level of a message a Photon client hands to its listener.
    /// </summary>
    public enum DebugLevel : byte
    {
        OFF = 0,
        ERROR = 1,
        WARNING = 2,
        INFO = 3,
        ALL = 5
    }
}
