/*
 * Routes every UI call to a named module: money, level, timer, panels or instructions. SetUp must
 * run first. It publishes the static instance, seeds the timer's start ticks with the game
 * manager's water wait time, and registers the money, level and timer modules before the base
 * setup. Coin updates change both the display and the global Money count.
 */
using System;
using UnityEngine;

namespace Tubing
{
    public class TubingUIManager : PauseableMinigameUIManager, IMinigameLocalUI
    {
        const string MONEY = "money";
        const string TIMER = "timer";
        const string LEVEL = "level";
        const string PANELS = "panels";
        const string INSTRUCTIONS = "instructions";

        [SerializeField] CounterModule money;
        [SerializeField] CounterModule level;
        [SerializeField] TimerModule timer;
        public int _TimerCurrentTicksCount
        {
            get
            {
                Debug.Log($"Current ticks count is {timer._CurrentTicksCount}");
                return timer._CurrentTicksCount;
            }
        }
        public static TubingUIManager instance;

        public override void SetUp()
        {
            instance = this;
            timer._InitialTicksCount = TubingGameManager.instance._WaterWaitTime;
            EnlistModules(new MinigameUIModule[] { money, level, timer });
            base.SetUp();
        }

        public override void Initialize()
        {
            ExecuteModuleByName(MONEY, 0);
            ExecuteModuleByName(PANELS);
            ExecuteModuleByName(INSTRUCTIONS, true);
        }

        public void UpdateCoins()
        {
            ExecuteModuleByName(MONEY);
            Money.Pinstance.Pmoney++;

        }

        public void UpdateCoins(int coins)
        {
            ExecuteModuleByName(MONEY, coins);
            Money.Pinstance.Pmoney += coins;
        }

        public void UpdateCoins(Action onCoinsUpdate)
        {
            ExecuteModuleByName(MONEY, onCoinsUpdate);
        }

        public void UpdateTally()
        {
            ExecuteModuleByName(TIMER);
        }

        /// <summary>
        /// Sets the timer's ticks first when they are given. The timer then runs when setPause is
        /// false and stops when it is true.
        /// </summary>
        public void UpdateTally(bool setPause, int? ticks = null)
        {
            if(ticks != null)
            {
                ExecuteModuleByName(TIMER, ticks.Value);
            }
            ExecuteModuleByName(TIMER, !setPause);
        }

        public void EndGame()
        {
            ExecuteModuleByName(PANELS, END);
        }

        /// <summary>
        /// Pausing only stops the timer module. Resume runs the base resume before restarting the
        /// timer.
        /// </summary>
        public override void Pause()
        {
            ExecuteModuleByName(TIMER, false);
        }
        public override void Resume()
        {
            base.Resume();
            ExecuteModuleByName(TIMER, true);
        }

        public void UpdateLevel()
        {
            ExecuteModuleByName(LEVEL);
        }
    }
}
