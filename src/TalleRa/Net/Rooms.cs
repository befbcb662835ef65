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
    private void Awake() {
      rooms = GetComponent<TMP_Dropdown>();
    }
    public override void OnRoomListUpdate(List<RoomInfo> roomList) {
      rooms.options.Clear();
      rooms.options.Add(new TMP_Dropdown.OptionData() { text = "None" });
      for (int i = 0; i < roomList.Count; i++) {
        // Rooms with no players are left out. Entries read "[count/max] name", and the join code
        // relies on that layout.
        if (roomList[i].PlayerCount > 0) {
          rooms.options.Add(new TMP_Dropdown.OptionData() { text = $"[{roomList[i].PlayerCount}/{roomList[i].MaxPlayers}] {roomList[i].Name}" });
        }
      }
      rooms.RefreshShownValue();
    }
  }
}
