/*
 * Runs the online version of the four-seat card table, keeping every client's deck, field and turn
 * in step by sending deck orders, the opening card and the first turn through Net.View and waiting
 * for acknowledgements. DisarrayCards shuffles and sends the deck, and ArrayCards rebuilds a deck
 * from a list of card names. Deal then hands out seven cards per seat, chaining the four hand
 * deals through completion callbacks before sending SendHandReady. When the deck runs short, a
 * deal is parked in a ViewWaiter while the field is folded back into the deck and reshuffled.
 * Nickname labels written by SetNickname are later used to map incoming nicknames to a seat's
 * hand.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Attributes;

namespace TalleRa
{
	public class OnlineManager : Manager
	{
		[Title("Choose Color Panel")]
		[SerializeField] private ChooseColorPanel chooseColorPanel;
		public ChooseColorPanel _ChooseColorPanel => chooseColorPanel;
		/// <summary>
		/// Stores how many turns to pass after a colour is picked, but shows the panel only when it
		/// is the main player's turn, so other clients just record the count.
		/// </summary>
		public void OpenChooseColorPanel(int passTurnsAfterSelection)
		{
			chooseColorPanel.turns = passTurnsAfterSelection;
			if (turn == Turn.mainPlayer) chooseColorPanel.gameObject.SetActive(true);
		}

		protected override void Awake()
		{
			base.Awake();
			// Each hand reports count changes to the UI slot for its seat: 0 main, 1 right, 2 top,
			// 3 left.
			mainPlayerHand.OnCountChange = () => UIManager.UpdateCards(0, mainPlayerHand.Count);
			rightPlayerHand.OnCountChange = () => UIManager.UpdateCards(1, rightPlayerHand.Count);
			topPlayerHand.OnCountChange = () => UIManager.UpdateCards(2, topPlayerHand.Count);
			leftPlayerHand.OnCountChange = () => UIManager.UpdateCards(3, leftPlayerHand.Count);
		}

		private void Start()
		{
		}

		/// <summary>
		/// GetHand, Pass, PlussTwo and PlussFour compare incoming nicknames against these label
		/// texts, so the labels must be set before those calls.
		/// </summary>
		public void SetNickname(Turn player, string nickname)
		{
			switch (player)
			{
				case Turn.mainPlayer:
					UIManager._MainPlayerNickName.text = nickname;
					break;
				case Turn.rightPlayer:
					UIManager._RightPlayerNickname.text = nickname;
					break;
				case Turn.topPlayer:
					UIManager._TopPlayerNickname.text = nickname;
					break;
				case Turn.leftPlayer:
					UIManager._LeftPlayerNickname.text = nickname;
					break;
			}
		}

		public void DisarrayCards()
		{
			// All cards are detached first so that reparenting them one by one rebuilds the deck's
			// child order from empty.
			List<RectTransform> cards = deck.Cast<RectTransform>().ToList();
			for (int i = 0; i < cards.Count; i++) cards[i].SetParent(cards[i].root);

			// n is captured because cards shrinks on each pass; Random.Range with int bounds
			// excludes the upper bound, so every pick is a valid index.
			for (int i = 0, n = cards.Count; i < n; i++)
			{
				RectTransform card = cards[UnityEngine.Random.Range(0, cards.Count)];
				card.SetParent(deck);
				cards.Remove(card);
			}

			// The resulting child order is sent to the other clients.
			Net.View.instance.SendDeck(deck);
		}

		/// <summary>
		/// Rebuilds the deck in the order of the given card names: with order = {B, A}, card B is
		/// reparented first and becomes child 0, then A. A found card leaves the search list and
		/// the inner loop breaks, so each name takes at most one card.
		/// </summary>
		public void ArrayCards(object[] order, bool reordered = false)
		{
			List<RectTransform> cards = deck.Cast<RectTransform>().ToList();
			for (int i = 0; i < cards.Count; i++) cards[i].SetParent(cards[i].root);

			for (int i = 0; i < order.Length; i++)
			{
				for (int j = 0; j < cards.Count; j++)
				{
					if (cards[j].gameObject.name == (string)order[i])
					{
						cards[j].SetParent(deck);
						cards.Remove(cards[j]);
						break;
					}
				}
			}

			if (!reordered) Net.View.instance.SendDeckReady();
			else Net.View.instance.SendReorderedDeckReady();
		}

		/// <summary>
		/// Finds the local player's index i in the shared nickname list and deals seven cards to
		/// each seat, starting each deal only from the previous one's callback because deals run as
		/// coroutines. The starting seat rotates with i: for i = 1 the left seat is dealt first,
		/// then main, right and top. Only the main hand is dealt face up. SendHandReady follows the
		/// fourth deal, after 28 cards.
		/// </summary>
		public void Deal()
		{
			for (int i = 0; i < Net.UIManager.nicknames.Count; i++)
			{
				if (Net.UIManager.nicknames[i] == Net.Connector.nickname)
				{
					switch (i)
					{
						case 0:
							DealToMainPlayerHand(7, true, () => 
							{
								DealToRightPlayerHand(7, false, () => 
								{
									DealToTopPlayerHand(7, false, () => 
									{
										DealToLeftPlayerHand(7, false, () => 
										{
											Net.View.instance.SendHandReady();
										});
									});
								});
							});
							break;
						case 1:
							DealToLeftPlayerHand(7, false, () => 
							{
								DealToMainPlayerHand(7, true, () => 
								{
									DealToRightPlayerHand(7, false, () => 
									{
										DealToTopPlayerHand(7, false, () => 
										{
											Net.View.instance.SendHandReady();
										});
									});
								});
							});
							break;
						case 2:
							DealToTopPlayerHand(7, false, () => 
							{
								DealToLeftPlayerHand(7, false, () => 
								{
									DealToMainPlayerHand(7, true, () => 
									{
										DealToRightPlayerHand(7, false, () => 
										{
											Net.View.instance.SendHandReady();
										});
									});
								});
							});
							break;
						case 3:
							DealToRightPlayerHand(7, false, () => 
							{
								DealToTopPlayerHand(7, false, () => 
								{
									DealToLeftPlayerHand(7, false, () => 
									{
										DealToMainPlayerHand(7, true, () => 
										{
											Net.View.instance.SendHandReady();
										});
									});
								});
							});
							break;
					}
				}
			}
		}

		/// <summary>
		/// If the deck holds fewer than n cards, the deal is put off until the refill is acknowledged, which is the
		/// ViewWaiter with 3. Only the nicknames[0] client rebuilds and sends the deck, so the deck
		/// is shuffled once. The other three deal methods follow the same rule.
		/// </summary>
		public void DealToMainPlayerHand(int n, bool flip, System.Action output = null)
		{
			if (deck.childCount >= n) StartCoroutine(DealCoroutine(mainPlayerHand, n, flip, output));
			else
			{
				Net.View.instance.viewWaiter = new ViewWaiter(3, () => StartCoroutine(DealCoroutine(mainPlayerHand, n, flip, output)));
				if (Net.UIManager.nicknames[0] == Net.Connector.nickname) AddFieldCardsToDeck(() => Net.View.instance.SendReorderedDeck(deck));
			}
		}

		public void DealToRightPlayerHand(int n, bool flip, System.Action output = null)
		{
			if (deck.childCount >= n) StartCoroutine(DealCoroutine(rightPlayerHand, n, flip, output));
			else
			{
				Net.View.instance.viewWaiter = new ViewWaiter(3, () => StartCoroutine(DealCoroutine(rightPlayerHand, n, flip, output)));
				if (Net.UIManager.nicknames[0] == Net.Connector.nickname) AddFieldCardsToDeck(() => Net.View.instance.SendReorderedDeck(deck));
			}
		}

		public void DealToTopPlayerHand(int n, bool flip, System.Action output = null)
		{
			if (deck.childCount >= n) StartCoroutine(DealCoroutine(topPlayerHand, n, flip, output));
			else
			{
				Net.View.instance.viewWaiter = new ViewWaiter(3, () => StartCoroutine(DealCoroutine(topPlayerHand, n, flip, output)));
				if (Net.UIManager.nicknames[0] == Net.Connector.nickname) AddFieldCardsToDeck(() => Net.View.instance.SendReorderedDeck(deck));
			}
		}

		public void DealToLeftPlayerHand(int n, bool flip, System.Action output = null)
		{
			if (deck.childCount >= n) StartCoroutine(DealCoroutine(leftPlayerHand, n, flip, output));
			else
			{
				Net.View.instance.viewWaiter = new ViewWaiter(3, () => StartCoroutine(DealCoroutine(leftPlayerHand, n, flip, output)));
				if (Net.UIManager.nicknames[0] == Net.Connector.nickname) AddFieldCardsToDeck(() => Net.View.instance.SendReorderedDeck(deck));
			}
		}

		/// <summary>
		/// Moves n cards one at a time from the deck into hand, waiting hand._GetCardTime between
		/// cards, then invokes output. Child 0 is read on each pass because the previous card was
		/// reparented to the root and left the deck. Callers start this only when deck.childCount
		/// &gt;= n, so each pass finds a card.
		/// </summary>
		IEnumerator DealCoroutine(Hand hand, int n, bool flip, System.Action output = null)
		{
			for (int i = 0; i < n; i++)
			{
				Card card = deck.GetChild(0).gameObject.GetComponent<Card>();
				card._Rect.SetParent(card._Rect.root);
				hand.AddCard(card, null, flip, true);
				yield return new WaitForSeconds(hand._GetCardTime);
			}

			output?.Invoke();
		}

		void AddFieldCardsToDeck(System.Action output)
		{
			StartCoroutine(AddFieldCardsToDeckCoroutine(output));
		}

		/// <summary>
		/// Moves every field card except the top one, the last child, back into the deck. The count is captured first, and child 0 is
		/// taken each time because reparenting shrinks the field.
		/// </summary>
		IEnumerator AddFieldCardsToDeckCoroutine(System.Action output)
		{
			int fieldCards = field.childCount - 1;
			for (int i = 0; i < fieldCards; i++)
			{
				Card card = field.GetChild(0).gameObject.GetComponent<Card>();
				card._Rect.SetParent(deck);
				// Each tween lasts 0.025 s, matching the wait below, so the cards fly into the
				// deck one after another.
				card.LocalMove(Vector3.zero, 0.025f);
				card.LocalRotate(new Vector3(45f, 180f, 0f), 0.025f);
				card.LocalScale(Vector3.one, 0.025f);
				yield return new WaitForSeconds(0.025f);
				// Wild cards (changeColor and plussFour) go back black, and the first active child
				// object under the card is hidden.
				if (card is SpecialCard)
				{
					if ((card as SpecialCard).special == SpecialCard.Special.changeColor || (card as SpecialCard).special == SpecialCard.Special.plussFour)
					{
						card.color = Card.Color.black;
						for (int j = 0; j < card._Rect.childCount; j++)
						{
							GameObject go = card._Rect.GetChild(j).gameObject;
							if (go.activeSelf)
							{
								go.SetActive(false);
								break;
							}
						}
					}
				}
				// Cards sit in the deck inactive until they are dealt or drawn.
				card.gameObject.SetActive(false);
			}

			// DisarrayCards shuffles and sends the refilled deck before output runs; in the deal
			// methods output then sends it again through SendReorderedDeck.
			DisarrayCards();

			output();
		}

		/// <summary>
		/// Takes the first NumericCard from the deck's child order to open the field and animates
		/// it there over 0.5 s.
		/// </summary>
		public IEnumerator SetTheFirstNumericCard()
		{
			Card card = null;
			for (int i = 0; i < deck.childCount; i++)
			{
				card = deck.GetChild(i).gameObject.GetComponent<Card>();
				if (card is NumericCard) break;
			}

			// The sibling index is sent before reparenting, while it still marks the card's place
			// in the deck.
			Net.View.instance.SendFirstNumericCard(card._Rect.GetSiblingIndex());

			// Passing true keeps the world position, so the animation starts from where the card
			// sat in the deck.
			card._Rect.SetParent(field, true);
			card._Rect.sizeDelta = new Vector2(308f, 512f);
			card.gameObject.SetActive(true);
			Vector3 initialLocalPosition = card._Rect.localPosition;
			Vector3 finalLocalPosition = Vector3.zero;
			Vector3 initialLocalEulerAngles = card._Rect.localEulerAngles;
			// The resting tilt is rolled locally, between -10 and 10 degrees.
			Vector3 finalLocalEulerAngles = new Vector3(0f, 0f, Random.Range(-10f, 10f));
			float t = Time.time;
			while (Time.time <= t + 0.5f)
			{
				// The fraction (Time.time - t) / 0.5 runs from 0 to 1: at 0.25 s in, the card is
				// halfway to the centre.
				card._Rect.localPosition = initialLocalPosition + (finalLocalPosition - initialLocalPosition) * ((Time.time - t) / 0.5f);
				card._Rect.localEulerAngles = initialLocalEulerAngles + (finalLocalEulerAngles - initialLocalEulerAngles) * ((Time.time - t) / 0.5f);
				yield return null;
			}
			// The last frame usually stops short of 1, so the end pose is set exactly.
			card._Rect.localPosition = finalLocalPosition;
			card._Rect.localEulerAngles = finalLocalEulerAngles;
		}

		/// <summary>
		/// Takes the opening card by a given sibling index, plays the same 0.5 s move, and
		/// acknowledges with SendFirstNumericCardReady once it lands.
		/// </summary>
		public IEnumerator SetTheFirstNumericCard(int siblingIndex)
		{
			Card card = deck.GetChild(siblingIndex).gameObject.GetComponent<Card>();

			card._Rect.SetParent(field, true);
			card._Rect.sizeDelta = new Vector2(308f, 512f);
			card.gameObject.SetActive(true);
			Vector3 initialLocalPosition = card._Rect.localPosition;
			Vector3 finalLocalPosition = Vector3.zero;
			Vector3 initialLocalEulerAngles = card._Rect.localEulerAngles;
			Vector3 finalLocalEulerAngles = new Vector3(0f, 0f, Random.Range(-10f, 10f));
			float t = Time.time;
			while (Time.time <= t + 0.5f)
			{
				card._Rect.localPosition = initialLocalPosition + (finalLocalPosition - initialLocalPosition) * ((Time.time - t) / 0.5f);
				card._Rect.localEulerAngles = initialLocalEulerAngles + (finalLocalEulerAngles - initialLocalEulerAngles) * ((Time.time - t) / 0.5f);
				yield return null;
			}
			card._Rect.localPosition = finalLocalPosition;
			card._Rect.localEulerAngles = finalLocalEulerAngles;
			Net.View.instance.SendFirstNumericCardReady();
		}

		/// <summary>
		/// Random.Range(0, 4) yields 0 to 3; the value is sent before being applied locally.
		/// </summary>
		public void DecideTurn()
		{
			int random = Random.Range(0, 4);
			Net.View.instance.SendInitialTurn(random);
			DecideTurn(random);
		}

		/// <summary>
		/// The parameter shadows the inherited field, hence this.turn. When turn is 0 and the main
		/// hand has no playable card, the pass button is shown at once; gameState becomes
		/// unfinished last.
		/// </summary>
		public void DecideTurn(int turn)
		{
			this.turn = (Turn)turn;

			UIManager.ChangeTurn(turn);

			if (turn == 0 && !mainPlayerHand.CanPlay()) UIManager.passBtn.gameObject.SetActive(true);

			gameState = GameState.unfinished;
		}

		/// <summary>
		/// Only the right and top labels are checked; any other nickname, including the main
		/// player's, yields the left hand.
		/// </summary>
		public Hand GetHand(string nickname)
		{
			if (UIManager._RightPlayerNickname.text == nickname) return rightPlayerHand;
			else if (UIManager._TopPlayerNickname.text == nickname) return topPlayerHand;
			else return leftPlayerHand;
		}

		/// <summary>
		/// Reparents the card to the field keeping its world position, starts 0.5 s move, tilt and
		/// scale tweens, and grows sizeDelta to 308 x 512, the size the opening card gets, before
		/// invoking output.
		/// </summary>
		public IEnumerator PlayCard(Card card, System.Action output)
		{
			card._Rect.SetParent(field, true);
			card.LocalMove(Vector3.zero, 0.5f);
			card.LocalRotate(card._Rect.localEulerAngles, new Vector3(0f, 0f, Random.Range(-10f, 10f)), 0.5f);
			card.LocalScale(new Vector3(0.6666665f, 0.7272727f, 0.7272725f), 0.5f);
			Vector2 initialSizeDelta = card._Rect.sizeDelta;
			Vector2 finalSizeDelta = new Vector2(308f, 512f);
			float t = Time.time;
			while (Time.time <= t + 0.5f)
			{
				card._Rect.sizeDelta = initialSizeDelta + (finalSizeDelta - initialSizeDelta) * ((Time.time - t) / 0.5f);
				yield return null;
			}

			output();
		}

		/// <summary>
		/// Draws one face-down card for the named remote seat, then calls CanPlay; only the three
		/// remote seats are matched, with left as the fallback.
		/// </summary>
		public void Pass(string nickname)
		{
			if (UIManager._RightPlayerNickname.text == nickname) DealToRightPlayerHand(1, false, () => { CanPlay(); });
			else if (UIManager._TopPlayerNickname.text == nickname) DealToTopPlayerHand(1, false, () => { CanPlay(); });
			else DealToLeftPlayerHand(1, false, () => { CanPlay(); });
		}

		/// <summary>
		/// Draws two cards for the target seat, face up only for the main player, then calls
		/// AdvanceTurn(2). A target matching no label does nothing.
		/// </summary>
		public void PlussTwo(string target)
		{
			if (UIManager._MainPlayerNickName.text == target) DealToMainPlayerHand(2, true, () => { AdvanceTurn(2); });
			else if (UIManager._RightPlayerNickname.text == target) DealToRightPlayerHand(2, false, () => { AdvanceTurn(2); });
			else if (UIManager._TopPlayerNickname.text == target) DealToTopPlayerHand(2, false, () => { AdvanceTurn(2); });
			else if (UIManager._LeftPlayerNickname.text == target) DealToLeftPlayerHand(2, false, () => { AdvanceTurn(2); });
		}

		/// <summary>
		/// Draws four cards for the target, then sets the colour panel's turns to 2 and sends
		/// PlussFourReady; unlike OpenChooseColorPanel, this does not show the panel.
		/// </summary>
		public void PlussFour(string target)
		{
			if (UIManager._MainPlayerNickName.text == target) DealToMainPlayerHand(4, true, () => { chooseColorPanel.turns = 2; Net.View.instance.PlussFourReady(); });
			else if (UIManager._RightPlayerNickname.text == target) DealToRightPlayerHand(4, false, () => { chooseColorPanel.turns = 2; Net.View.instance.PlussFourReady(); });
			else if (UIManager._TopPlayerNickname.text == target) DealToTopPlayerHand(4, false, () => { chooseColorPanel.turns = 2; Net.View.instance.PlussFourReady(); });
			else if (UIManager._LeftPlayerNickname.text == target) DealToLeftPlayerHand(4, false, () => { chooseColorPanel.turns = 2; Net.View.instance.PlussFourReady(); });
		}
	}
}
