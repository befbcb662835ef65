// Stand-in for Cinemachine.CinemachineTransposer (Cinemachine): body stage keeping an offset from the follow target.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>Keeps the virtual camera at m_FollowOffset from its follow target (world axes).</summary>
    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);
    }
}
