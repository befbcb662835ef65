/*
 * Collectible coin: when a collider tagged triggerTag enters it, it credits coinAmount through the
 * Flappy game manager, plays the coin effect and sound, and deactivates so it is collected once.
 */
using UnityEngine;

namespace Flappy
{
    public class FBCoin : MonoBehaviour
    {
        [SerializeField] private string triggerTag;
        [SerializeField] private int coinAmount;
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.CompareTag(triggerTag))
            {
                FBGameManager._Instance.GainCoins(coinAmount);
                VisualFXManager.Instance.PlayVFXAt("Coin", transform.position, null);
                FModHandler.Play("event:/MiniGameTaxy/Coin");
                gameObject.SetActive(false);
            }
        }
    }
}
