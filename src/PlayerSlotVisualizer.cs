/*
 * Fills the upper and lower ranking slots with the same position, name and score, marks both as
 * the player's own, and keeps the RectTransform of the given slot.
 */
using UnityEngine;

public class PlayerSlotVisualizer : MonoBehaviour
{
    // Players UI
    [SerializeField] private RankingSlot supSlot;
    [SerializeField] private RankingSlot infSlot;
    private RectTransform playerSlot;

    private void Update()
    {
    }

    public void SetUI(string pos, string playerName, string playerScore, RankingSlot slot)
    {
        supSlot.SetSlot(pos, playerName, playerScore, true);
        infSlot.SetSlot(pos, playerName, playerScore, true);
        this.playerSlot = slot.GetComponent<RectTransform>();
    }
}
