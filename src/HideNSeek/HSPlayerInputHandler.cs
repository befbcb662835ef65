/*
 * Component holding an axisDeadZone value set in the inspector; it defines no per-frame behaviour.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace HideNSeek
{
    public class HSPlayerInputHandler : MonoBehaviour
    {
        [SerializeField] private float axisDeadZone;

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
