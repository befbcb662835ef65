/*
 * Connects the client to Photon and reports when it is ready for matchmaking. Start picks the
 * player's nickname, either from a JSON file under the persistent data path or from a
 * LogConfiguration instance, and then begins the connection. Once the master server answers, the
 * client joins the lobby. Joining the lobby turns the status image green and raises
 * OnConnectedEvent, and a disconnect turns it red and raises OnDisconnectedEvent; other scripts
 * subscribe to these static events.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using Attributes;
using Personalization;
using Newtonsoft.Json;
using System.IO;

namespace TalleRa.Net {
  public class Connector : MonoBehaviourPunCallbacks {

    /// <summary>
    /// Copy of PhotonNetwork.NickName taken once in Start, which other scripts read as this
    /// player's own name.
    /// </summary>
    public static string nickname;
    [Title("Information")]
    public Image isConnected;
    public static System.Action OnConnectedEvent;
    public static System.Action OnDisconnectedEvent;
    private void Start() {
      #region Personalization
      // With local saving, the name is read from the stored JSON file. If the file is
      // missing, the nickname is left as it was.
      if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local) {
        if (File.Exists(Application.persistentDataPath + "/Ulumina Personalization.json"))
          PhotonNetwork.NickName = JsonConvert.DeserializeObject<Personalization.Personalization>(File.ReadAllText(Application.persistentDataPath + "/Ulumina Personalization.json")).name;
      } else {
        if (LogConfiguration.instance == null) {
          // With no LogConfiguration yet, one is created on a new GameObject with a fresh
          // Personalization. The name is the first five characters of a new Guid, e.g.
          // "3f2a9c1e-…" gives "3f2a9".
          LogConfiguration.instance = new GameObject("Log Configuration [Generated]", typeof(LogConfiguration)).GetComponent<LogConfiguration>();
          LogConfiguration.instance.Ppersonalization = new Personalization.Personalization();
          LogConfiguration.instance.Ppersonalization.name = $"{System.Guid.NewGuid()}".Substring(0, 5);
        }
        PhotonNetwork.NickName = LogConfiguration.instance.Ppersonalization.name;
      }

      // Set before ConnectUsingSettings, so the nickname is already chosen when the connection
      // starts.
      nickname = PhotonNetwork.NickName;
      #endregion
      PhotonNetwork.ConnectUsingSettings();
    }
    public override void OnConnectedToMaster() {
      // The check avoids a second JoinLobby request when the client is already in the lobby.
      if (!PhotonNetwork.InLobby)
        PhotonNetwork.JoinLobby();
    }

    public override void OnJoinedLobby() {
      isConnected.color = Color.green;
      OnConnectedEvent?.Invoke();
    }

    public override void OnDisconnected(DisconnectCause cause) {
      isConnected.color = Color.red;
      OnDisconnectedEvent?.Invoke();
      if (PhotonNetwork.InLobby)
        PhotonNetwork.LeaveLobby();
    }
  }
}
