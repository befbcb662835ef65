/*
 * Feeds the Animator's Vel parameter with the distance moved since the previous LateUpdate, which
 * runs after Update movement. Awake seeds lastPos, so the first value is measured from the spawn
 * position.
 */
using HideNSeek;
using UnityEngine;

namespace HideNSeek
{
    [RequireComponent(typeof(Animator))]
    public class PlayerMockAnimatorSetter : MonoBehaviour
    {
        private Vector3 lastPos, currentPos;
        private Animator anim;

        private void Awake()
        {
            anim = GetComponent<Animator>();
            lastPos = transform.position;
        }

        private void LateUpdate()
        {
            currentPos = transform.position;

            anim.SetFloat("Vel", (currentPos - lastPos).magnitude);

            lastPos = currentPos;
        }
    }
}
