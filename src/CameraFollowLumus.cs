/*
 * Keeps follower at a fixed X/Z offset from following. Awake measures the gap between their local
 * positions, and each LateUpdate adds that gap to following's world position, keeping follower at
 * its starting height.
 */
using UnityEngine;

public class CameraFollowLumus : MonoBehaviour
{
    [SerializeField] private Transform follower;
    [SerializeField] private Transform following;
    private Vector3 newTrans;
    private Vector3 offset;
    void Awake()
    {
        offset.x = follower.localPosition.x - following.localPosition.x;
        offset.z= follower.localPosition.z - following.localPosition.z;
        newTrans = follower.position;
    }
    private void LateUpdate()
    {
        newTrans.x = following.transform.position.x + offset.x;
        newTrans.z = following.transform.position.z + offset.z;
        follower.position = newTrans;
    }
}
