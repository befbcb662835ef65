/*
 * Drives the Photon lobby screen: creating a room capped at 4 players, listing rooms in a
 * dropdown, joining the selected one, and hiding the lobby canvas when a room fills. Each option's
 * text, "Name [count/max Jugadores]", is both what is shown and where the room name is read back
 * from, by cutting before the first '['. Create and join lock the controls until a Photon callback
 * reports the outcome; the failure callbacks and LeaveRoom unlock them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Photon.Pun;
using Photon.Realtime;
using Attributes;

namespace Uno
{
    public class Lobby : MonoBehaviourPunCallbacks
    {
        #region Components
        [Foldout("Components")]
        [SerializeField] private Canvas canvas;
        [Foldout("Components")]
        [SerializeField] private TMP_Dropdown roomsDpd;
        [Foldout("Components")]
        [SerializeField] private Button joinBtn;
        [Foldout("Components")]
        [SerializeField] private TMP_InputField roomName;
        [Foldout("Components")]
        [SerializeField] private Button createBtn;
        [Foldout("Components")]
        [SerializeField] private Button leaveBtn;
        #endregion

        // Every room the lobby has listed: joining the lobby lists them all, and each later
        // update lists only the ones that changed.
        private readonly Dictionary<string, RoomInfo> listedRooms = new Dictionary<string, RoomInfo>();

        /// <summary>
        /// Static, so it is shared by every Lobby; raised by OnPlayerLeftRoom whenever a player
        /// leaves while this client is in a room, including after the lobby canvas is hidden.
        /// </summary>
        public static System.Action onPlayerLeftRoom;

        #region Room Methods
        /// <summary>
        /// Ignored when not connected or when the name field is empty; otherwise the controls stay
        /// locked until OnCreatedRoom or OnCreateRoomFailed.
        /// </summary>
        public void CreateRoom()
        {
            if(PhotonNetwork.IsConnectedAndReady)
            {
                if(roomName.text != "")
                {
                    roomsDpd.interactable = false;
                    joinBtn.interactable = false;
                    roomName.interactable = false;
                    createBtn.interactable = false;
                    RoomOptions opt = new RoomOptions() { MaxPlayers = 4 };
                    PhotonNetwork.CreateRoom(roomName.text, opt);
                }
            }
        }

        public override void OnCreatedRoom()
        {
            // Creating a room also joins it, so OnJoinedRoom runs after this and rewrites the
            // option selected here with the live player count.
            roomsDpd.options.Add(new TMP_Dropdown.OptionData { text = string.Format("{0} [{1}/{2} Jugadores]", PhotonNetwork.CurrentRoom.Name, PhotonNetwork.CurrentRoom.PlayerCount, PhotonNetwork.CurrentRoom.MaxPlayers) });
            roomsDpd.value = roomsDpd.options.Count - 1;
            roomsDpd.RefreshShownValue();
            joinBtn.gameObject.SetActive(false);
            roomName.text = "";
            leaveBtn.gameObject.SetActive(true);
        }

        /// <summary>
        /// Undoes the locking done by CreateRoom so another attempt can be made.
        /// </summary>
        public override void OnCreateRoomFailed(short returnCode, string message)
        {
            roomsDpd.interactable = true;
            joinBtn.gameObject.SetActive(true);
            joinBtn.interactable = true;
            roomName.interactable = true;
            createBtn.interactable = true;
            leaveBtn.gameObject.SetActive(false);
        }

        public override void OnJoinedLobby()
        {
            // Clearing on each lobby join keeps rooms from an earlier lobby session from staying
            // listed.
            listedRooms.Clear();
        }

        public override void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            foreach (RoomInfo room in roomList)
            {
                // Rooms are keyed by name: an update replaces the stored entry and a removal drops
                // it.
                if (room.RemovedFromList) listedRooms.Remove(room.Name); else listedRooms[room.Name] = room;
            }
            // roomList now holds every listed room, not just the ones changed in this update.
            roomList = new List<RoomInfo>(listedRooms.Values);
            // The picked room stays picked by name; once it is gone, "None" is picked.
            string picked = roomsDpd.value > 0 && roomsDpd.value < roomsDpd.options.Count ? roomsDpd.options[roomsDpd.value].text.Split(" [")[0] : null;
            // The dropdown is rebuilt from the listed rooms each update, with "None" kept at index
            // 0 so that value 0 means nothing is selected.
            roomsDpd.options.Clear();
            roomsDpd.options.Add(new TMP_Dropdown.OptionData { text = "None" });

            for(int i = 0; i < roomList.Count; i++)
            {
                // Rooms with no players stay in listedRooms but are left out of the dropdown.
                if(roomList[i].PlayerCount > 0)
                {
                    roomsDpd.options.Add(new TMP_Dropdown.OptionData { text = string.Format("{0} [{1}/{2} Jugadores]", roomList[i].Name, roomList[i].PlayerCount, roomList[i].MaxPlayers) });
                }
            }
            
            // FindIndex gives -1 for a name no longer listed, which Mathf.Max turns into 0.
            roomsDpd.value = Mathf.Max(0, roomsDpd.options.FindIndex(o => o.text.Split(" [")[0] == picked));
            roomsDpd.RefreshShownValue();
        }

        /// <summary>
        /// Joins the room selected in the dropdown; value 0, the "None" option, does nothing.
        /// </summary>
        public void JoinedRoom()
        {
            if(PhotonNetwork.IsConnectedAndReady)
            {
                if(roomsDpd.value > 0)
                {
                    roomsDpd.interactable = false;
                    joinBtn.interactable = false;
                    roomName.interactable = false;
                    createBtn.interactable = false;
                    // The name ends one character before the first '[', dropping the space the
                    // format puts there: "Sala [2/4 Jugadores]" has '[' at index 5, so
                    // Substring(0, 4) gives "Sala".
                    for (int i = 0; i < roomsDpd.options[roomsDpd.value].text.Length; i++)
                    {
                        if(roomsDpd.options[roomsDpd.value].text[i] == '[')
                        {
                            PhotonNetwork.JoinRoom(roomsDpd.options[roomsDpd.value].text.Substring(0, i - 1));
                            break;
                        }
                    }
                }
            }
        }

        public override void OnJoinedRoom()
        {
            // A client whose join fills the room hides the lobby and starts the game through
            // Manager.instance.Run; otherwise the selected option gets the new count and the leave
            // button is shown.
            if(PhotonNetwork.CurrentRoom.PlayerCount == PhotonNetwork.CurrentRoom.MaxPlayers)
            {
                canvas.gameObject.SetActive(false);
                Manager.instance.Run();
            }
            else
            {
                roomsDpd.options[roomsDpd.value].text = string.Format("{0} [{1}/{2} Jugadores]", PhotonNetwork.CurrentRoom.Name, PhotonNetwork.CurrentRoom.PlayerCount, PhotonNetwork.CurrentRoom.MaxPlayers);
                roomsDpd.RefreshShownValue();
                joinBtn.gameObject.SetActive(false);
                roomName.text = "";
                leaveBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Unlocks the controls locked by JoinedRoom.
        /// </summary>
        public override void OnJoinRoomFailed(short returnCode, string message)
        {
            roomsDpd.interactable = true;
            joinBtn.gameObject.SetActive(true);
            joinBtn.interactable = true;
            roomName.interactable = true;
            createBtn.interactable = true;
            leaveBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// Controls are unlocked right away, before Photon reports that the room was left.
        /// </summary>
        public void LeaveRoom()
        {
            roomsDpd.interactable = true;
            joinBtn.gameObject.SetActive(true);
            joinBtn.interactable = true;
            roomName.interactable = true;
            createBtn.interactable = true;
            leaveBtn.gameObject.SetActive(false);
            PhotonNetwork.LeaveRoom();
        }
        #endregion

        #region Player Methods
        public override void OnPlayerEnteredRoom(Photon.Realtime.Player player)
        {
            // When another player fills the room, only the lobby canvas is hidden here.
            if(PhotonNetwork.CurrentRoom.PlayerCount == PhotonNetwork.CurrentRoom.MaxPlayers)
            {
                canvas.gameObject.SetActive(false);
            }
            else
            {
                if (PhotonNetwork.CurrentRoom != null)
                {
                    // Otherwise the option naming the current room is found by parsing each
                    // option's text, and its player count is rewritten; the "None" option parses
                    // to an empty name and so never matches.
                    for (int i = 0; i < roomsDpd.options.Count; i++)
                    {
                        string r_roomName = "";
                        for (int j = 0; j < roomsDpd.options[i].text.Length; j++)
                        {
                            if (roomsDpd.options[i].text[j] == '[')
                            {
                                r_roomName = roomsDpd.options[i].text.Substring(0, j - 1);
                                break;
                            }
                        }
                        if (PhotonNetwork.CurrentRoom.Name == r_roomName)
                        {
                            roomsDpd.options[i].text = string.Format("{0} [{1}/{2} Jugadores]", PhotonNetwork.CurrentRoom.Name, PhotonNetwork.CurrentRoom.PlayerCount, PhotonNetwork.CurrentRoom.MaxPlayers);
                            roomsDpd.RefreshShownValue();
                            break;
                        }
                    }
                }
            }
        }

        public override void OnPlayerLeftRoom(Photon.Realtime.Player player)
        {
            if (PhotonNetwork.CurrentRoom != null)
            {
                // The dropdown is only refreshed while the lobby canvas is shown.
                if (canvas.gameObject.activeSelf)
                {
                    for (int i = 0; i < roomsDpd.options.Count; i++)
                    {
                        string r_roomName = "";
                        for (int j = 0; j < roomsDpd.options[i].text.Length; j++)
                        {
                            if (roomsDpd.options[i].text[j] == '[')
                            {
                                r_roomName = roomsDpd.options[i].text.Substring(0, j - 1);
                                break;
                            }
                        }
                        if (PhotonNetwork.CurrentRoom.Name == r_roomName)
                        {
                            roomsDpd.options[i].text = string.Format("{0} [{1}/{2} Jugadores]", PhotonNetwork.CurrentRoom.Name, PhotonNetwork.CurrentRoom.PlayerCount, PhotonNetwork.CurrentRoom.MaxPlayers);
                            // An empty room's option is removed and the selection goes back to
                            // "None".
                            if (PhotonNetwork.CurrentRoom.PlayerCount == 0)
                            {
                                roomsDpd.options.RemoveAt(i);
                                roomsDpd.value = 0;
                            }
                            roomsDpd.RefreshShownValue();
                            break;
                        }
                    }
                }

                onPlayerLeftRoom?.Invoke();
            }
        }
        #endregion
    }
}
