using UnityEngine;
using UnityEngine.UI;
using Attributes;

namespace TalleRa
{
    /// <summary>
    /// Controla la lógica de la carta llamada
    /// "Cambio de color" del juego "TalleRa".
    /// </summary>
    public class ChooseColorPanel : MonoBehaviour
    {
        [Title("Information")]
        [SerializeField] private int color;

        /// <summary>
        /// Cantidad de turnos en los que se obliga al jugador a jugar.
        /// </summary>
        public int turns = 1;

        [Title("Components")]
        [SerializeField] private RectTransform colorBtns;
        [SerializeField] private RectTransform selector;

        /// <summary>
        /// Se llama cuando el componente se activa.
        /// </summary>
        private void OnEnable()
        {
            // Each time the panel opens, the first button is selected by default.
            ChooseColor(colorBtns.GetChild(0).gameObject.GetComponent<Button>());
        }

        /// <summary>
        /// Determina el color al que se quiere cambiar.
        /// </summary>
        /// <param name="btn"> Botón de selección. </param>
        public void ChooseColor(Button btn)
        {
            selector.SetParent(btn.gameObject.GetComponent<RectTransform>(), false);
            selector.localScale = Vector3.one;

            // The colour index is the chosen button's sibling position, so the button order must
            // match the switch in Confirm.
            color = selector.parent.GetSiblingIndex();

            for (int i = 0; i < colorBtns.childCount; i++)
            {
                colorBtns.GetChild(i).gameObject.GetComponent<Button>().interactable = true;
            }
            // The chosen button is disabled so it reads as selected; all others are re-enabled.
            btn.interactable = false;
        }

        /// <summary>
        /// Cambia el color de la carta que se jugó.
        /// </summary>
        public void Confirm()
        {
            // The last child of the field is the top card, the one just played.
            Card card = Manager.instance._Field.GetChild(Manager.instance._Field.childCount - 1).gameObject.GetComponent<Card>();
            switch (color)
            {
                // Index mapping is red, blue, purple, yellow, which differs from the Card.Color
                // declaration order.
                case 0:
                    card.color = Card.Color.red;
                    break;
                case 1:
                    card.color = Card.Color.blue;
                    break;
                case 2:
                    card.color = Card.Color.purple;
                    break;
                case 3:
                    card.color = Card.Color.yellow;
                    break;
            }

            // The card's child at the colour index shows the chosen colour, so the card's children
            // must follow the same order.
            card._Rect.GetChild(color).gameObject.SetActive(true);

            if (Manager._Instance<OnlineManager>() != null)
            {
                Net.View.instance.ChangeColor(color.ToString());
            }

            // Turns is reset to 1 after use, so any larger value set beforehand applies to one
            // confirmation only.
            Manager.instance.AdvanceTurn(turns);
            turns = 1;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Cambia el color de la carta que se jugó.
        /// </summary>
        /// <param name="color"> Nuevo color a utilizar. </param>
        public void Confirm(int color)
        {
            // Called for colours chosen by a remote player; it sends nothing back and leaves the
            // panel as it is.
            Card card = Manager.instance._Field.GetChild(Manager.instance._Field.childCount - 1).gameObject.GetComponent<Card>();
            switch (color)
            {
                case 0:
                    card.color = Card.Color.red;
                    break;
                case 1:
                    card.color = Card.Color.blue;
                    break;
                case 2:
                    card.color = Card.Color.purple;
                    break;
                case 3:
                    card.color = Card.Color.yellow;
                    break;
            }

            card._Rect.GetChild(color).gameObject.SetActive(true);

            Manager.instance.AdvanceTurn(turns);
            turns = 1;
        }
    }
}
