// Stand-in for Photon.Pun.MonoBehaviourPun (base of networked behaviours).
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Base class of the game's networked behaviours.
    /// </summary>
    public class MonoBehaviourPun : MonoBehaviour
    {
    }
}
