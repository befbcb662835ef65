/*
 * Shows the Flappy minigame UI by registering money, life and wall counter modules with the
 * pauseable base manager and then driving each module by name through ExecuteModuleByName.
 */
using UnityEngine;
using System;
using static Flappy.FBGameManager;

namespace Flappy
{
    public class FlappyBirdUIManager : PauseableMinigameUIManager, IMinigameLocalUI
    {
        [SerializeField] CounterModule money, wall, life;
        [SerializeField] GameObject heartsParent;

        const string
            MONEY = "money",
            LIFE = "life",
            WALL = "wall";
            
        public int _LifesCount => life._CountTotal;

        public override void SetUp()
        {
            // Modules must be enlisted before base.SetUp runs so that the name lookups in the
            // other methods can find them.
            EnlistModules(new MinigameUIModule[] { money, life, wall });
            base.SetUp();
        }

        public override void Initialize()
        {
            // A round starts with 0 money and 3 lives, then shows the panels and the instructions.
            ExecuteModuleByName(MONEY,0);
            ExecuteModuleByName(LIFE, 3);
            ExecuteModuleByName("panels");
            ExecuteModuleByName(INSTRUCTIONS, true);
        }

        public void UpdateCoins()
        {
            ExecuteModuleByName(MONEY);
        }

        public void UpdateCoins(int coins)
        {
            ExecuteModuleByName(MONEY, coins);
            // Unlike the other overloads, this one also adds the coins to the persistent Money
            // balance.
            Money.Pinstance.Pmoney += coins;
        }

        public void UpdateCoins(Action onCoinsUpdate)
        {
            ExecuteModuleByName(MONEY, onCoinsUpdate);
        }

        public void UpdateTally ()
        {
            ExecuteModuleByName(WALL);
        }

        public void EndGame ()
        {
            ExecuteModuleByName("panels", END);
        }

        public void UpdateLife()
        {
            ExecuteModuleByName(LIFE);

            // Shows the first life._CountTotal hearts and hides the rest. With 5 heart children
            // and 2 lives, children 0 and 1 are active and 2 to 4 are hidden.
            for (int i = 0; i < heartsParent.transform.childCount; i++)
            {
                if (i < life._CountTotal)
                {
                    heartsParent.transform.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    heartsParent.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    } 
}
