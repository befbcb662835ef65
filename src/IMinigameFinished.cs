/*
 * Contract exposing one settable Action callback, OnGameFinished, through a get and set property.
 */
using System;

public interface IMinigameFinished {
    Action OnGameFinished { get; set; }
}
