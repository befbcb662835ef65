// Stand-in for ExitGames.Client.Photon.EventData (an event received from the room).
namespace ExitGames.Client.Photon
{
    /// <summary>
    /// One received event: its code, its content and the actor number of the player that raised it.
    /// </summary>
    public class EventData
    {
        public byte Code;
        public object CustomData;
        public int Sender;
    }
}
