// Stand-in for Photon.Pun.PhotonTransformViewClassic (transform sync of a networked object).
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Would send the owner's transform to the other clients. The only client of this process is the
    /// local one, so there is nobody to send to; remote copies are moved by the host.
    /// </summary>
    public class PhotonTransformViewClassic : MonoBehaviour
    {
    }
}
