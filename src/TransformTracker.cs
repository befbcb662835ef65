/*
 * Makes this networked object follow trackingTarget: only on the client that owns the PhotonView
 * does it copy the target's position and rotation each frame, and PhotonTransformViewClassic
 * shares the result.
 */
using Photon.Pun;
using UnityEngine;

[RequireComponent(typeof(PhotonView), typeof(PhotonTransformViewClassic))]
public class TransformTracker : MonoBehaviour
{
    public Transform trackingTarget { get; set; }
    private PhotonView view { get; set; }

    private void Awake()
    {
        view = GetComponent<PhotonView>();
    }

    private void Update()
    {
        if(!view.IsMine) return;

        if(trackingTarget == null) return;

        transform.position = trackingTarget.position;
        transform.rotation = trackingTarget.rotation;
    }
}
