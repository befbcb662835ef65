// Stand-in for Cinemachine.CinemachineVirtualCamera (Cinemachine): keeps targets, lens and pipeline components.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// A virtual camera: what to follow and look at, its lens, and its pipeline components
    /// (CinemachineComponentBase behaviours on its object or children). The CinemachineBrain
    /// places the real camera from the live one.
    /// </summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        internal static readonly List<CinemachineVirtualCamera> Enabled = new List<CinemachineVirtualCamera>();

        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f };

        public Transform Follow { get; set; }

        public Transform LookAt { get; set; }

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponentInChildren<T>();
        }

        /// <summary>Moves this vcam to its follow target plus the transposer offset and turns it to its look-at target.</summary>
        internal void UpdatePose()
        {
            if (Follow != null)
            {
                CinemachineTransposer transposer = GetCinemachineComponent<CinemachineTransposer>();
                transform.position = Follow.position + (transposer != null ? transposer.m_FollowOffset : Vector3.zero);
            }
            if (LookAt != null)
            {
                transform.LookAt(LookAt);
            }
        }

        private void OnEnable()
        {
            Enabled.Remove(this);
            Enabled.Add(this);
        }

        private void OnDisable()
        {
            Enabled.Remove(this);
        }
    }
}
