/*
 * Makes this object trail the player on x and z through a waypoint queue. A coroutine samples
 * every 0.1 seconds. While the player is farther than radius from this object's offset position,
 * it queues an offset copy of the player's position; otherwise it clears the queue. Update steps
 * and turns toward the oldest waypoint, drops it once within 0.5, and sets the animator's move
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Attributes;

namespace PetBehaviours
{
    public class Move : MonoBehaviour
    {
        [Foldout("Information")]
        [SerializeField] Transform player;

        [SerializeField] float radius = 1;
        [SerializeField] AnimationCurve curve;

        /// <summary>
        /// Largest per-frame step Update takes.
        /// </summary>
        float maxDistanceDelta = 0.07f;

        List<Vector2> positions;
        Animator animator;

        void Start()
        {
            animator = GetComponent<Animator>();

            positions = new List<Vector2>();
            StartCoroutine(CheckPlayerPosition());
        }

        IEnumerator CheckPlayerPosition()
        {
            while(true)
            {
                if (Vector2.Distance(new Vector2(player.position.x, player.position.z), new Vector2(transform.position.x - 0.64069f, transform.position.z - 0.62788f)) > radius)
                {
                    // Identical consecutive samples are skipped, so a standing player adds only
                    // one waypoint.
                    if (positions.Count == 0) positions.Add(new Vector2(player.position.x + 0.91811f, player.position.z + 0.78184f));
                    else if(positions[positions.Count-1] != new Vector2(player.position.x + 0.91811f, player.position.z + 0.78184f))
                        positions.Add(new Vector2(player.position.x + 0.91811f, player.position.z + 0.78184f));
                }
                else
                {
                    positions.Clear();
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        void Update()
        {
            if (positions.Count > 0)
            {
                // The step is 0.056 times the distance beyond radius, clamped to 0.01..0.07:
                // radius 1 and distance 1.5 give 0.028, while distance 3 caps at 0.07; height is
                // kept.
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(positions[0].x, transform.position.y, positions[0].y), Mathf.Clamp((maxDistanceDelta / 1.25f) * (Vector2.Distance(new Vector2(player.position.x, player.position.z), new Vector2(transform.position.x - 0.64069f, transform.position.z - 0.62788f)) - radius), 0.01f, maxDistanceDelta));

                Vector3 dir = (new Vector3(positions[0].x, 0, positions[0].y) - new Vector3(transform.position.x, 0, transform.position.z)).normalized;
                // The turn rate is curve evaluated at the absolute cosine between facing and
                // target, clamped to 0.025..1.
                transform.forward = Vector3.MoveTowards(transform.forward, dir, curve.Evaluate(Mathf.Clamp(Mathf.Abs(Vector3.Dot(new Vector2(transform.forward.x, transform.forward.z), new Vector2(dir.x, dir.z))), 0.025f, 1)));

                if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(positions[0].x, positions[0].y)) <= 0.5f)
                {
                    positions.RemoveAt(0);
                }
                else if (!animator.GetBool("move")) animator.SetBool("move", true);
            }
            else if (animator.GetBool("move")) animator.SetBool("move", false);
        }
    }
}
