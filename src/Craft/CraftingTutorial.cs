/*
 * Runs the crafting tutorial banner sequence only once and marks it done in the game data. For
 * banner 2 of the sequence, each combine in the crafting UI moves on to the next banner. The
 * callback registered for banner 2 attaches that handler, and the banner's output method detaches
 * it.
 */
using UnityEngine;
using Banners;
using UnityEngine.Events;

namespace Craft
{
    public class CraftingTutorial : MonoBehaviour
    {
        [SerializeField]
        private RectTransform parent;

        private bool hasPressed = false;

        public void Begin()
        {
            if(!GameData.Current._CraftingTutorial)
            {
                // The flag is set before the sequence starts, so any later Begin call skips it.
                GameData.Current._CraftingTutorial = true;
                // Make the transition only when have clicked
                BannerContainer._Instance.SetCallback("Tutorial Crafting", 2, () => {
                    CraftUIManager.OnCombine += this.NextBanner;
                }, false);

                BannerContainer._Instance.SetOutputMethod("Tutorial Crafting", 2, null, () => {
                    CraftUIManager.OnCombine -= this.NextBanner;
                    
                });

                BannerContainer._Instance.StartSequence("Tutorial Crafting");
            }
        }

        private void NextBanner()
        {
            BannerContainer._Instance.NextBanner("Tutorial Crafting");
        }
    }
}
