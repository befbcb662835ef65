/*
 * UI for the taxi minigame. It drives named modules through the base PauseableMinigameUIManager: a
 * money counter, a distance counter, panels and instructions. The game manager calls UpdateCoins
 * and UpdateTally as coins and distance come in, and EndGame when the taxi loses.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Conduction
{
    public class TaxiDriverUIManager : PauseableMinigameUIManager, IMinigameLocalUI
    {
        private const string MONEY = "money", 
                             DISTANCE = "distance", 
                             INSTRUCTIONS = "instructions",
                             RANKING = "ranking";

        [SerializeField] private CounterModule money;
        public CounterModule distance;

        public override void SetUp()
        {
            EnlistModules(money, distance);
            base.SetUp();
        }

        public override void Initialize()
        {
            // Both counters start at 0; then the panels module runs and the instructions module
            // gets true.
            ExecuteModuleByName(MONEY, 0);
            ExecuteModuleByName(DISTANCE, 0);
            ExecuteModuleByName("panels");
            ExecuteModuleByName(INSTRUCTIONS, true);
        }
        
        public void UpdateCoins()
        {
            ExecuteModuleByName(MONEY);
            // Each call also adds one to the global Money balance, separately from the on-screen
            // counter.
            Money.Pinstance.Pmoney++;
        }

        public void UpdateCoins(int coins)
        {
            ExecuteModuleByName(MONEY, coins);
            // Adds the given amount to both the counter module and the global balance.
            Money.Pinstance.Pmoney += coins;
        }

        public void UpdateCoins(System.Action onCoinsUpdate)
        {
            // This overload only hands the callback to the money module and leaves the Money
            // balance alone.
            ExecuteModuleByName(MONEY, onCoinsUpdate);
        }

        public void UpdateTally()
        {
            ExecuteModuleByName(DISTANCE);
        }

        public void EndGame()
        {
            // Sends the base class's END value to the panels module.
            ExecuteModuleByName("panels", END);
        }
    }
}
