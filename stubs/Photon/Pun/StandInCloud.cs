// Stand-in only: the host's handle on the in-process Photon cloud (other players, their events).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Lets the host (tests, example) play the other players of the cloud: make rooms with remote
    /// players, let them join, leave, raise events and instantiate objects, and read what the local
    /// client sent. Like the network, changes reach the local client on the next frame.
    /// </summary>
    public static class StandInCloud
    {
        /// <summary>An event raised by the local client.</summary>
        public class SentEvent
        {
            public byte Code;
            public object Content;
            public ReceiverGroup Receivers;
            /// <summary>Actor numbers of the remote players the event went to.</summary>
            public int[] TargetActors;
        }

        /// <summary>Every event the local client raised, in order.</summary>
        public static readonly List<SentEvent> SentEvents = new List<SentEvent>();

        /// <summary>
        /// Puts a room held by remote players in the cloud (the first one is its master) and
        /// refreshes the lobby's room list. The local client can then JoinRoom it.
        /// </summary>
        public static Player[] CreateRemoteRoom(string name, int maxPlayers, params string[] nickNames)
        {
            if (PhotonNetwork.Cloud.Any(r => r.Name == name))
            {
                throw new InvalidOperationException($"A room named \"{name}\" already exists.");
            }
            Room room = new Room(name, maxPlayers);
            Player[] players = nickNames.Select(n => new Player(n, Guid.NewGuid().ToString())).ToArray();
            foreach (Player player in players)
            {
                room.Add(player);
            }
            PhotonNetwork.Cloud.Add(room);
            PhotonNetwork.NotifyLobby(room);
            return players;
        }

        /// <summary>
        /// A remote player joins the local client's room: next frame it gets the next actor number
        /// and OnPlayerEnteredRoom is called.
        /// </summary>
        public static Player AddRemotePlayer(string nickName, string userId = null)
        {
            Room room = PhotonNetwork.CurrentRoom ?? throw new InvalidOperationException("The local client is not in a room.");
            Player player = new Player(nickName, userId ?? Guid.NewGuid().ToString());
            PhotonNetwork.Later(() =>
            {
                if (PhotonNetwork.CurrentRoom != room || room.IsFull)
                {
                    Debug.LogWarning($"StandInCloud: {nickName} could not join room \"{room.Name}\".");
                    return;
                }
                room.Add(player);
                PhotonNetwork.Callback(t => t.OnPlayerEnteredRoom(player));
            });
            return player;
        }

        /// <summary>
        /// A remote player leaves its room: next frame its networked objects are removed, the master
        /// passes to the lowest actor number if it was the master, and OnPlayerLeftRoom is called
        /// (or the lobby list is refreshed if the local client is not in that room).
        /// </summary>
        public static void RemovePlayer(Player player)
        {
            PhotonNetwork.Later(() =>
            {
                Room room = PhotonNetwork.Cloud.FirstOrDefault(r => r.Players.ContainsValue(player));
                if (room == null || player == PhotonNetwork.LocalPlayer)
                {
                    return;
                }
                room.Remove(player);
                if (room.PlayerCount == 0)
                {
                    PhotonNetwork.Cloud.Remove(room);
                }
                if (room != PhotonNetwork.CurrentRoom)
                {
                    PhotonNetwork.NotifyLobby(room);
                    return;
                }
                foreach (PhotonView view in PhotonNetwork.NetworkViews.Where(v => v.owner == player).ToArray())
                {
                    PhotonNetwork.NetworkViews.Remove(view);
                    UnityEngine.Object.Destroy(view.gameObject);
                }
                PhotonNetwork.Callback(t => t.OnPlayerLeftRoom(player));
            });
        }

        /// <summary>
        /// A remote player raises an event that reaches the local client next frame, as EventData
        /// with Sender = the player's actor number (dropped if they are not in the same room then).
        /// </summary>
        public static void SendEventFrom(Player sender, byte code, object content)
        {
            object copy = PhotonNetwork.Copy(content);
            PhotonNetwork.Later(() =>
            {
                if (PhotonNetwork.CurrentRoom == null || !PhotonNetwork.CurrentRoom.Players.ContainsValue(sender))
                {
                    Debug.LogWarning($"StandInCloud: event {code} from {sender.NickName} dropped, not in the local room.");
                    return;
                }
                PhotonNetwork.NetworkingClient.Receive(new EventData { Code = code, CustomData = copy, Sender = sender.ActorNumber });
            });
        }

        /// <summary>
        /// A remote player's PhotonNetwork.Instantiate arrives now: the local copy belongs to that
        /// player (IsMine false) and gets OnPhotonInstantiate.
        /// </summary>
        public static GameObject InstantiateFrom(Player owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
        {
            return PhotonNetwork.Spawn(owner, prefabName, position, rotation, data);
        }

        /// <summary>
        /// Empties the cloud and disconnects the local client (new LocalPlayer, default prefab
        /// pool, empty SentEvents, no event listeners); completions still queued are dropped. StandIn.Reset runs it too.
        /// </summary>
        public static void Reset()
        {
            PhotonNetwork.Epoch++;
            PhotonNetwork.Cloud.Clear();
            PhotonNetwork.NetworkViews.Clear();
            PhotonNetwork.CurrentRoom = null;
            PhotonNetwork.State = PhotonNetwork.ClientState.Disconnected;
            PhotonNetwork.LocalPlayer = new Player(null, null);
            PhotonNetwork.PrefabPool = new DefaultPool();
            SentEvents.Clear();
            PhotonNetwork.NetworkingClient.Clear();
        }
    }
}
