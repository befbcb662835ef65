// Stand-in for Photon.Pun.PhotonNetwork (the client's entry point to the Photon cloud).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// One local client talking to a cloud held in this process (see <see cref="StandInCloud"/>).
    /// Every operation completes on the next frame, where its callbacks reach the enabled
    /// MonoBehaviourPunCallbacks and its events reach NetworkingClient.EventReceived.
    /// </summary>
    public static class PhotonNetwork
    {
        internal enum ClientState
        {
            Disconnected,
            Connecting,
            ConnectedToMaster,
            JoiningLobby,
            JoinedLobby,
            Joining,
            Joined,
            Leaving
        }

        internal static ClientState State;
        internal static int Epoch;
        internal static readonly List<Room> Cloud = new List<Room>();
        internal static readonly List<PhotonView> NetworkViews = new List<PhotonView>();
        private static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();

        static PhotonNetwork()
        {
            StandIn.OnReset += StandInCloud.Reset;
        }

        public static LoadBalancingClient NetworkingClient { get; } = new LoadBalancingClient();
        public static IPunPrefabPool PrefabPool { get; set; } = new DefaultPool();
        public static Player LocalPlayer { get; internal set; } = new Player(null, null);
        public static Room CurrentRoom { get; internal set; }

        public static string NickName
        {
            get { return LocalPlayer.NickName; }
            set { LocalPlayer.NickName = value; }
        }

        public static bool IsConnectedAndReady =>
            State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby || State == ClientState.Joined;

        public static bool InLobby => State == ClientState.JoinedLobby;

        public static bool IsMasterClient => CurrentRoom != null && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber;

        public static bool ConnectUsingSettings()
        {
            if (State != ClientState.Disconnected)
            {
                Debug.LogWarning("PhotonNetwork: ConnectUsingSettings while already connected.");
                return false;
            }
            State = ClientState.Connecting;
            Later(() =>
            {
                LocalPlayer.UserId = LocalPlayer.UserId ?? Guid.NewGuid().ToString();
                State = ClientState.ConnectedToMaster;
                Callback(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public static bool JoinLobby()
        {
            if (State != ClientState.ConnectedToMaster)
            {
                Debug.LogWarning($"PhotonNetwork: JoinLobby in state {State}.");
                return false;
            }
            State = ClientState.JoiningLobby;
            Later(() =>
            {
                State = ClientState.JoinedLobby;
                Callback(t => t.OnJoinedLobby());
                Callback(t => t.OnRoomListUpdate(RoomList()));
            });
            return true;
        }

        public static bool LeaveLobby()
        {
            if (State != ClientState.JoinedLobby)
            {
                return false;
            }
            // Leaving the lobby finishes at once here and no OnLeftLobby callback is raised,
            // whereas the PUN library sends an operation to the server and calls OnLeftLobby
            // afterwards.
            State = ClientState.ConnectedToMaster;
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (!OnMasterServer("CreateRoom"))
            {
                return false;
            }
            ClientState before = State;
            State = ClientState.Joining;
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            Later(() =>
            {
                if (Cloud.Any(r => r.Name == name))
                {
                    State = before;
                    Callback(t => t.OnCreateRoomFailed(32766, $"A room named \"{name}\" already exists."));
                    return;
                }
                Room room = new Room(name, roomOptions != null ? roomOptions.MaxPlayers : 0);
                Cloud.Add(room);
                Enter(room);
                Callback(t => t.OnCreatedRoom());
                Callback(t => t.OnJoinedRoom());
            });
            return true;
        }

        public static bool JoinRoom(string roomName)
        {
            if (!OnMasterServer("JoinRoom"))
            {
                return false;
            }
            ClientState before = State;
            State = ClientState.Joining;
            Later(() =>
            {
                Room room = Cloud.FirstOrDefault(r => r.Name == roomName);
                if (room == null || room.IsFull)
                {
                    State = before;
                    short code = room == null ? (short)32758 : (short)32765;
                    string message = room == null ? $"No room named \"{roomName}\"." : $"Room \"{roomName}\" is full.";
                    Callback(t => t.OnJoinRoomFailed(code, message));
                    return;
                }
                Enter(room);
                Callback(t => t.OnJoinedRoom());
            });
            return true;
        }

        public static bool LeaveRoom()
        {
            if (State != ClientState.Joined)
            {
                Debug.LogWarning($"PhotonNetwork: LeaveRoom in state {State}.");
                return false;
            }
            State = ClientState.Leaving;
            Later(() =>
            {
                // Only OnConnectedToMaster follows here; the PUN library also calls OnLeftRoom
                // when the local client leaves its room.
                LeaveCurrentRoom();
                State = ClientState.ConnectedToMaster;
                Callback(t => t.OnConnectedToMaster());
            });
            return true;
        }

        /// <summary>
        /// Sends the event to the receivers in the room; false when not in a room. The local client
        /// gets its copy on the next frame; what the remote players get is logged in
        /// <see cref="StandInCloud.SentEvents"/>.
        /// </summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (State != ClientState.Joined)
            {
                Debug.LogWarning($"PhotonNetwork: RaiseEvent({eventCode}) while not in a room; not sent.");
                return false;
            }
            Room room = CurrentRoom;
            ReceiverGroup group = raiseEventOptions != null ? raiseEventOptions.Receivers : ReceiverGroup.Others;
            IEnumerable<Player> receivers = group == ReceiverGroup.All ? room.Players.Values
                : group == ReceiverGroup.Others ? room.Players.Values.Where(p => p != LocalPlayer)
                : room.Players.Values.Where(p => p.ActorNumber == room.MasterClientId);
            int[] actors = receivers.Select(p => p.ActorNumber).ToArray();
            StandInCloud.SentEvents.Add(new StandInCloud.SentEvent
            {
                Code = eventCode,
                Content = Copy(eventContent),
                Receivers = group,
                TargetActors = actors.Where(a => a != LocalPlayer.ActorNumber).ToArray()
            });
            if (actors.Contains(LocalPlayer.ActorNumber))
            {
                EventData data = new EventData { Code = eventCode, CustomData = Copy(eventContent), Sender = LocalPlayer.ActorNumber };
                Later(() =>
                {
                    if (CurrentRoom == room)
                    {
                        NetworkingClient.Receive(data);
                    }
                });
            }
            return true;
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (CurrentRoom == null)
            {
                Debug.LogError($"PhotonNetwork: Instantiate(\"{prefabName}\") while not in a room.");
                return null;
            }
            return Spawn(LocalPlayer, prefabName, position, rotation, data);
        }

        /// <summary>Removes an object made by Instantiate; only its owner or the master client may.</summary>
        public static void Destroy(GameObject targetGo)
        {
            PhotonView view = targetGo.GetComponent<PhotonView>();
            if (view == null || !NetworkViews.Contains(view))
            {
                Debug.LogError($"PhotonNetwork: Destroy of \"{targetGo.name}\", which was not made by PhotonNetwork.Instantiate.");
                return;
            }
            if (!view.IsMine && !IsMasterClient)
            {
                Debug.LogError($"PhotonNetwork: Destroy of \"{targetGo.name}\", which belongs to another player.");
                return;
            }
            NetworkViews.Remove(view);
            PrefabPool.Destroy(targetGo);
        }

        internal static void AddCallbackTarget(MonoBehaviourPunCallbacks target)
        {
            if (!targets.Contains(target))
            {
                targets.Add(target);
            }
        }

        internal static void RemoveCallbackTarget(MonoBehaviourPunCallbacks target)
        {
            targets.Remove(target);
        }

        /// <summary>Runs the action on the next frame, unless the cloud was reset meanwhile.</summary>
        internal static void Later(Action action)
        {
            int epoch = Epoch;
            StandIn.Enqueue(() =>
            {
                if (epoch == Epoch)
                {
                    action();
                }
            });
        }

        internal static void Callback(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (MonoBehaviourPunCallbacks target in targets.ToArray())
            {
                if (target != null && targets.Contains(target))
                {
                    call(target);
                }
            }
        }

        internal static List<RoomInfo> RoomList()
        {
            return Cloud.Select(r => new RoomInfo(r.Name, r.MaxPlayers, r.PlayerCount)).ToList();
        }

        /// <summary>
        /// Sends the room's change on the next frame if the client is in the lobby. As in the real
        /// lobby, joining it lists every room, and each later update lists only the rooms that
        /// changed, a closed one with RemovedFromList.
        /// </summary>
        internal static void NotifyLobby(Room room)
        {
            Later(() =>
            {
                if (State == ClientState.JoinedLobby)
                {
                    var change = new RoomInfo(room.Name, room.MaxPlayers, room.PlayerCount, !Cloud.Contains(room));
                    Callback(t => t.OnRoomListUpdate(new List<RoomInfo> { change }));
                }
            });
        }

        internal static GameObject Spawn(Player owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
        {
            GameObject instance = PrefabPool.Instantiate(prefabName, position, rotation);
            if (instance == null)
            {
                return null;
            }
            PhotonView view = instance.GetComponent<PhotonView>();
            // A prefab without a PhotonView is still activated and returned here, whereas the PUN
            // library logs an error and returns null for such a prefab.
            if (view != null)
            {
                view.owner = owner;
                view.InstantiationData = data;
                NetworkViews.Add(view);
            }
            instance.SetActive(true);
            foreach (MonoBehaviour behaviour in instance.GetComponents<MonoBehaviour>())
            {
                if (behaviour is IPunInstantiateMagicCallback callback)
                {
                    callback.OnPhotonInstantiate(new PhotonMessageInfo(view));
                }
            }
            return instance;
        }

        /// <summary>Takes the local player out of its room and removes the networked objects.</summary>
        internal static void LeaveCurrentRoom()
        {
            Room room = CurrentRoom;
            room.Remove(LocalPlayer);
            if (room.PlayerCount == 0)
            {
                Cloud.Remove(room);
            }
            foreach (PhotonView view in NetworkViews.ToArray())
            {
                if (view != null)
                {
                    UnityEngine.Object.Destroy(view.gameObject);
                }
            }
            NetworkViews.Clear();
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
        }

        /// <summary>Events are copied on the way, as serialization would: arrays are new arrays.</summary>
        internal static object Copy(object content)
        {
            if (content is Array array)
            {
                Array copy = (Array)array.Clone();
                if (copy.GetType() == typeof(object[]))
                {
                    object[] items = (object[])copy;
                    for (int i = 0; i < items.Length; i++)
                    {
                        items[i] = Copy(items[i]);
                    }
                }
                return copy;
            }
            return content;
        }

        private static bool OnMasterServer(string operation)
        {
            if (State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby)
            {
                return true;
            }
            Debug.LogError($"PhotonNetwork: {operation} in state {State}.");
            return false;
        }

        private static void Enter(Room room)
        {
            room.Add(LocalPlayer);
            CurrentRoom = room;
            State = ClientState.Joined;
        }
    }
}
