/*
 * UI contract with setup and initialize calls, three UpdateCoins overloads, a tally update, an
 * end-game call and a read-only first-move flag.
 */
using System;

public interface IMinigameLocalUI
{
        void SetUp();
        void Initialize();
        void UpdateCoins();
        void UpdateCoins(int coins);
        void UpdateCoins(Action onCoinsUpdate);
        void UpdateTally();
        void EndGame();
        bool _FirstMoveMade { get;}
}
