/*
 * A card with a number value. It can be played on the top field card by matching color, or by
 * matching number when the top card is also numeric. After playing, the hand size decides the next
 * step: one card left shows the uno animation before the turn passes, no cards left ends the game,
 * and otherwise the turn moves on.
 */
using UnityEngine;
using Attributes;
using UnityEngine.UI;

namespace Uno
{
    public class NumericCard : Card
    {
        public enum Number
        {
            cero, one, two, three, four, five, six, seven, eight, nine
        }

        [Foldout("Information")] public Number number;

        [Foldout("Components")][SerializeField] RectTransform rect;
        public override RectTransform _rect { get => rect; }
        
        [ContextMenu("Set Rect")]
        public void SetRect()
        {
            rect = GetComponent<RectTransform>();
        }

        public override bool CanBePlayed()
        {
            // The last child of the field is taken as the top card.
            Card topCard = Manager.instance._field.GetChild(Manager.instance._field.childCount - 1).gameObject.GetComponent<Card>();

            if (topCard is NumericCard)
                return color == topCard.color || number == (topCard as NumericCard).number;
            else
                return color == topCard.color;
        }

        public override void Play(int? color = null)
        {           
            base.Play();

            // Only the local bottom seat sends the play, and only to Others. Bot plays are sent to
            // All from BotPlayCoroutine instead.
            if (Manager.instance._bottomPlayer.position == Manager.instance._turn)
                Manager.instance._view.PlayCard(id, null, Photon.Realtime.ReceiverGroup.Others);

            // With one card left, NextTurn is deferred to the callback that runs when the uno
            // animation ends.
            if (Manager.instance._currentPlayer._hand.Count == 1)
                Manager.instance._currentPlayer.ActiveUno(() => { Manager.instance.NextTurn(1); });
            else if (Manager.instance._currentPlayer._hand.Count == 0)
            { 
                Manager.instance._isRunning = false;

                // The game counts as a win only when the seat that emptied its hand is the local
                // bottom seat.
                Manager.instance.GameOver(Manager.instance._bottomPlayer.position == Manager.instance._turn);
            }
            else
                Manager.instance.NextTurn(1);
        }
    }
}
