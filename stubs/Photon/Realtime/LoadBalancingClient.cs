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

        internal void Receive(EventData data)
        {
            EventReceived?.Invoke(data);
        }
    }
}
