// Stand-in for Photon.Realtime.RoomInfo (a room as listed in the lobby).
namespace Photon.Realtime
{
    /// <summary>
    /// A room as the lobby lists it: a snapshot of its name and player counts.
    /// </summary>
    public class RoomInfo
    {
        private readonly int playerCount;

        internal RoomInfo(string name, int maxPlayers, int playerCount, bool removedFromList = false)
        {
            Name = name;
            MaxPlayers = maxPlayers;
            this.playerCount = playerCount;
            RemovedFromList = removedFromList;
        }

        public string Name { get; }
        /// <summary>In a lobby update: the room is gone and leaves the list.</summary>
        public bool RemovedFromList { get; }
        public int MaxPlayers { get; }
        public virtual int PlayerCount => playerCount;
    }
}
