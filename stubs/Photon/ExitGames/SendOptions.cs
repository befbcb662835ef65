// Stand-in for ExitGames.Client.Photon.SendOptions (how an event is sent).
namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Send settings of an event. The in-process transport delivers every event, reliable or not.
    /// </summary>
    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
        public static readonly SendOptions SendUnreliable = new SendOptions { Reliability = false };

        public bool Reliability;
    }
}
