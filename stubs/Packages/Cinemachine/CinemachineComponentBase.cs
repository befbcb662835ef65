// Stand-in for Cinemachine.CinemachineComponentBase (Cinemachine): base of the pipeline components.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>A pipeline stage of a virtual camera, found by GetCinemachineComponent.</summary>
    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }
}
