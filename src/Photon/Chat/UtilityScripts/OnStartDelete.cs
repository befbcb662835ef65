/*
 * Destroys its own GameObject as soon as Start runs.
 */
using UnityEngine;

namespace Photon.Chat.UtilityScripts
{
    public class OnStartDelete : MonoBehaviour
    {
        void Start()
        {
            Destroy(this.gameObject);
        }
    }
}
