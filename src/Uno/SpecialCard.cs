/*
 * Defines the special cards and what each does when played, with all game state reached through
 * the shared Manager.instance. CanBePlayed compares this card with the last child of the field.
 * Play first runs base.Play and plays a sound, then branches on the card's special kind and on how
 * many cards the current player holds. With one card the effect is deferred into ActiveUno's
 * callback, with zero cards the game stops, and with any other count the effect applies at once.
 * The effects flip Manager's sense, deal cards to the next seat or set a colour, and they end by
 * calling NextTurn, often inside a Deal or colour-panel callback so the turn moves only after that
 * step completes.
 */
using UnityEngine;
using Attributes;
namespace Uno {
	/// <summary>
	/// A card whose behaviour comes from its special kind rather than a number; it overrides Card's
	/// play check and play action.
	/// </summary>
	public class SpecialCard : Card {
		[Foldout("Information")]
		public Special special;
		[Foldout("Components")]
		[SerializeField] private RectTransform rect;
		public override RectTransform _rect {
			get => rect;
		}
		[ContextMenu("Set Rect")]
		public void SetRect () {
			rect = GetComponent<RectTransform>();
		}
		public enum Special {
			plussTwo, // + 2
			changeSense, // cambiar sentido
			LostTurn, // pierde un turno
			changeColor, // cambiar color
			plussFour // + 4
		}

		public override bool CanBePlayed () {
			// Only these three kinds are restricted; changeColor and plussFour fall to the else
			// branch and can always be played.
			if(special == Special.changeSense || special == Special.LostTurn || special == Special.plussTwo) {
				// The top card is the field's last child, so the field must hold at least one
				// card; with none the index would be -1.
				Card cardOnField = Manager.instance._field.GetChild(Manager.instance._field.childCount - 1).gameObject.GetComponent<Card>();
				// A numeric top card accepts this card only on a colour match, for example a red
				// plussTwo on a red number card.
				if(cardOnField is NumericCard) {
					return color == cardOnField.color;
				} else {
					// Against a non-numeric top card, matching either the colour or the special
					// kind allows the play, for example a blue plussTwo on a red plussTwo; the
					// cast expects that top card to be a SpecialCard.
					return color == cardOnField.color || special == ((SpecialCard)cardOnField).special;
				}
			} else {
				return true;
			}
		}

		/// <summary>
		/// The color argument hides the inherited field, so this.color is written wherever the
		/// card's own colour changes. The argument is read only by the colour branches for seats
		/// other than the bottom player, which use color.Value and so need a non-null value there.
		/// </summary>
		public override void Play (int? color = null) {
			// base.Play runs before any effect, so the hand counts tested below are the ones in
			// place after it returns.
			base.Play();
			switch (special) {
				case Special.changeSense:
					FModHandler.Play("event:/MiniGameUno/BadCard");
					// The view is told about the card here only when the bottom player is the one
					// playing; changeColor and plussFour skip this step and send the card with its
					// chosen colour after the panel confirms.
					if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
						Manager.instance._view.PlayCard(id);
					}

					// Three-way split used by every kind: with one card the effect waits until
					// ActiveUno calls back, with zero cards the game ends, and otherwise the
					// effect applies at once.
					if (Manager.instance._currentPlayer._hand.Count == 1) {
						Manager.instance._currentPlayer.ActiveUno(()=> {
							// Toggles between the two Sense values, so right becomes left and left
							// becomes right; the target-seat calculations below add 1 for right
							// and -1 for left, so they then step the other way.
							Manager.instance._sense = Manager.instance._sense == Manager.Sense.right ? Manager.Sense.left : Manager.Sense.right;
							Manager.instance.NextTurn(1);
						});
					} else if(Manager.instance._currentPlayer._hand.Count == 0) {
						// Ending branch: _isRunning is cleared before GameOver, which receives
						// true when the bottom player was the one playing.
						Manager.instance._isRunning = false;
						Manager.instance.GameOver(Manager.instance._bottomPlayer.position == Manager.instance._turn);
					} else {
						Manager.instance._sense = Manager.instance._sense == Manager.Sense.right ? Manager.Sense.left : Manager.Sense.right;
						Manager.instance.NextTurn(1);
					}
					break;
				// Same shape as changeSense but with no sense change; the turn advances with
				// NextTurn(2) instead of NextTurn(1).
				case Special.LostTurn:
					FModHandler.Play("event:/MiniGameUno/BadCard");
					if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
						Manager.instance._view.PlayCard(id);
					}
					if (Manager.instance._currentPlayer._hand.Count == 1) {
						Manager.instance._currentPlayer.ActiveUno(() => {
							Manager.instance.NextTurn(2);
						});
					} else if(Manager.instance._currentPlayer._hand.Count == 0) { Manager.instance._isRunning = false; Manager.instance.GameOver(Manager.instance._bottomPlayer.position == Manager.instance._turn);
					} else {
						Manager.instance.NextTurn(2);
					}
					break;
				// Deals two cards to the seat after the current turn, then calls NextTurn(2) from
				// Deal's callback.
				case Special.plussTwo:
					FModHandler.Play("event:/MiniGameUno/Mas2");
					if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
						Manager.instance._view.PlayCard(id);
					}
					// With one card left the whole deal is deferred into ActiveUno's callback,
					// which repeats the immediate branch further down.
					if (Manager.instance._currentPlayer._hand.Count == 1) {
						Manager.instance._currentPlayer.ActiveUno(()=> {
							// This is the seat after the current turn in the current direction,
							// wrapped to 0..3. For example, turn 3 going right gives 4, which
							// wraps to 0, and turn 0 going left gives -1, which wraps to 3. It
							// assumes Player.Position values are 0..3.
							int _position = (int)Manager.instance._turn + (Manager.instance._sense == Manager.Sense.right ? 1 : -1);
							if (_position > 3)
								_position = 0;
							else if (_position < 0)
								_position = 3;
							// The seats are checked in the order bottom, right, top; left is the
							// fallback when none of the first three sits at the computed position.
							if(Manager.instance._bottomPlayer.position == (Player.Position)_position) {
								// The target's uno state is cleared before cards are dealt to it,
								// since it is about to hold more than one card.
								if (Manager.instance._bottomPlayer.IsInUno())
									Manager.instance._bottomPlayer.DeactiveUno();
								// The flag passed to Deal is true only for the bottom player's
								// hand. NextTurn sits in Deal's callback, so the turn changes only
								// once dealing has finished.
								Manager.instance.Deal(Manager.instance._bottomPlayer._hand, 2, true, () => {
									Manager.instance.NextTurn(2);
								});
							} else if(Manager.instance._rightPlayer.position == (Player.Position)_position) {
								if (Manager.instance._rightPlayer.IsInUno())
									Manager.instance._rightPlayer.DeactiveUno();
								Manager.instance.Deal(Manager.instance._rightPlayer._hand, 2, false, () => {
									Manager.instance.NextTurn(2);
								});
							} else if(Manager.instance._topPlayer.position == (Player.Position)_position) {
								if (Manager.instance._topPlayer.IsInUno())
									Manager.instance._topPlayer.DeactiveUno();
								Manager.instance.Deal(Manager.instance._topPlayer._hand, 2, false, () => {
									Manager.instance.NextTurn(2);
								});
							} else {
								// Left seat reached by elimination, so any position not held by
								// bottom, right or top lands here.
								if (Manager.instance._leftPlayer.IsInUno())
									Manager.instance._leftPlayer.DeactiveUno();
								Manager.instance.Deal(Manager.instance._leftPlayer._hand, 2, false, () => {
									Manager.instance.NextTurn(2);
								});
							}
						});
					} else if(Manager.instance._currentPlayer._hand.Count == 0) { Manager.instance._isRunning = false; Manager.instance.GameOver(Manager.instance._bottomPlayer.position == Manager.instance._turn);
					} else {
						// Same seat computation as in the one-card callback, run at once because
						// no ActiveUno step is pending. For example, turn 1 with sense right
						// targets seat 2.
						int _position = (int)Manager.instance._turn + (Manager.instance._sense == Manager.Sense.right ? 1 : -1);
						if (_position > 3)
							_position = 0;
						else if (_position < 0)
							_position = 3;
						if(Manager.instance._bottomPlayer.position == (Player.Position)_position) {
							if (Manager.instance._bottomPlayer.IsInUno())
								Manager.instance._bottomPlayer.DeactiveUno();
							Manager.instance.Deal(Manager.instance._bottomPlayer._hand, 2, true, () => {
								Manager.instance.NextTurn(2);
							});
						} else if(Manager.instance._rightPlayer.position == (Player.Position)_position) {
							if (Manager.instance._rightPlayer.IsInUno())
								Manager.instance._rightPlayer.DeactiveUno();
							Manager.instance.Deal(Manager.instance._rightPlayer._hand, 2, false, () => {
								Manager.instance.NextTurn(2);
							});
						} else if(Manager.instance._topPlayer.position == (Player.Position)_position) {
							if (Manager.instance._topPlayer.IsInUno())
								Manager.instance._topPlayer.DeactiveUno();
							Manager.instance.Deal(Manager.instance._topPlayer._hand, 2, false, () => {
								Manager.instance.NextTurn(2);
							});
						} else {
							if (Manager.instance._leftPlayer.IsInUno())
								Manager.instance._leftPlayer.DeactiveUno();
							Manager.instance.Deal(Manager.instance._leftPlayer._hand, 2, false, () => {
								Manager.instance.NextTurn(2);
							});
						}
					}
					break;
				// Unlike the three kinds above, nothing is sent to the view before branching; for
				// the bottom player the view learns of the card only through the panel's
				// confirmation.
				case Special.changeColor:
					FModHandler.Play("event:/MiniGameUno/GoodCard");
					// One card left: the colour choice is deferred into ActiveUno's callback.
					if(Manager.instance._currentPlayer._hand.Count == 1) {
						Manager.instance._currentPlayer.ActiveUno(()=> {
							// The bottom player picks with the panel. Assigning onConfirm replaces
							// any earlier handler, and the turn does not move until that handler
							// fires.
							if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
								Manager.instance._chooseColorPanel.gameObject.SetActive(true);
								Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
									Manager.instance._view.PlayCard(id, comfirmedColor);
									Manager.instance.NextTurn(1);
								};
							} else {
								// Other seats pass the colour as an index: 0 red, 1 blue, 2
								// purple, 3 yellow. Any other value leaves this.color unchanged.
								switch (color) {
									case 0:
										this.color = Color.red;
										break;
									case 1: 
										this.color = Color.blue;
										break;
									case 2: 
										this.color = Color.purple;
										break;
									case 3:
										this.color = Color.yellow;
										break;
								}
								// The same index picks which child of rect is activated; for
								// example, color 2 sets purple and activates child 2.
								rect.GetChild(color.Value).gameObject.SetActive(true);
								Manager.instance.NextTurn(1);
							}
						});
						// Returning here ends Play just as the break below would, while the colour
						// choice happens later in the callback.
						return;
					} else if(Manager.instance._currentPlayer._hand.Count == 0) { Manager.instance._isRunning = false; Manager.instance.GameOver(Manager.instance._bottomPlayer.position == Manager.instance._turn);
					} else {
						// Same colour choice as in the callback, run at once.
						if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
							Manager.instance._chooseColorPanel.gameObject.SetActive(true);
							Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
								Manager.instance._view.PlayCard(id, comfirmedColor);
								Manager.instance.NextTurn(1);
							};
						} else {
							// Same index-to-colour mapping as above; color must be non-null
							// because color.Value is read right after.
							switch (color) {
								case 0:
									this.color = Color.red;
									break;
								case 1: 
									this.color = Color.blue;
									break;
								case 2: 
									this.color = Color.purple;
									break;
								case 3:
									this.color = Color.yellow;
									break;
							}
							rect.GetChild(color.Value).gameObject.SetActive(true);
							Manager.instance.NextTurn(1);
						}
						
					}
					break;
				// Combines the two patterns above: deal four cards to the next seat, choose a
				// colour inside Deal's callback, then call NextTurn(2).
				case Special.plussFour:
					FModHandler.Play("event:/MiniGameUno/Mas4");
					// One card left: the deal, the colour choice and the turn change all wait for
					// ActiveUno's callback.
					if (Manager.instance._currentPlayer._hand.Count == 1) {
						Manager.instance._currentPlayer.ActiveUno(()=> {
							// Same wrap as for plussTwo; for example, with sense left and turn 2
							// the target is seat 1.
							int _position = (int)Manager.instance._turn + (Manager.instance._sense == Manager.Sense.right ? 1 : -1);
							if (_position > 3)
								_position = 0;
							else if (_position < 0)
								_position = 3;
							if(Manager.instance._bottomPlayer.position == (Player.Position)_position) {
								if (Manager.instance._bottomPlayer.IsInUno())
									Manager.instance._bottomPlayer.DeactiveUno();
								// Bottom-player target: it is dealt four cards with the flag set
								// to true, and the colour is chosen only after dealing.
								Manager.instance.Deal(Manager.instance._bottomPlayer._hand, 4, true, () => {
									// The chooser is decided by _turn as it stands when Deal's
									// callback runs; the bottom player gets the panel, and other
									// seats use the color argument.
									if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
										Manager.instance._chooseColorPanel.gameObject.SetActive(true);
										Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
											Manager.instance._view.PlayCard(id, comfirmedColor);
											Manager.instance.NextTurn(2);
										};
									} else {
										switch (color) {
											case 0:
												this.color = Color.red;
												break;
											case 1: 
												this.color = Color.blue;
												break;
											case 2: 
												this.color = Color.purple;
												break;
											case 3:
												this.color = Color.yellow;
												break;
										}
										// Activates the child of rect at the colour index before
										// the turn moves on by NextTurn(2).
										rect.GetChild(color.Value).gameObject.SetActive(true);
										Manager.instance.NextTurn(2);
									}
								});
							} else if(Manager.instance._rightPlayer.position == (Player.Position)_position) {
								// Right-seat target: uno state is cleared and four cards are dealt
								// with the flag set to false.
								if (Manager.instance._rightPlayer.IsInUno())
									Manager.instance._rightPlayer.DeactiveUno();
								Manager.instance.Deal(Manager.instance._rightPlayer._hand, 4, false, () => {
										if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
											Manager.instance._chooseColorPanel.gameObject.SetActive(true);
											Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
												Manager.instance._view.PlayCard(id, comfirmedColor);
												Manager.instance.NextTurn(2);
											};
										} else {
											switch (color) {
												case 0:
													this.color = Color.red;
													break;
												case 1: 
													this.color = Color.blue;
													break;
												case 2: 
													this.color = Color.purple;
													break;
												case 3:
													this.color = Color.yellow;
													break;
											}
											rect.GetChild(color.Value).gameObject.SetActive(true);
											Manager.instance.NextTurn(2);
										}
									});
							} else if(Manager.instance._topPlayer.position == (Player.Position)_position) {
								// Top-seat target, handled the same way as the right seat.
								if (Manager.instance._topPlayer.IsInUno())
									Manager.instance._topPlayer.DeactiveUno();
								Manager.instance.Deal(Manager.instance._topPlayer._hand, 4, false, () => {
									if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
										Manager.instance._chooseColorPanel.gameObject.SetActive(true);
										Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
											Manager.instance._view.PlayCard(id, comfirmedColor);
											Manager.instance.NextTurn(2);
										};
									} else {
										switch (color) {
											case 0:
												this.color = Color.red;
												break;
											case 1: 
												this.color = Color.blue;
												break;
											case 2: 
												this.color = Color.purple;
												break;
											case 3:
												this.color = Color.yellow;
												break;
										}
										rect.GetChild(color.Value).gameObject.SetActive(true);
										Manager.instance.NextTurn(2);
									}
								});
							} else {
								// Left seat by elimination, with the same deal-then-choose
								// sequence.
								if (Manager.instance._leftPlayer.IsInUno())
									Manager.instance._leftPlayer.DeactiveUno();
								Manager.instance.Deal(Manager.instance._leftPlayer._hand, 4, false, () => {
									if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
										Manager.instance._chooseColorPanel.gameObject.SetActive(true);
										Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
											Manager.instance._view.PlayCard(id, comfirmedColor);
											Manager.instance.NextTurn(2);
										};
									} else {
										switch (color) {
											case 0:
												this.color = Color.red;
												break;
											case 1: 
												this.color = Color.blue;
												break;
											case 2: 
												this.color = Color.purple;
												break;
											case 3:
												this.color = Color.yellow;
												break;
										}
										rect.GetChild(color.Value).gameObject.SetActive(true);
										Manager.instance.NextTurn(2);
									}
								});
							}
						});
					} else if(Manager.instance._currentPlayer._hand.Count == 0) { Manager.instance._isRunning = false; Manager.instance.GameOver(Manager.instance._bottomPlayer.position == Manager.instance._turn);
					} else {
						// Immediate version of the seat computation for plussFour, used when the
						// player holds more than one card.
						int _position = (int)Manager.instance._turn + (Manager.instance._sense == Manager.Sense.right ? 1 : -1);
						if (_position > 3)
							_position = 0;
						else if (_position < 0)
							_position = 3;
						// Same bottom, right, top, left order as the deferred branch, so both
						// paths pick the same target for the same turn and sense.
						if(Manager.instance._bottomPlayer.position == (Player.Position)_position) {
							if (Manager.instance._bottomPlayer.IsInUno())
								Manager.instance._bottomPlayer.DeactiveUno();
							// Dealing comes first and the colour choice second, so when the bottom
							// player chooses, the four cards are already dealt.
							Manager.instance.Deal(Manager.instance._bottomPlayer._hand, 4, true, () => {
								if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
									Manager.instance._chooseColorPanel.gameObject.SetActive(true);
									Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
										Manager.instance._view.PlayCard(id, comfirmedColor);
										Manager.instance.NextTurn(2);
									};
								} else {
									switch (color) {
										case 0:
											this.color = Color.red;
											break;
										case 1: 
											this.color = Color.blue;
											break;
										case 2: 
											this.color = Color.purple;
											break;
										case 3:
											this.color = Color.yellow;
											break;
									}
									rect.GetChild(color.Value).gameObject.SetActive(true);
									Manager.instance.NextTurn(2);
								}
							});
						} else if(Manager.instance._rightPlayer.position == (Player.Position)_position) {
							if (Manager.instance._rightPlayer.IsInUno())
								Manager.instance._rightPlayer.DeactiveUno();
							// Callback for the right seat: the colour is chosen by panel or by
							// index, then NextTurn(2).
							Manager.instance.Deal(Manager.instance._rightPlayer._hand, 4, false, () => {
									if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
										Manager.instance._chooseColorPanel.gameObject.SetActive(true);
										Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
											Manager.instance._view.PlayCard(id, comfirmedColor);
											Manager.instance.NextTurn(2);
										};
									} else {
										switch (color) {
											case 0:
												this.color = Color.red;
												break;
											case 1: 
												this.color = Color.blue;
												break;
											case 2: 
												this.color = Color.purple;
												break;
											case 3:
												this.color = Color.yellow;
												break;
										}
										rect.GetChild(color.Value).gameObject.SetActive(true);
										Manager.instance.NextTurn(2);
									}
								});
						} else if(Manager.instance._topPlayer.position == (Player.Position)_position) {
							if (Manager.instance._topPlayer.IsInUno())
								Manager.instance._topPlayer.DeactiveUno();
							Manager.instance.Deal(Manager.instance._topPlayer._hand, 4, false, () => {
								if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
									Manager.instance._chooseColorPanel.gameObject.SetActive(true);
									Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
										Manager.instance._view.PlayCard(id, comfirmedColor);
										Manager.instance.NextTurn(2);
									};
								} else {
									switch (color) {
										case 0:
											this.color = Color.red;
											break;
										case 1: 
											this.color = Color.blue;
											break;
										case 2: 
											this.color = Color.purple;
											break;
										case 3:
											this.color = Color.yellow;
											break;
									}
									rect.GetChild(color.Value).gameObject.SetActive(true);
									Manager.instance.NextTurn(2);
								}
							});
						} else {
							if (Manager.instance._leftPlayer.IsInUno())
								Manager.instance._leftPlayer.DeactiveUno();
							// Left-seat target by elimination; the callback ends in NextTurn(2)
							// after the colour is set.
							Manager.instance.Deal(Manager.instance._leftPlayer._hand, 4, false, () => {
								if (Manager.instance._bottomPlayer.position == Manager.instance._turn) {
									Manager.instance._chooseColorPanel.gameObject.SetActive(true);
									Manager.instance._chooseColorPanel.onConfirm = (comfirmedColor) => {
										Manager.instance._view.PlayCard(id, comfirmedColor);
										Manager.instance.NextTurn(2);
									};
								} else {
									switch (color) {
										case 0:
											this.color = Color.red;
											break;
										case 1: 
											this.color = Color.blue;
											break;
										case 2: 
											this.color = Color.purple;
											break;
										case 3:
											this.color = Color.yellow;
											break;
									}
									rect.GetChild(color.Value).gameObject.SetActive(true);
									Manager.instance.NextTurn(2);
								}
							});
						}
					}
					break;
			}
		}
	}
}
