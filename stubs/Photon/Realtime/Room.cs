// Stand-in for Photon.Realtime.Room (the room the client is in).
using System.Collections.Generic;
using System.Linq;

namespace Photon.Realtime
{
    /// <summary>
    /// A room held by the in-process cloud. Players are keyed by actor number, in join order.
    /// </summary>
    public class Room : RoomInfo
    {
        internal Room(string name, int maxPlayers) : base(name, maxPlayers, 0)
        {
        }

        public Dictionary<int, Player> Players { get; private set; } = new Dictionary<int, Player>();
        public override int PlayerCount => Players.Count;

        internal int MasterClientId;
        internal int NextActorNumber = 1;

        internal bool IsFull => MaxPlayers > 0 && Players.Count >= MaxPlayers;

        internal void Add(Player player)
        {
            player.ActorNumber = NextActorNumber++;
            Players.Add(player.ActorNumber, player);
            if (Players.Count == 1)
            {
                MasterClientId = player.ActorNumber;
            }
        }

        internal void Remove(Player player)
        {
            // Rebuilt so the dictionary keeps join order after a removal.
            Players = Players.Where(p => p.Key != player.ActorNumber).ToDictionary(p => p.Key, p => p.Value);
            if (MasterClientId == player.ActorNumber)
            {
                MasterClientId = Players.Count > 0 ? Players.Keys.Min() : 0;
            }
        }
    }
}
