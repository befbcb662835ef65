/*
 * Shows the match table for four seats: 0 is the main player, 1 right, 2 top and 3 left. Game code
 * passes a seat index to update card counts, highlight whose turn it is, mark "Uno", show a timed
 * waiting marker, and switch the direction sprite. Seat values outside a method's cases are
 * ignored. The pass button deals one card to the main player through whichever manager is running;
 * online it also sends the pass over the network.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Attributes;
using System;

namespace TalleRa {
  public class UIManager : MonoBehaviour {
    [Title("Information", order = 0)]
    [Subtitle("Main Player", 0, order = 1)]
    [Name("Img", 1, order = 2)]
    [SerializeField]
    private Image mainPlayerImg;
    [Name("Nickname", 1, order = 3)]
    [SerializeField]
    private TMP_Text mainPlayerNickname;
    [Name("Uno", 1, order = 4)]
    [SerializeField]
    private GameObject mainPlayerUno;
    [Indent(1, order = 5)]
    [SerializeField]
    private TMP_Text mainPlayerCardsTxt;
    [Indent(1, order = 6)]
    public Button passBtn;

    [Subtitle("Right Player", 0, order = 7)]
    [Name("Img", 1, order = 8)]
    [SerializeField]
    private Image rightPlayerImg;
    [Name("Nickname", 1, order = 9)]
    [SerializeField]
    private TMP_Text rightPlayerNickname;
    [Name("Await", 1, order = 10)]
    [SerializeField]
    private GameObject rightPlayerAwait;
    [Name("Uno", 1, order = 11)]
    [SerializeField]
    private GameObject rightPlayerUno;
    [Indent(1, order = 12)]
    [SerializeField]
    private TMP_Text rightPlayerCardsTxt;

    [Subtitle("Top Player", 0, order = 13)]
    [Name("Img", 1, order = 14)]
    [SerializeField]
    private Image topPlayerImg;
    [Name("Nickname", 1, order = 15)]
    [SerializeField]
    private TMP_Text topPlayerNickname;
    [Name("Await", 1, order = 16)]
    [SerializeField]
    private GameObject topPlayerAwait;
    [Name("Uno", 1, order = 17)]
    [SerializeField]
    private GameObject topPlayerUno;
    [Indent(1, order = 18)]
    [SerializeField]
    private TMP_Text topPlayerCardsTxt;

    [Subtitle("Left Player", 0, order = 19)]
    [Name("Img", 1, order = 20)]
    [SerializeField]
    private Image leftPlayerImg;
    [Name("Nickname", 1, order = 21)]
    [SerializeField]
    private TMP_Text leftPlayerNickname;
    [Name("Await", 1, order = 22)]
    [SerializeField]
    private GameObject leftPlayerAwait;
    [Name("Uno", 1, order = 23)]
    [SerializeField]
    private GameObject leftPlayerUno;
    [Indent(1, order = 24)]
    [SerializeField]
    private TMP_Text leftPlayerCardsTxt;

    /// <summary>
    /// The order values set where each field appears in the inspector.
    /// </summary>
    [Title("Turn", order = 17)]
    [Name("Off", 2, order = 18)]
    [SerializeField]
    private Color offColor;
    [Name("On", 2, order = 19)]
    [SerializeField]
    private Color onColor;

    [Title("Sense", order = 20)]
    [SerializeField]
    private Image field;
    [Name("Right", 2, order = 22)]
    [SerializeField]
    private Sprite rightSense;
    [Name("Left", 2, order = 23)]
    [SerializeField]
    private Sprite leftSense;

    [Title("Win Lose", order = 24)]
    [Name("Text", 2, order = 25)]
    [SerializeField]
    private TMP_Text txt;

    /// <summary>
    /// Let other scripts read or replace the nickname labels, e.g. to write player names into the
    /// seats.
    /// </summary>
    public TMP_Text _MainPlayerNickName { get { return mainPlayerNickname; } set { mainPlayerNickname = value; } }
    public TMP_Text _RightPlayerNickname { get { return rightPlayerNickname; } set { rightPlayerNickname = value; } }
    public TMP_Text _TopPlayerNickname { get { return topPlayerNickname; } set { topPlayerNickname = value; } }
    public TMP_Text _LeftPlayerNickname { get { return leftPlayerNickname; } set { leftPlayerNickname = value; } }

    public TMP_Text _Txt { get { return txt; } }

    #region Turns
    /// <summary>
    /// Writes the count as text, e.g. UpdateCards(2, 7) shows "7" for the top player.
    /// </summary>
    public void UpdateCards(int player, int value) {
      switch (player) {
        case 0:
          mainPlayerCardsTxt.text = "" + value;
          break;
        case 1:
          rightPlayerCardsTxt.text = "" + value;
          break;
        case 2:
          topPlayerCardsTxt.text = "" + value;
          break;
        case 3:
          leftPlayerCardsTxt.text = "" + value;
          break;
      }
    }
    /// <summary>
    /// All four images are reset to offColor first, so only one seat is lit at a time; an index
    /// outside 0–3 leaves every seat off.
    /// </summary>
    public void ChangeTurn(int player) {
      mainPlayerImg.color = offColor;
      rightPlayerImg.color = offColor;
      topPlayerImg.color = offColor;
      leftPlayerImg.color = offColor;
      switch (player) {
        case 0:
          mainPlayerImg.color = onColor;
          break;
        case 1:
          rightPlayerImg.color = onColor;
          break;
        case 2:
          topPlayerImg.color = onColor;
          break;
        case 3:
          leftPlayerImg.color = onColor;
          break;
      }
    }
    #endregion
    #region Sense
    /// <summary>
    /// 0 shows rightSense; any other value shows leftSense.
    /// </summary>
    public void ChangeSense(int sense) {

      if (sense == 0)
        field.sprite = rightSense;
      else
        field.sprite = leftSense;
    }
    #endregion
    /// <summary>
    /// Checks OfflineManager first and uses OnlineManager only when there is none. After the one
    /// card is dealt, the callback calls Manager.instance.CanPlay. Online, View also sends the pass
    /// with this player's nickname.
    /// </summary>
    public void Pass() {
      passBtn.gameObject.SetActive(false);
      if (Manager._Instance<OfflineManager>() != null) {
        Manager._Instance<OfflineManager>().DealToMainPlayerHand(1, true, () => {
          Manager.instance.CanPlay();
        });
      } else {
        Manager._Instance<OnlineManager>().DealToMainPlayerHand(1, true, () => {
          Manager.instance.CanPlay();
        });
        Net.View.instance.Pass(Net.Connector.nickname);
      }

    }

    /// <summary>
    /// Seat 0 has no waiting marker, so only 1–3 do anything. The marker is shown and a coroutine
    /// hides it after time seconds.
    /// </summary>
    public void Await(int player, float time) {
      switch (player) {
        case 1:
          rightPlayerAwait.SetActive(true);
          StartCoroutine(CloseAwait(rightPlayerAwait, time));
          break;
        case 2:
          topPlayerAwait.SetActive(true);
          StartCoroutine(CloseAwait(topPlayerAwait, time));
          break;
        case 3:
          leftPlayerAwait.SetActive(true);
          StartCoroutine(CloseAwait(leftPlayerAwait, time));
          break;
      }
    }

    /// <summary>
    /// Waits the given seconds, then hides the marker.
    /// </summary>
    System.Collections.IEnumerator CloseAwait(GameObject await, float time) {
      yield return new WaitForSeconds(time);

      await.SetActive(false);
    }
    #region Uno
    /// <summary>
    /// Shows or hides the "Uno" mark for one seat.
    /// </summary>
    public void SignUno(int player, bool value) {
      switch (player) {
        case 0:
          mainPlayerUno.SetActive(value);
          break;
        case 1:
          rightPlayerUno.SetActive(value);
          break;
        case 2:
          topPlayerUno.SetActive(value);
          break;
        case 3:
          leftPlayerUno.SetActive(value);
          break;
      }
    }
    #endregion
  }
}
