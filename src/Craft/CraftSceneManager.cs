/*
 * On scene start, empties the shared inventory, refills it with nine entries cast from indices 0
 * through 8, then has the UI manager read it.
 */
using UnityEngine;
using UnityEngine.UI;
using Banners;

namespace Craft
{
    public class CraftSceneManager : MonoBehaviour
    {
        #region Instanced Vars

        [Attributes.Title("Components")]

        public CraftUIManager UIManager;

        #endregion

        void Start()
        {
            Inventory inventory = Inventory.GetInventory();

            inventory.Clear();

            for(int i = 0; i < 9; i++)
            {
                inventory.Add((Type)i, false);
            }

            // This runs after the refill, so the UI sees the new contents.
            UIManager.GetInventory();
        }
    }
}
