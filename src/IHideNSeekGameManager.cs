/*
 * Contract for a hide-and-seek manager with a settable HSGameData, parameterless events, countdown
 * events that carry one int and a clock event that carries two. Its methods cover spawning,
 * locking, capturing and releasing players, reporting catches, updating the clock, two SelectMap
 * overloads, filling hiding spots, and starting, winning or losing the game.
 */
using UnityEngine;
using System;

public interface IHideNSeekGameManager
{
    HSGameData _Data { get; set; }
    event Action OnHidingChose;
    event Action OnSeekerChoose;
    event Action OnCaptured;
    event Action OnReleased;
    event Action OnWin;
    event Action OnLost;
    event Action<int> OnSeekerCountdownStarted;
    event Action<int> OnHiderCountdownStarted;
    event Action<int, int> OnClockUpdate;

    void SpawnSeekerPlayer();
    void SpawnHidingPlayer();
    void LockPlayer();
    void UnlockPlayer();
    void CapturePlayer();

    void ReleasePlayer(string playerName);
    void ReportCatched(string playerName);
    void UpdateClock(int minutes, int seconds);

    int SelectMap();
    void SelectMap(int index);
    void FillHidingSpots();

    void StartGame();
    void WinGame();
    void LoseGame();
}
