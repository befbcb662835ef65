/*
 * Moves a character horizontally on a Rigidbody2D and turns its model toward the direction of
 * travel while the shared Manager allows movement. On desktop-type platforms the horizontal axis
 * sets the direction. On Android and iPhone, a touch away from the collider steers toward the
 * pointer and stops on reaching it or the limit. Velocity changes go through ChangeVelocity, which
 * ramps the body over a time in a single coroutine and keeps the animator's Speed in step. Every
 * frame the portal collider is repositioned and resized from the portal parent's yaw and the
 * portal's height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Attributes;

namespace UrbanKeeper
{
    public class Move : MonoBehaviour, IFirstInputDetector
    {
        #region PROPERTIES

        /// <summary>
        /// Taken from this GameObject in Awake; receives the Speed float and the mirror bool.
        /// </summary>
        public Animator antr { get; set; }

        #endregion

        #region Id

        /// <summary>
        /// Direction of travel; none means stopped or braking.
        /// </summary>
        public enum Sense { none, left, right };

        #endregion

        #region Variables

        [Title("Information", order = 0)]
        [SerializeField] private float speed;

        [Indent(1, order = 1)]
        [SerializeField] private float breakTime = 0.15f;

        /// <summary>
        /// new Sense() yields the first member, none.
        /// </summary>
        private Sense sense = new Sense();
        /// <summary>
        /// Last target passed to a ChangeVelocity overload, compared against to avoid restarting an
        /// identical ramp.
        /// </summary>
        private Vector2 lastVelocity;
        /// <summary>
        /// Only one ramp runs at a time; each accepted change stops the previous one.
        /// </summary>
        private Coroutine changeVelocityCoroutine;

        /// <summary>
        /// Multiplied by 90 in Awake, so a value of 2 turns 180 degrees per second.
        /// </summary>
        [SerializeField] private float rotationSpeed;
        private bool canMove;

        [Subtitle("Limits", 0, order = 2)]
        [Indent(1, order = 2)]
        [SerializeField] private float limit;

        /// <summary>
        /// Transform of the rigidbody's GameObject; its world x is compared with the limit and the
        /// pointer.
        /// </summary>
        private Transform projectionTransform;

        [Title("Components", order = 3)]
        [Subtitle("Portal Collider", 0, order = 4)]
        [Indent(1, order = 5)]
        [SerializeField] private Collider2D collider;
        /// <summary>
        /// Starting local position; the per-frame collider height is offset from it.
        /// </summary>
        private Vector3 initialColliderLocalPosition;

        private CapsuleCollider2D capsuleCollider;

        [Indent(1, order = 7)]
        [SerializeField] private float influence = 15;
        [Indent(1, order = 6)]
        [SerializeField] private Transform portal;
        private float initialPortalLocalHeight;

        [Space(order = 8)]
        [SerializeField] private Rigidbody2D rigidbody;

        #endregion

        #region Functions

        #region CORE

        void Awake()
        {
            canMove = false;
            // Converted once here, so Awake must run only once per instance for turning speed to
            // stay as set.
            rotationSpeed *= 90;

            projectionTransform = rigidbody.gameObject.transform;

            antr = GetComponent<Animator>();


            initialColliderLocalPosition = collider.gameObject.transform.localPosition;
            capsuleCollider = (CapsuleCollider2D)collider;
            initialPortalLocalHeight = portal.localPosition.y;
        }

        void OnEnable()
        {
            // Paired with OnDisable so a disabled character stops reacting to the static button
            // events.
            UIElement.OnBtnDown += MoveFalse;
            UIElement.OnBtnUp += MoveTrue;
        }

        void OnDisable()
        {
            UIElement.OnBtnDown -= MoveFalse;
            UIElement.OnBtnUp -= MoveTrue;
        }

        void MoveTrue()
        {
            // A UI button release re-enables input only after 0.1 seconds.
            Invoke(nameof(DelaydMoveTrue), 0.1f);
        }

        void MoveFalse()
        {
            // Pressing any UI button disables input and brakes to zero over breakTime.
            canMove = false;
            sense = Sense.none;
            ChangeVelocity(Vector2.zero, breakTime);
        }

        void DelaydMoveTrue()
        {
            canMove = true;
        }

        void Update()
        {
            if (Manager.instance.Pmove)
            {
                Vector2? newVelocity = null;
                // Raised every frame while movement is allowed, passing this instance as the
                // first-input detector.
                PauseableMinigameUIManager.OnVerifyingFirstMove?.Invoke(this);

                if (canMove)
                {
                    // Every platform other than Android and iPhone players, the editor included,
                    // uses axis input.
                    if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
                    {
                        //Keyboard control
                        newVelocity = new Vector2(Input.GetAxisRaw("Horizontal") * speed, 0);
                        // A new direction applies full speed at once with a zero ramp; holding the
                        // same key repeats nothing because sense is unchanged, and only releasing
                        // it ramps down over breakTime.
                        if (newVelocity.Value.x > 0)
                        {
                            if (sense == Sense.none)
                            {
                                sense = Sense.right;
                                ChangeVelocity((Vector2)newVelocity, 0);
                            }
                            else if (sense == Sense.left)
                            {
                                sense = Sense.right;
                                ChangeVelocity((Vector2)newVelocity, 0);
                            }
                        }
                        else if (newVelocity.Value.x < 0)
                        {
                            if (sense == Sense.none)
                            {
                                sense = Sense.left;
                                ChangeVelocity((Vector2)newVelocity, 0);
                            }
                            else if (sense == Sense.right)
                            {
                                sense = Sense.left;
                                ChangeVelocity((Vector2)newVelocity, 0);
                            }
                        }
                        else
                        {
                            if (sense != Sense.none)
                            {
                                sense = Sense.none;
                                ChangeVelocity((Vector2)newVelocity, breakTime);
                            }
                        }

                        if (sense == Sense.right)
                        {
                            // Braking starts breakTime / 2 short of the limit, e.g. limit 5 gives
                            // 4.925; sense stays set, so the check repeats, but ChangeVelocity
                            // skips it once zero equals lastVelocity.
                            if (projectionTransform.position.x >= limit - breakTime / 2)
                            {
                                ChangeVelocity(Vector2.zero, breakTime);
                            }
                        }
                        else if (sense == Sense.left)
                        {
                            if (projectionTransform.position.x <= -limit + breakTime / 2)
                            {
                                ChangeVelocity(Vector2.zero, breakTime);
                            }
                        }
                        //Keyboard control
                    }
                    else
                    {
                        //Screen control

                        float? mouseX = null;

                        if (Input.touchCount > 0)
                        {
                            // The pointer's world x comes from Input.mousePosition while any touch
                            // is down.
                            mouseX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;

                            // Only a touch at least the collider's half-width from the body
                            // changes direction or speed.
                            if (Mathf.Abs((float)mouseX - projectionTransform.position.x) >= collider.bounds.extents.x)
                            {
                                // From standstill, the side of the touch picks the direction.
                                if (sense == Sense.none && mouseX > projectionTransform.position.x)
                                {
                                    sense = Sense.right;
                                    newVelocity = new Vector2(speed, 0);
                                    ChangeVelocity((Vector2)newVelocity, 0);
                                }
                                else if (sense == Sense.none && mouseX < projectionTransform.position.x)
                                {
                                    sense = Sense.left;
                                    newVelocity = new Vector2(-speed, 0);
                                    ChangeVelocity((Vector2)newVelocity, 0);
                                }

                                else if (sense != Sense.none)
                                {
                                    if (sense == Sense.right)
                                    {
                                        // While moving, full speed is reapplied only if the
                                        // pointer is more than a collider width ahead, e.g. body
                                        // at 0, width 1, pointer at 1.5.
                                        newVelocity = new Vector2(speed, 0);
                                        if (rigidbody.velocity != newVelocity)
                                        {
                                            if (projectionTransform.position.x + collider.bounds.size.x < (float)mouseX)
                                            {
                                                ChangeVelocity((Vector2)newVelocity, 0);
                                            }
                                        }
                                    }
                                    else if (sense == Sense.left)
                                    {
                                        newVelocity = new Vector2(-speed, 0);
                                        if (rigidbody.velocity != newVelocity)
                                        {
                                            if (projectionTransform.position.x - collider.bounds.size.x > (float)mouseX)
                                            {
                                                ChangeVelocity((Vector2)newVelocity, 0);
                                            }
                                        }
                                    }

                                    //Reverse sense
                                    if (sense == Sense.right)
                                    {
                                        // A pointer more than a collider width behind reverses
                                        // direction immediately.
                                        if (projectionTransform.position.x - collider.bounds.size.x > (float)mouseX)
                                        {
                                            sense = Sense.left;
                                            newVelocity = new Vector2(-speed, 0);
                                            ChangeVelocity((Vector2)newVelocity, 0);
                                        }
                                    }
                                    else if (sense == Sense.left)
                                    {
                                        if (projectionTransform.position.x + collider.bounds.size.x < (float)mouseX)
                                        {
                                            sense = Sense.right;
                                            newVelocity = new Vector2(speed, 0);
                                            ChangeVelocity((Vector2)newVelocity, 0);
                                        }
                                    }
                                    //Reverse sense
                                }
                            }

                            //Collider
                            if (sense == Sense.right)
                            {
                                // Stops at the limit margin or once the body reaches the pointer's
                                // x; onlyAnimation sets velocity to zero immediately rather than
                                // ramping.
                                if (projectionTransform.position.x >= limit - breakTime / 2 || projectionTransform.position.x >= mouseX)
                                {
                                    ChangeVelocity(Vector2.zero, breakTime, true);
                                }
                            }
                            else if (sense == Sense.left)
                            {
                                if (projectionTransform.position.x <= -limit + breakTime / 2 || projectionTransform.position.x <= mouseX)
                                {
                                    ChangeVelocity(Vector2.zero, breakTime, true);
                                }
                            }
                            //Collider
                        }
                        else
                        {
                            // With no touch, direction clears and velocity ramps to zero.
                            sense = Sense.none;
                            newVelocity = Vector2.zero;
                            ChangeVelocity((Vector2)newVelocity, breakTime);
                        }
                        //Screen control
                    }
                }

                if (sense == Sense.right)
                {
                    antr.SetBool("mirror", true);
                    // Facing right lowers yaw toward 270, wrapping through 0, e.g. from 90 down
                    // through 0 and 359; once yaw is in (90, 270] it snaps to 270, and facing left
                    // mirrors this toward 90.
                    if (transform.localEulerAngles.y <= 90 || transform.localEulerAngles.y > 270)
                    {
                        transform.localEulerAngles -= new Vector3(0, rotationSpeed * Time.deltaTime, 0);
                    }
                    else
                    {
                        transform.localEulerAngles = new Vector3(0, 270, 0);
                    }
                }
                else if (sense == Sense.left)
                {
                    antr.SetBool("mirror", false);
                    if (transform.localEulerAngles.y < 90 || transform.localEulerAngles.y >= 270)
                    {
                        transform.localEulerAngles += new Vector3(0, rotationSpeed * Time.deltaTime, 0);
                    }
                    else
                    {
                        transform.localEulerAngles = new Vector3(0, 90, 0);
                    }
                }
            }
            else
            {
                // Brakes once when movement is withdrawn, since sense is cleared.
                if (sense != Sense.none)
                {
                    sense = Sense.none;
                    ChangeVelocity(Vector2.zero, breakTime);
                }
            }

            //Collider
            if (portal.parent.localEulerAngles.y <= 180)
            {
                collider.gameObject.transform.localPosition = new Vector3(-25 * (portal.parent.localEulerAngles.y / 90),
                    initialColliderLocalPosition.y - influence * (initialPortalLocalHeight - portal.localPosition.y),
                    collider.gameObject.transform.localPosition.z);
                capsuleCollider.offset = new Vector3(-0.125f * (portal.parent.localEulerAngles.y / 90), capsuleCollider.offset.y);
                capsuleCollider.size = new Vector2(0.85f - 0.3f * (portal.parent.localEulerAngles.y / 90), capsuleCollider.size.y);
            }
            else
            {
                // Above 180 the yaw is measured from 360, so 270 gives x 25, offset 0.125 and size
                // 0.55, the mirror of 90.
                collider.gameObject.transform.localPosition = new Vector3(-1f / 3.6f * (portal.parent.localEulerAngles.y - 360),
                    initialColliderLocalPosition.y - influence * (initialPortalLocalHeight - portal.localPosition.y),
                    collider.gameObject.transform.localPosition.z);
                capsuleCollider.offset = new Vector3(-0.125f / 90 * (portal.parent.localEulerAngles.y - 360), capsuleCollider.offset.y
                    );
                capsuleCollider.size = new Vector2(0.85f - 0.3f * ((360 - portal.parent.localEulerAngles.y) / 90), capsuleCollider.size.y);
            }
            //Collider
        }
        #endregion

        public void Rotate()
        {
            StartCoroutine(RotateCoroutine());
        }

        IEnumerator RotateCoroutine()
        {
            float t = Time.time;

            // Turns at half speed from a yaw below 180 or at 270 and above, passing through 0
            // until it drops just under 270, then snaps to exactly 270; a yaw from 180 to below
            // 270 snaps at once.
            while (transform.localEulerAngles.y < 180 || transform.localEulerAngles.y >= 270)
            {
                transform.localEulerAngles -= new Vector3(0, rotationSpeed / 2 * Time.deltaTime, 0);

                yield return null;
            }
            transform.localEulerAngles = new Vector3(0, 270, 0);
        }

        #region CHANGED SPEED

        public void ChangeVelocity(Vector2 velocity)
        {
            // Applies the velocity immediately and cancels any ramp; zero is always applied even
            // when it equals lastVelocity.
            if (velocity != lastVelocity || velocity == Vector2.zero)
            {
                if (changeVelocityCoroutine != null) StopCoroutine(changeVelocityCoroutine);

                rigidbody.velocity = velocity;

                antr.SetFloat("Speed", Mathf.Abs(rigidbody.velocity.x));
            }

            lastVelocity = velocity;
        }

        void ChangeVelocity(Vector2 velocity, float Δ, bool onlyAnimation = false)
        {
            // Starts a ramp only for a new target or a zero Δ; repeating the same target with a
            // nonzero Δ leaves the running ramp alone, and lastVelocity is updated either way.
            if (velocity != lastVelocity || Δ == 0)
            {
                if (changeVelocityCoroutine != null) StopCoroutine(changeVelocityCoroutine);

                changeVelocityCoroutine = StartCoroutine(ChangeVelocityCoroutiune(velocity, Δ, onlyAnimation));
            }

            lastVelocity = velocity;
        }

        IEnumerator ChangeVelocityCoroutiune(Vector2 velocity, float Δ, bool onlyAnimation)
        {
            Vector2 initialVelocity = rigidbody.velocity;
            Vector2 finalVelocity = velocity;

            float t = Time.time;

            // Interpolates linearly from the starting velocity over Δ seconds, e.g. 4 to 0 over
            // 0.15 gives 2 at 0.075; with Δ 0 the loop is skipped and the target is set directly.
            while (Time.time < t + Δ)
            {
                if (onlyAnimation == false)
                {
                    rigidbody.velocity = initialVelocity + (finalVelocity - initialVelocity) * ((Time.time - t) / Δ);
                }
                else
                {
                    if (rigidbody.velocity != finalVelocity)
                    {
                        rigidbody.velocity = finalVelocity;
                    }
                }

                antr.SetFloat("Speed", Mathf.Abs(rigidbody.velocity.x));

                yield return null;
            }

            if (onlyAnimation == false)
            {
                rigidbody.velocity = finalVelocity;
            }

            antr.SetFloat("Speed", Mathf.Abs(rigidbody.velocity.x));
        }
        #endregion

        #region SOUND
        public void PlayStepSound()
        {
            // The step sound depends on the shared character's type; none and unlisted types play
            // nothing.
            switch (Manager.instance.Pcharacter.Ptype)
            {
                case Character.Type.none:
                    break;
                case Character.Type.boy:
                    Manager.instance.PlaySound(Manager.Sound.boyStep);
                    break;
                case Character.Type.girl:
                    Manager.instance.PlaySound(Manager.Sound.girlStep);
                    break;
                case Character.Type.robot:
                    Manager.instance.PlaySound(Manager.Sound.robotStep);
                    break;
                default:
                    break;
            }
        }
        #endregion

        public void FirstInputDetected()
        {
            // Input is enabled 0.5 seconds after the first input is reported.
            Invoke(nameof(InputDelay), 0.5f);
        }

        private void InputDelay()
        {
            canMove = true;
        }

        #endregion
    }
}
