using UnityEngine;
using Attributes;
using TMPro;
using System;

namespace TalleRa
{
    /// <summary>
    /// Gestiona las distintas variables y funciones necesarias durante una partida de uno
    /// </summary>
    public class Manager : MonoBehaviour
    {
        public static Manager instance;
        protected GameState gameState; //Estado de la partida
        protected Turn turn; //Indica el turno actual
        protected Sense sense; //Indica el sentido de las cartas segun el girar del circulo

        #region "Tiposenum"
        /// <summary>
        /// The numeric order matters: AdvanceTurn only proceeds while the value is 1 or less, so
        /// unready and unfinished must stay below won and losed.
        /// </summary>
        public enum GameState
        {
            unready = 0,
            unfinished = 1,
            won = 2,
            losed = 3
        }

        public enum Sense
        {
            right = 0,
            left = 1
        }

        /// <summary>
        /// Values 0 to 3 are seat indices. AdvanceTurn wraps them modulo four, and
        /// UIManager.ChangeTurn, Await and UpdateCards receive them as ints.
        /// </summary>
        public enum Turn
        {
            mainPlayer = 0,
            rightPlayer = 1,
            topPlayer = 2,
            leftPlayer = 3
        }

        #endregion

        #region "Manager"

        ///<summary>
        ///Acceder a los scripts del instance a traves de GetComponents
        ///</summary>
        public static T _Instance<T>()
        {
            return instance.gameObject.GetComponent<T>();
        }

        #endregion

        #region "Variables globales"

        public GameState _GameState
        {
            get
            {
                return gameState;
            }

            set
            {
                gameState = value;
            }
        }

        public Turn _Turn
        {
            get { return turn; }
        }
        #endregion

        #region "Variables locales"

        [Attributes.Title("Information")]
        [SerializeField] protected RectTransform deck; //Mazo donde se repartiran las cartas para barajear
        [Subtitle("Hands", 0, order = 1)]
        [Name("Main Player", 1, order = 2)]
        [SerializeField] protected Hand mainPlayerHand; //Mano del jugador principal
        [Name("Right Player", 1, order = 2)]
        [SerializeField] protected Hand rightPlayerHand; //Mano del jugador en la derecha
        [Name("Top Player", 1, order = 3)]
        [SerializeField] protected Hand topPlayerHand; //Mano del jugador en la parte superior
        [Name("Left Player", 1, order = 4)]
        [SerializeField] protected Hand leftPlayerHand; //Mano del jugador en la izquierda
        [SerializeField] protected RectTransform field; //La zona en la que se juegan las cartas

        [Attributes.Title("UI Manager")] 
        [SerializeField]protected UIManager UIManager; 
        

        #endregion

        #region "Mano del jugador principal"
        /* Estas variables son utilizadas por los scripts que extiendan de esta clase sin tener que ser editor para uno mismo */

        /// <summary>
        /// Obtiene la cantidad de cartas del jugador principal
        /// </summary>
        public int mainPlayerHandCount
        {
            get { return mainPlayerHand.Count; }
        }

        //Saber el size de las manos en este caso de la principal
        public Vector2 mainPlayerHandSize
        {
            get { return mainPlayerHand.size; }
        }

        #endregion

        #region "Field"

        public RectTransform _Field
        {
            get { return field; }
        }
        #endregion

        #region "Sense"

        public Sense _Sense
        {
            get { return sense; }

            // Every change of direction is also pushed to the panel, so assign through this
            // property rather than the field when the UI must follow.
            set
            {
                sense = value; //Cambiar el sentido de las funciones dependiendo de las cartas jugadas
                this.UIManager.ChangeSense((int)sense); //Cambiar desde el panel el sentido de turno
            }
        }
        
        #endregion

        protected virtual void Awake()
        {
            // The last Manager to run Awake becomes the shared instance that cards and other
            // scripts reach through Manager.instance.
            instance = this; //Instancia del singleton para poder acceder a las variables y funciones creadas para el manager

            // Resets the music result parameter to 0, so a new match starts from the neutral
            // state. GameOver later sets it to 1 or 2.
            FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Resultado", 0f);
        }

        #region "Mensaje de victoria"

        /*Muestra el mensaje de si gano o perdio la partida*/

        public void GameOver()
        {
            // The result depends on whose turn it is when this is called. It must run while turn
            // still points at the player who finished, before any AdvanceTurn.
            if (turn == Turn.mainPlayer)
            {
                this.UIManager._Txt.text = "Ganaste";
                gameState = GameState.won;
                FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Resultado", 1f);
            }
            else
            {
                this.UIManager._Txt.text = "Perdiste";
                gameState = GameState.losed;
                FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Resultado", 2f);
            }

            // Shows the parent of the result text, so the whole message container appears, not
            // just the label.
            this.UIManager._Txt.gameObject.GetComponent<RectTransform>().parent.gameObject.SetActive(true);
        }

        #endregion

        #region "Quien Comienza la ronda"

        /*
         Avanza los turnos dependiendo del sentido y turnos pasados*/
        public void AdvanceTurn(int turns = 1)
        {
            // Turns only advance while the game is unready or unfinished. After won or losed, this
            // method does nothing, including the UI update and the AI scheduling.
            if ((int)gameState <= 1)
            {
                // Each step moves one seat in the current direction. Passing 2 skips a player. For
                // example, from rightPlayer (1) going right twice gives 1, 2, 3, so leftPlayer.
                for (int i = 0; i < turns; i++)
                {
                    int s = (int)turn + ((sense == Sense.right) ? 1 : -1);

                    //Circulo vicioso
                    if (s < 0)
                        s = 3;

                    if (s > 3)
                        s = 0;

                    turn = (Turn)s;
                }

                // The panel is updated once, after all the steps, so skipped seats are never shown
                // as active.
                this.UIManager.ChangeTurn((int)turn); //Indica en el panel los turnos cuando cambian y de quien es el turno

                if (turn == Turn.mainPlayer) //Si el turno es de player principal entonces continua el juego si no el turno del jugador espera
                {
                    FModHandler.Play("event:/MiniGameUno/OwnTurn");

                    // If the main player has nothing playable, the pass button is offered instead
                    // of waiting for a card.
                    if (!mainPlayerHand.CanPlay())
                    {
                        this.UIManager.passBtn.gameObject.SetActive(true);
                    }
                }

                FModHandler.Play("event:/MiniGameUno/ChangeTurn");

                if (gameState == GameState.unready) //Si no está listo para jugar cambiar el game state
                {
                    gameState = GameState.unfinished;
                }

                // Only the offline mode schedules AI turns. turn > 0 means any seat except the
                // main player.
                if (instance.gameObject.GetComponent<TalleRa.OfflineManager>() != null && turn > 0) //Si la partida es offline, los turnos de la IA pausaran la ejecución del mismo
                {
                    // A random delay of 1 to 3 seconds runs before the AI plays. The same value
                    // drives the panel progress bar, so the bar ends when AI is invoked.
                    float seconds = UnityEngine.Random.Range(1f, 3f); //Segundos con los que se pausara la ejecución de los turnos de la IA

                    this.UIManager.Await((int)turn, seconds); //Cambiar el progress bar desde el panel para cada jugador de la IA

                    // Invoke looks up the method by name, so AI must keep this exact name, and the
                    // overrides are found through it.
                    Invoke("AI", seconds); //Funcion que esperara los segundos para llamar a la funcion que hara las funciones de la IA 
                }
            }
        }

        #endregion

        #region "Puede Pasar"

        //Comprueba si puede continuar o no con su turno
        public void CanPlay()
        {
            if (turn == Turn.mainPlayer)
            {
                if (!mainPlayerHand.CanPlay())
                {
                    this.UIManager.passBtn.gameObject.SetActive(true);
                }
            }
        }

        #endregion

        #region "IA"

        /// <summary>
        /// The base version does nothing. Subclasses decide how the computer seats play.
        /// </summary>
        public virtual void AI()
        {

        }

        #endregion

        /*
         Obtener los nombres de los jugadores de cada turno*/
        public string GetPlayerNickname(Turn turn)
        {
            switch (turn)
            {
                case Turn.mainPlayer:
                    return this.UIManager._MainPlayerNickName.text;
                case Turn.rightPlayer:
                    return this.UIManager._RightPlayerNickname.text;
                case Turn.topPlayer:
                    return this.UIManager._TopPlayerNickname.text;

                // Any value other than the first three, including leftPlayer, falls through to the
                // left nickname.
                default:
                    return this.UIManager._LeftPlayerNickname.text;
            }
        }
    }

    public class NumericCard : Card
    {
        #region "Tipos"

        public Number number;

        public enum Number
        {
            cero = 0,
            one = 1,
            two = 2,
            three = 3,
            four = 4,
            five = 5,
            six = 6,
            seven = 7,
            eight = 8,
            nine = 9
        }

        #endregion

        #region "Components"

        [Attributes.Title("Components")]

        [SerializeField]
        private RectTransform rect;

        #endregion
        /// <summary>
        /// This returns the serialized reference, which stays null until it is assigned in the
        /// inspector or through SetRect.
        /// </summary>
        public override RectTransform _Rect
        {
            get
            {
                return rect;
            }
        }

        #region "Menu Contextual"

        [ContextMenu("Set Rect")]
        public void SetRect()
        {
            // This is meant to be run from the component's context menu in the editor, to fill the
            // serialized rect.
            rect = GetComponent<RectTransform>();
        }

        #endregion

        /*Define las funciones para cada carta*/
        public override void Play(Hand hand, int siblingIndex, string id)
        {
            //Obtiene la carta superior del campo como si fuera una pila
            Card topCard = Manager.instance._Field.GetChild(Manager.instance._Field.childCount - 1).gameObject.GetComponent<Card>();

            //Verificar que cartas se pueden jugar
            if (topCard is NumericCard) //Si el tipo de carta final en field es un numero se comprueba que color y tipo coincidan para poder jugarla
            {
                // A numeric card on a numeric card is accepted if either the colour or the number
                // matches. For example, red 5 is accepted on blue 5 and on red 2.
                if (this.color == topCard.color || this.number == ((NumericCard)topCard).number)
                {
                    // The base class handles the actual play first, and only then does the turn
                    // pass to the next seat.
                    base.Play(hand, siblingIndex, id);
                    Manager.instance.AdvanceTurn();
                }
                else //Si no devuelve la carta a la misma posición
                {
                    // A rejected card goes back into the hand at the sibling index it came from,
                    // so the hand order is kept.
                    hand.AddCard(this, siblingIndex, true, true, 0.1f);
                }
            }
            else //Si no comprueba si es el mismo color
            {
                // On a special card only the colour counts. Wild cards carry the colour chosen for
                // them, so matching works against that colour.
                if (this.color == topCard.color)
                {
                    base.Play(hand, siblingIndex, id);
                    Manager.instance.AdvanceTurn();
                }
                else
                {
                    hand.AddCard(this, siblingIndex, true, true, 0.1f);
                }
            }
        }
    }
}
