/*
 * Lets the player pick a color for the top card on the field and reports it through onConfirm.
 * Choosing moves the selector into the pressed button, records its sibling index and disables only
 * that button. Confirm maps the index to a Card.Color, shows the matching child on the card,
 * invokes the callback, then resets to 0 and hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Uno
{
    public class ChooseColorPanel : MonoBehaviour
    {
        [Attributes.Foldout("Information")] [SerializeField] int color;
        [Attributes.Foldout("Components")] [SerializeField] RectTransform colorBtns;
        [Attributes.Foldout("Components")] [SerializeField] RectTransform selector;

        public Action<int> onConfirm;

        private void OnEnable()
        {
            ChooseColor(colorBtns.GetChild(0).gameObject.GetComponent<Button>());
        }
        public void ChooseColor(Button btn)
        {
            selector.SetParent(btn.gameObject.GetComponent<RectTransform>(), false);
            selector.localScale = Vector3.one;
            // The color is the button's position among its siblings, so button order must match
            // the switch in Confirm and the card's child order.
            color = selector.parent.GetSiblingIndex();
            for (int i = 0; i < colorBtns.childCount; i++)
            {
                colorBtns.GetChild(i).gameObject.GetComponent<Button>().interactable = true;
            }
            btn.interactable = false;
        }

        public void Confirm()
        {
            // The top card is the field's last child; e.g. the third button gives index 2, so the
            // card becomes purple, its child 2 is shown and onConfirm receives 2.
            var lastCard = Manager.instance._field.GetChild(Manager.instance._field.childCount - 1).gameObject.GetComponent<Card>();
            switch (color)
            {
                case 0:
                    lastCard.color = Card.Color.red;
                    break;
                case 1:
                    lastCard.color = Card.Color.blue;
                    break;
                case 2:
                    lastCard.color = Card.Color.purple;
                    break;
                case 3:
                    lastCard.color = Card.Color.yellow;
                    break;
            }
            lastCard._rect.GetChild(color).gameObject.SetActive(true);
            onConfirm?.Invoke(color);
            color = 0;

            gameObject.SetActive(false);
        }
    }
}
