/*
 * Drives the minigame HUD through named modules held by the base manager: SetUp enlists the money,
 * level and life counters before base setup, then Initialize seeds them by name, with life
 * starting at the number of heart children. Coin updates run the money module and add to the
 * shared Money total, and UpdateTally mirrors the life count onto the hearts, raising OnEndGame at
 * zero or below.
 */
using UnityEngine;

namespace UrbanKeeper
{
    public class UrbanKeeperUIManager : PauseableMinigameUIManager, IMinigameLocalUI
    {
        [SerializeField] private CounterModule money;
        [SerializeField] private CounterModule level;
        [SerializeField] private CounterModule life;
        /// <summary>
        /// These are the names passed to ExecuteModuleByName to reach each counter.
        /// </summary>
        private const string MONEY = "money";
        private const string LEVEL = "level";
        private const string LIFE = "life";
        [SerializeField] private GameObject heartsParent;
        public static System.Action OnEndGame;
        public override void SetUp()
        {
            EnlistModules(
                new MinigameUIModule[3]{
                    money,
                    level,
                    life
                });
            base.SetUp();
        }
        public override void Initialize()
        {
            ExecuteModuleByName(MONEY, 0);
            ExecuteModuleByName(LEVEL, 0);
            ExecuteModuleByName(LIFE, heartsParent.transform.childCount);
            ExecuteModuleByName("panels");
            ExecuteModuleByName(PauseableMinigameUIManager.INSTRUCTIONS, true);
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
        /// <summary>
        /// Only hands the callback to the money module; unlike the other overloads it leaves the
        /// Money total unchanged.
        /// </summary>
        public void UpdateCoins(System.Action onCoinsUpdate)
        {
            ExecuteModuleByName(MONEY, onCoinsUpdate);
        }
        public void UpdateTally()
        {
            ExecuteModuleByName(LIFE);
            // Hearts are shown by index: with 5 children and a total of 3, children 0 to 2 stay
            // active and 3 to 4 are hidden.
            for(int i = 0; i < heartsParent.transform.childCount; i++)
            {
                if(i < life._CountTotal)
                    heartsParent.transform.GetChild(i).gameObject.SetActive(true);
                else
                    heartsParent.transform.GetChild(i).gameObject.SetActive(false);
            }
            // This check runs after the hearts are updated, so the final count is already drawn
            // when OnEndGame subscribers run.
            if(life._CountTotal <= 0) 
                OnEndGame?.Invoke();
        }
        public void EndGame()
        {
            ExecuteModuleByName("panels", END);
        }
        public override void CountDown(System.Action countdownEnd = null)
        {
            ExecuteModuleByName(LEVEL);
            base.CountDown(countdownEnd);
        }
    }
}
