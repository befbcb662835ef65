/*
 * Ends the game when a Block-tagged collider enters this trigger, ignoring a repeat entry by the
 * last block seen. With letPassFirstBlock set, the first block through is let pass once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TowerBlox
{
    public class Barrier : MonoBehaviour
    {
        public bool letPassFirstBlock;
        private GameObject PastGameObject { get; set; }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.tag == "Block" && collision.gameObject != PastGameObject)
            {
                PastGameObject = collision.gameObject;
                if (letPassFirstBlock)
                {
                    letPassFirstBlock = false;
                    return;
                }
                MonoBehaviourSingleton<TBGameManager>.Instance.LoseGame();
            }
        }
    }
}
