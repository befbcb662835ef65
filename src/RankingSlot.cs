/*
 * Shows one ranking row: position, nickname and score texts, plus a background colour and a medal
 * that depend on the rank. SetSlot fills the row and activates it. PlayerSlotVisualizer calls it
 * with isPlayer true for the player's own rows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Attributes;

public class RankingSlot : MonoBehaviour
{
    // Background image
    [Foldout("Backgrounds")]
    [SerializeField] private Image backgroundImage;
    [Foldout("Backgrounds")]
    [SerializeField] private Sprite backgroundPlayerSprite;
    [Foldout("Backgrounds")]
    [SerializeField] private Color[] backgroundColors;

    // Medal
    [Foldout("Medals")]
    [SerializeField] private Image medalImage;
    [Foldout("Medals")]
    [SerializeField] private Sprite[] medalSprites; // 0 = 1st, 1 = 2nd, 2 = 3rd and 3 = normal number rank

    // Private
    [Foldout("Texts")]
    [SerializeField] private TextMeshProUGUI posTxt;
    [Foldout("Texts")]
    [SerializeField] private TextMeshProUGUI nicknameTxt;
    [Foldout("Texts")]
    [SerializeField] private TextMeshProUGUI scoreTxt;

    // Publics
    private int pos;
    public int _Pos { get => pos; }

    //*********************
    //**** FUNCIONALES ****
    //*********************
    #region FUNCIONALES
    public void SetSlot(string pos, string nickname, string score, bool isPlayer)
    {
        gameObject.SetActive(true);
        // int.Parse throws FormatException for non-numeric text, so pos has to be a whole number
        // such as "12".
        this.pos = int.Parse(pos);
        posTxt.text = pos;
        // Drops everything from the first '#' onward, so "Local Save#0000" shows as "Local Save";
        // a name without '#' is kept whole.
        nicknameTxt.text = nickname.Split('#')[0];
        scoreTxt.text = score;

        // Ranks 1 to 3 use colour and medal entries 0 to 2; any other rank, including 0 or a
        // negative value, uses entry 3, so both arrays need at least four elements.
        switch (this.pos)
        {
            case 1:
                backgroundImage.color = backgroundColors[0];
                medalImage.sprite = medalSprites[0];
                break;
            case 2:
                backgroundImage.color = backgroundColors[1];
                medalImage.sprite = medalSprites[1];
                break;
            case 3:
                backgroundImage.color = backgroundColors[2];
                medalImage.sprite = medalSprites[2];
                break;
            default:
                backgroundImage.color = backgroundColors[3];
                medalImage.sprite = medalSprites[3];
                // Only this case sets the medal tint; ranks 1 to 3 keep whatever tint an earlier
                // call left on the same row.
                medalImage.color = backgroundColors[3];
                break;
        }
        // Runs after the switch so the player sprite and a white tint replace the rank colour,
        // while the medal keeps its rank sprite.
        if (isPlayer)
        {
            backgroundImage.sprite = backgroundPlayerSprite;
            backgroundImage.color = Color.white;
        }
    }
    #endregion
}
