// Stand-in for Cinemachine.CinemachineImpulseSource (Cinemachine): counts impulses; no shake is simulated.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>Source of camera shakes; each GenerateImpulse is counted for the host to read.</summary>
    public class CinemachineImpulseSource : MonoBehaviour
    {
        /// <summary>Stand-in only: how many impulses this source generated.</summary>
        public int StandInImpulseCount { get; private set; }

        public void GenerateImpulse()
        {
            StandInImpulseCount++;
        }
    }
}
