/*
 * Defines the action cards and their play rule: a black card is always accepted, while a coloured
 * one needs the top field card's colour or, if that card is not a NumericCard, the same special.
 * An accepted card runs base.Play and then its effect: reversing sense, advancing turns, opening
 * the colour panel or making the next seat draw two or four. Offline, OfflineManager deals the
 * draw itself; online, only the main player's turn sends the draw to Net.View with the victim's
 * nickname. A rejected card returns to the hand at its old index.
 */
using UnityEngine;
using Attributes;

namespace TalleRa
{
	public class SpecialCard : Card
	{
		public enum Special { plussTwo, changeSense, LostTurn, changeColor, plussFour };

		/// <summary>
		/// new Special() is the enum's zero value, plussTwo.
		/// </summary>
		public Special special = new Special();

		[Title("Components")]
		[SerializeField] private RectTransform rect;
		public override RectTransform _Rect => rect;

		/// <summary>
		/// Caches the RectTransform that _Rect returns; until this runs or the field is set in the
		/// inspector, _Rect is null.
		/// </summary>
		[ContextMenu("Set Rect")] public void SetRect() => rect = GetComponent<RectTransform>();

		public override void Play(Hand hand, int siblingIndex, string id)
		{
			// The game state drops to unready before any check; the rejection branch restores
			// unfinished.
			Manager.instance._GameState = Manager.GameState.unready;
			if (color == Color.black)
			{
				base.Play(hand, siblingIndex, id);

				switch (special)
				{
					case Special.changeColor:
						FModHandler.Play("event:/MiniGameUno/GoodCard");
						OfflineManager offlineManager = Manager._Instance<OfflineManager>();
						// Offline is tried first; without an OfflineManager the OnlineManager
						// opens the panel, with 1 as the turns count.
						if (offlineManager != null) offlineManager.OpenChooseColorPanel(1);
						else Manager._Instance<OnlineManager>().OpenChooseColorPanel(1);
						break;
					case Special.plussFour:
						FModHandler.Play("event:/MiniGameUno/Mas4");
						// The drawing seat is the next one in the current sense: with Sense.right
						// the order is main, right, top, left, so from main it is right; with
						// Sense.left it runs the other way.
						switch (Manager.instance._Turn)
						{
							case Manager.Turn.mainPlayer:
								offlineManager = Manager._Instance<OfflineManager>();
								if (Manager.instance._Sense == Manager.Sense.right)
								{
									// Offline, four cards are dealt and only then does the colour
									// panel open with 2 turns; online, the draw is sent as
									// PlussFour with the neighbour's nickname.
									if (offlineManager != null) offlineManager.DealToRightPlayerHand(4, false, () => { offlineManager.OpenChooseColorPanel(2); });
									else Net.View.instance.PlussFour(Manager.instance.GetPlayerNickname(Manager.Turn.rightPlayer));
								}
								else
								{
									if (offlineManager != null) offlineManager.DealToLeftPlayerHand(4, false, () => { offlineManager.OpenChooseColorPanel(2); });
									else Net.View.instance.PlussFour(Manager.instance.GetPlayerNickname(Manager.Turn.leftPlayer));
								}
								break;
							// For the three remote seats only the offline branch acts.
							case Manager.Turn.rightPlayer:
								offlineManager = Manager._Instance<OfflineManager>();
								if (Manager.instance._Sense == Manager.Sense.right)
								{
									if (offlineManager != null) offlineManager.DealToTopPlayerHand(4, false, () => { offlineManager.OpenChooseColorPanel(2); });
								}
								else
								{
									if (offlineManager != null) offlineManager.DealToMainPlayerHand(4, true, () => { offlineManager.OpenChooseColorPanel(2); });
								}
								break;
							case Manager.Turn.topPlayer:
								offlineManager = Manager._Instance<OfflineManager>();
								if (Manager.instance._Sense == Manager.Sense.right)
								{
									if (offlineManager != null) offlineManager.DealToLeftPlayerHand(4, false, () => { offlineManager.OpenChooseColorPanel(2); });
								}
								else
								{
									if (offlineManager != null) offlineManager.DealToRightPlayerHand(4, false, () => { offlineManager.OpenChooseColorPanel(2); });
								}
								break;
							case Manager.Turn.leftPlayer:
								offlineManager = Manager._Instance<OfflineManager>();
								if (Manager.instance._Sense == Manager.Sense.right)
								{
									if (offlineManager != null) offlineManager.DealToMainPlayerHand(4, true, () => { offlineManager.OpenChooseColorPanel(2); });
								}
								else
								{
									if (offlineManager != null) offlineManager.DealToTopPlayerHand(4, false, () => { offlineManager.OpenChooseColorPanel(2); });
								}
								break;
						}
						break;
				}
			}
			else
			{
				Card lastFieldCard = Manager.instance._Field.GetChild(Manager.instance._Field.childCount - 1).gameObject.GetComponent<Card>();
				// A coloured card is legal on a matching colour, or on a non-numeric top card with
				// the same special: a red LostTurn on a blue LostTurn passes.
				if (color == lastFieldCard.color || (!(lastFieldCard is NumericCard) && special == (lastFieldCard as SpecialCard).special))
				{
					base.Play(hand, siblingIndex, id);
					switch (special)
					{
						case Special.changeSense:
							FModHandler.Play("event:/MiniGameUno/BadCard");
							// The sense is flipped before AdvanceTurn(1) runs.
							if (Manager.instance._Sense == Manager.Sense.right) Manager.instance._Sense = Manager.Sense.left;
							else Manager.instance._Sense = Manager.Sense.right;
							Manager.instance.AdvanceTurn(1);
							break;
						case Special.LostTurn:
							FModHandler.Play("event:/MiniGameUno/BadCard");
							Manager.instance.AdvanceTurn(2);
							break;
						case Special.plussTwo:
							FModHandler.Play("event:/MiniGameUno/Mas2");
							// Picks the drawing seat as for plussFour, but deals two cards and
							// then calls AdvanceTurn(2) instead of opening the colour panel.
							switch (Manager.instance._Turn)
							{
								case Manager.Turn.mainPlayer:
									OfflineManager offlineManager = Manager._Instance<OfflineManager>();
									if (Manager.instance._Sense == Manager.Sense.right)
									{
										if (offlineManager != null) offlineManager.DealToRightPlayerHand(2, false, () => { offlineManager.AdvanceTurn(2); });
										else Net.View.instance.PlussTwo(Manager.instance.GetPlayerNickname(Manager.Turn.rightPlayer));
									}
									else
									{
										if (offlineManager != null) offlineManager.DealToLeftPlayerHand(2, false, () => { offlineManager.AdvanceTurn(2); });
										else Net.View.instance.PlussTwo(Manager.instance.GetPlayerNickname(Manager.Turn.leftPlayer));
									}
									break;
								case Manager.Turn.rightPlayer:
									offlineManager = Manager._Instance<OfflineManager>();
									if (Manager.instance._Sense == Manager.Sense.right)
									{
										if (offlineManager != null) offlineManager.DealToTopPlayerHand(2, false, () => { offlineManager.AdvanceTurn(2); });
									}
									else
									{
										if (offlineManager != null) offlineManager.DealToMainPlayerHand(2, true, () => { offlineManager.AdvanceTurn(2); });
									}
									break;
								case Manager.Turn.topPlayer:
									offlineManager = Manager._Instance<OfflineManager>();
									if (Manager.instance._Sense == Manager.Sense.right)
									{
										if (offlineManager != null) offlineManager.DealToLeftPlayerHand(2, false, () => { offlineManager.AdvanceTurn(2); });
									}
									else
									{
										if (offlineManager != null) offlineManager.DealToRightPlayerHand(2, false, () => { offlineManager.AdvanceTurn(2); });
									}
									break;
								case Manager.Turn.leftPlayer:
									offlineManager = Manager._Instance<OfflineManager>();
									if (Manager.instance._Sense == Manager.Sense.right)
									{
										if (offlineManager != null) offlineManager.DealToMainPlayerHand(2, true, () => { offlineManager.AdvanceTurn(2); });
									}
									else
									{
										if (offlineManager != null) offlineManager.DealToTopPlayerHand(2, false, () => { offlineManager.AdvanceTurn(2); });
									}
									break;
							}
							break;
					}
				}
				else
				{
					// The rejected card goes back to its old index in the hand, and the state
					// returns to unfinished so the player can act again.
					hand.AddCard(this, siblingIndex, true, true, 0.1f);
					Manager.instance._GameState = Manager.GameState.unfinished;
				}
			}
		}
	}
}
