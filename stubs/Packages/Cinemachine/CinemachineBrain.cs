// Stand-in for Cinemachine.CinemachineBrain (Cinemachine): puts its camera where the live virtual camera is; no blends.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Sits on the real camera. Each LateUpdate the most recently enabled active virtual camera
    /// is live: it is moved to its follow target plus offset, and this camera copies its
    /// position, rotation and field of view.
    /// </summary>
    public class CinemachineBrain : MonoBehaviour
    {
        private void LateUpdate()
        {
            if (CinemachineVirtualCamera.Enabled.Count == 0)
            {
                return;
            }
            CinemachineVirtualCamera vcam = CinemachineVirtualCamera.Enabled[CinemachineVirtualCamera.Enabled.Count - 1];
            vcam.UpdatePose();
            transform.position = vcam.transform.position;
            transform.rotation = vcam.transform.rotation;
            Camera cam = GetComponent<Camera>();
            if (cam != null)
            {
                cam.fieldOfView = vcam.m_Lens.FieldOfView;
            }
        }
    }
}
