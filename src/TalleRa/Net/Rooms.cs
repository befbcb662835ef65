using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using TMPro;

namespace TalleRa.Net {
  /// <summary>
  /// Fills the dropdown it sits on. Entry 0 is always "None", so rooms start at index 1.
  /// </summary>
  public class Rooms : MonoBehaviourPunCallbacks {
    private TMP_Dropdown rooms;
    // Every room the lobby has listed: joining the lobby lists them all, and each later update
    // lists only the ones that changed.
    private readonly Dictionary<string, RoomInfo> listedRooms = new Dictionary<string, RoomInfo>();
    private void Awake() {
      rooms = GetComponent<TMP_Dropdown>();
    }
    public override void OnJoinedLobby() {
      listedRooms.Clear();
    }
    public override void OnRoomListUpdate(List<RoomInfo> roomList) {
      foreach (RoomInfo room in roomList) {
        if (room.RemovedFromList) listedRooms.Remove(room.Name); else listedRooms[room.Name] = room;
      }
      roomList = new List<RoomInfo>(listedRooms.Values);
      // The picked room stays picked by name; once it is gone, "None" is picked.
      string picked = rooms.value > 0 && rooms.value < rooms.options.Count ? rooms.options[rooms.value].text.Substring(rooms.options[rooms.value].text.IndexOf(' ') + 1) : null;
      rooms.options.Clear();
      rooms.options.Add(new TMP_Dropdown.OptionData() { text = "None" });
      for (int i = 0; i < roomList.Count; i++) {
        // Rooms with no players are left out. Entries read "[count/max] name", and the join code
        // relies on that layout.
        if (roomList[i].PlayerCount > 0) {
          rooms.options.Add(new TMP_Dropdown.OptionData() { text = $"[{roomList[i].PlayerCount}/{roomList[i].MaxPlayers}] {roomList[i].Name}" });
        }
      }
      rooms.value = System.Math.Max(0, rooms.options.FindIndex(o => o.text.Substring(o.text.IndexOf(' ') + 1) == picked));
      rooms.RefreshShownValue();
    }
  }
}
