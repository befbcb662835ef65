/*
 * Drives the lobby panel: creating a room, joining the one picked in the dropdown, and leaving it
 * again. The create controls follow the lobby connection through Connector's static events, and
 * each create or join request locks the controls until Photon reports success or failure. Dropdown
 * options read "[count/max] name", and the room name is recovered as the text after the first
 * space. When a room reaches its player limit the canvas is hidden and OnRoomFilled is raised. The
 * creator also keeps a static list of player nicknames.
 */
using Attributes;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manager of UI
/// </summary>

namespace TalleRa.Net {
  public class UIManager : MonoBehaviourPunCallbacks {
    #region Private Serializable Fields
    [Title("Components")]
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private TMP_Dropdown roomsDd;
    [SerializeField]
    private Button joinBtn;
    [SerializeField]
    private Button createBtn;
    [SerializeField]
    private TMP_InputField roomName;
    [SerializeField]
    private Button backBtn;
    public System.Action OnRoomFilled;
    #endregion

    /// <summary>
    /// Created only on the client that creates the room, starting with its own nickname. It stays
    /// null on clients that only join, and Back sets it back to null.
    /// </summary>
    public static List<string> nicknames;

    #region Monobehaviour Callbacks  
    private void Start() {
      HideCreateRoom();
    }

    /// <summary>
    /// The handlers are added here and removed in OnDisable, so a disabled panel does not react to
    /// connect or disconnect events.
    /// </summary>
    public override void OnEnable() {
      base.OnEnable();
      Connector.OnConnectedEvent += ShowCreateRoom;
      Connector.OnDisconnectedEvent += HideCreateRoom;
    }

    public override void OnDisable() {
      base.OnDisable();
      Connector.OnConnectedEvent -= ShowCreateRoom;
      Connector.OnDisconnectedEvent -= HideCreateRoom;
    }

    #endregion

    #region Show Panels
    private void ShowCreateRoom() {
      createBtn.interactable = true;
      roomName.interactable = true;
    }
    private void HideCreateRoom() {
      createBtn.interactable = false;
      roomName.interactable = false;
    }
    #endregion
    #region Create/Join Room

    /// <summary>
    /// An empty name only logs a message. Otherwise the dropdown, join and create controls are
    /// locked before the request, so no second request is sent while waiting; OnCreatedRoom or
    /// OnCreateRoomFailed decides what happens next. Rooms hold at most four players and publish
    /// user ids.
    /// </summary>
    public void CreateRoom() {
      if (roomName.text != "") {
        roomsDd.interactable = false;
        joinBtn.interactable = false;
        HideCreateRoom();
        RoomOptions roomOptions = new RoomOptions() { MaxPlayers = 4, PublishUserId = true };
        PhotonNetwork.CreateRoom(roomName.text, roomOptions);
      } else
        Debug.Log("Colocale un nombre a tu sala");
    }

    public override void OnCreatedRoom() {
      nicknames = new List<string>() { Connector.nickname };

      // The new room is added as an option and selected, e.g. "[1/4] Mesa".
      roomsDd.options.Add(new TMP_Dropdown.OptionData() { text = $"[{PhotonNetwork.CurrentRoom.PlayerCount}/{PhotonNetwork.CurrentRoom.MaxPlayers}] {PhotonNetwork.CurrentRoom.Name}" });
      roomsDd.value = roomsDd.options.Count - 1;
      roomsDd.RefreshShownValue();
      roomName.text = "";
      createBtn.gameObject.SetActive(false);
      roomName.gameObject.SetActive(false);
      backBtn.gameObject.SetActive(true);
      Debug.Log($"Room {PhotonNetwork.CurrentRoom.Name} created");
    }

    public override void OnCreateRoomFailed(short returnCode, string message) {
      roomsDd.interactable = true;
      joinBtn.interactable = true;
      ShowCreateRoom();
      Debug.Log($"Create room failed: {message}");
    }

    /// <summary>
    /// Option 0 is "None", so nothing happens unless a real room is picked. The name is the text
    /// after the first space, e.g. "[2/4] Mesa" gives "Mesa".
    /// </summary>
    public void JoinedRoom() {
      if (roomsDd.value > 0) {
        roomsDd.interactable = false;
        joinBtn.interactable = false;
        createBtn.interactable = false;
        roomName.interactable = false;
        string name = "";
        for (int i = 0; i < roomsDd.options[roomsDd.value].text.Length; i++) {
          if (roomsDd.options[roomsDd.value].text[i] == ' ') {
            name = roomsDd.options[roomsDd.value].text.Substring(i + 1);
            break;
          }
        }
        PhotonNetwork.JoinRoom(name);
      }
    }

    public override void OnJoinedRoom() {
      // A player who takes the last seat hides the canvas right away; anyone else updates the
      // selected option with the new player count.
      if (PhotonNetwork.CurrentRoom.PlayerCount == PhotonNetwork.CurrentRoom.MaxPlayers) {
        canvas.gameObject.SetActive(false);
        OnRoomFilled?.Invoke();
      } else {
        roomsDd.options[roomsDd.value].text = $"[{PhotonNetwork.CurrentRoom.PlayerCount}/{PhotonNetwork.CurrentRoom.MaxPlayers}] {PhotonNetwork.CurrentRoom.Name}";
        roomsDd.RefreshShownValue();
        createBtn.gameObject.SetActive(false);
        roomName.gameObject.SetActive(false);
        backBtn.gameObject.SetActive(true);
        roomName.text = "";
        Debug.Log($"Joined to room {PhotonNetwork.CurrentRoom.Name}");
      }
    }

    public override void OnJoinRoomFailed(short returnCode, string message) {
      roomsDd.interactable = true;
      joinBtn.interactable = true;
      ShowCreateRoom();
      Debug.Log($"Joined to room failed: {message}");
    }
    /// <summary>
    /// Every client in the room updates its own UI here. Only the creator's nicknames list receives
    /// the name.
    /// </summary>
    public override void OnPlayerEnteredRoom(Player newPlayer) {
      if (nicknames != null)
        nicknames.Add(newPlayer.NickName);

      if (PhotonNetwork.CurrentRoom.PlayerCount == PhotonNetwork.CurrentRoom.MaxPlayers) {
        canvas.gameObject.SetActive(false);
        OnRoomFilled?.Invoke();
      } else if (PhotonNetwork.CurrentRoom != null) {
        // Looks for the option whose text after its first space matches the current room name,
        // rewrites its count, and stops after the first match.
        for (int i = 0; i < roomsDd.options.Count; i++) {
          string name = "";
          for (int x = 0; x < roomsDd.options[i].text.Length; x++) {
            if (roomsDd.options[i].text[x] == ' ') {
              name = roomsDd.options[i].text.Substring(x + 1);
              if (PhotonNetwork.CurrentRoom.Name == name) {
                roomsDd.options[i].text = $"[{PhotonNetwork.CurrentRoom.PlayerCount}/{PhotonNetwork.CurrentRoom.MaxPlayers}] {PhotonNetwork.CurrentRoom.Name}";
                roomsDd.RefreshShownValue();
                return;
              }
            }
          }
        }
      }
    }

    public override void OnPlayerLeftRoom(Player otherPlayer) {
      if (nicknames != null)
        nicknames.Remove(otherPlayer.NickName);

      if (PhotonNetwork.CurrentRoom != null) {
        for (int i = 0; i < roomsDd.options.Count; i++) {
          string name = "";
          for (int x = 0; x < roomsDd.options[i].text.Length; x++) {
            if (roomsDd.options[i].text[x] == ' ') {
              name = roomsDd.options[i].text.Substring(x + 1);
              if (PhotonNetwork.CurrentRoom.Name == name) {
                roomsDd.options[i].text = $"[{PhotonNetwork.CurrentRoom.PlayerCount}/{PhotonNetwork.CurrentRoom.MaxPlayers}] {PhotonNetwork.CurrentRoom.Name}";
                // If the count has dropped to zero, the option is removed and the dropdown
                // selection is cleared with value -1.
                if (PhotonNetwork.CurrentRoom.PlayerCount == 0) {
                  roomsDd.options.RemoveAt(i);
                  roomsDd.value = -1;
                }
                roomsDd.RefreshShownValue();
                return;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Puts the create and join controls back, hides the back button, clears nicknames and leaves
    /// the room.
    /// </summary>
    public void Back() {
      roomsDd.interactable = true;
      joinBtn.interactable = true;
      createBtn.interactable = true;
      if (!createBtn.gameObject.activeSelf) {
        createBtn.gameObject.SetActive(true);
      }
      roomName.interactable = true;
      if (!roomName.gameObject.activeSelf) {
        roomName.gameObject.SetActive(true);
      }
      backBtn.gameObject.SetActive(false);
      nicknames = null;
      PhotonNetwork.LeaveRoom();
    }

    public override void OnDisconnected(DisconnectCause cause) {
      if (PhotonNetwork.CurrentRoom != null)
        PhotonNetwork.LeaveRoom();
    }
    #endregion
  }
}
