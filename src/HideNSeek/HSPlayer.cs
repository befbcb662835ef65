/*
 * Base movable player. Each frame, unless the game is soft-paused or the player is locked, it
 * turns input into a camera-relative ground direction and moves at a fixed speed. Lock, Unlock and
 * subclasses toggle isLocked.
 */
using Attributes;
using UnityEngine;

namespace HideNSeek
{
    public class HSPlayer : MonoBehaviour
    {
        [SerializeField, Title("Settings")] private float motionSpeed;

        [SerializeField] private float visibility;
        [SerializeField] private Joystick mobileJoystick;
        protected bool isLocked;

        private void Awake()
        {
            isLocked = false;
        }
        protected virtual void Update()
        {
            if (MonoBehaviourSingleton<PauseGameManager>.Instance.softPaused)
                return;
                
            Move();

        }

        protected void Move()
        {
            if (isLocked) return;

            Vector2 dir = InputUtils.GetDirection();
            Vector3 move = new Vector3(dir.x, 0, dir.y);

            // The camera's up and right vectors are flattened onto the plane perpendicular to the
            // player's up, so a top-down camera's screen-up becomes forward on the ground.
            Vector3 camUp = Vector3.ProjectOnPlane(Camera.main.transform.up, transform.up);
            Vector3 camForward = camUp.normalized * move.z;

            camUp = Vector3.ProjectOnPlane(Camera.main.transform.right, transform.up);
            camUp = camForward + camUp.normalized * move.x;

            // Normalizing makes every non-zero input unit length, so stick tilt does not change
            // speed; zero input stays zero, and the 0.2 check below then skips turning.
            move = camUp.normalized;


            Debug.DrawLine(transform.position, transform.position + move, Color.magenta);

            if (move.magnitude > 0.2f)
            {
                transform.forward = move.normalized;
            }
            transform.Translate(move * motionSpeed * Time.deltaTime, Space.World);

            Debug.DrawLine(move + transform.position, move * 1.1f + transform.position, Color.cyan);
        }

        public void Lock()
        {
            isLocked = true;
        }

        public void Unlock()
        {
            isLocked = false;
        }
    }
}
