// Stand-in for Photon.Realtime.LoadBalancingClient (the client under PhotonNetwork).
using System;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    /// <summary>
    /// The networking client; it raises EventReceived for each event that reaches the local player.
    /// </summary>
    public class LoadBalancingClient
    {
        public event Action<EventData> EventReceived;

        /// <summary>Drops every listener, as a new run of the game starts with none (StandInCloud.Reset).</summary>
        internal void Clear()
        {
            EventReceived = null;
        }

        internal void Receive(EventData data)
        {
            EventReceived?.Invoke(data);
        }
    }
}
