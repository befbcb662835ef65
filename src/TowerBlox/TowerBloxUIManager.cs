/*
 * Routes the money counter, box tally, panels and instructions to modules enlisted with the
 * pause-capable base manager, addressing each by a name string. It also wraps exit so a sound
 * event is stopped before any caller callback runs.
 */
using System;
using UnityEngine;
    namespace TowerBlox
{
    public class TowerBloxUIManager : PauseableMinigameUIManager, IMinigameLocalUI
    {
        const string BOXES = "boxes";
        const string MONEY = "money";

        [SerializeField] CounterModule money;
        [SerializeField] CounterModule boxes;

        public override void SetUp()
        {
            EnlistModules(money, boxes);
            base.SetUp();
        }

        public override void Initialize()
        {
            // Both counters start at 0 and the instructions module is run with true.
            ExecuteModuleByName(MONEY, 0);

            ExecuteModuleByName(BOXES, 0);

            ExecuteModuleByName("panels");

            ExecuteModuleByName(INSTRUCTIONS , true);
        }

        public void UpdateCoins()
        {
            ExecuteModuleByName(MONEY);
        }

        public void UpdateCoins(int coins)
        {
            ExecuteModuleByName(MONEY, coins);
            // Besides the display, the amount is added to the shared money total, so a negative
            // value lowers it.
            Money.Pinstance.Pmoney += coins;
        }


        public void UpdateCoins(Action onCoinsUpdate)
        {
            ExecuteModuleByName(MONEY, onCoinsUpdate);
        }


        public void UpdateTally()
        {
            ExecuteModuleByName(BOXES);
        }

        public void EndGame()
        {
            ExecuteModuleByName("panels", END);
        }

        public override void OnExit(System.Action onExit = null)
        {
            // The hook loop sound is stopped, then any onExit callback passed in is run.
            System.Action callerExit = onExit;
            // The caller's callback was copied to callerExit first; invoking onExit inside this
            // lambda would call the lambda itself, since the parameter now refers to it.
            onExit = () =>
            {
                FModHandler.Stop("event:/MiniGameBoxes/LoopGancho");
                callerExit?.Invoke();
            };
            base.OnExit(onExit);
        }
    }

}
