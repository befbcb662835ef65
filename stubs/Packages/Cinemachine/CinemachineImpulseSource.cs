// Stand-in for Cinemachine.CinemachineImpulseSource (Cinemachine): no shake is simulated.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>Source of camera shakes; nothing shakes without a renderer.</summary>
    public class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulse()
        {
        }
    }
}
