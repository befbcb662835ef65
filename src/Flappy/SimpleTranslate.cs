/*
 * Moves an object along a chosen axis each frame unless the game is soft-paused, at a speed driven
 * by the Flappy game's progression value.
 */
using UnityEngine;
using static UnityEngine.Animations.Axis;

namespace Flappy
{
    public class SimpleTranslate : MonoBehaviour
    {
        [SerializeField] protected UnityEngine.Animations.Axis axisMovement;
        [SerializeField] protected bool relative;
        [SerializeField] protected bool invert;
        private const float START_SPEED = 3f;
        private const float PROGRESSION_FACTOR_DIVISOR = 3f;
        /// <summary>
        /// The speed is static, so every instance shares it. Each Awake subscribes and recomputes
        /// the same value.
        /// </summary>
        private static float currentSpeed;

        void Awake()
        {
            FBGameManager._Instance.OnProgress += SetSpeed;
            SetSpeed(FBGameManager._Instance._ProgressionValue);
        }

        void Update()
        {
            if (MonoBehaviourSingleton<PauseGameManager>.Instance.softPaused) { return; }
            Move();
        }

        void Move()
        {
            // Any Axis value other than X, Y or Z leaves this diagonal Vector3.one.
            Vector3 vecAxis = Vector3.one;

            switch (axisMovement)
            {
                case X:
                    vecAxis = relative ? transform.right : Vector3.right;
                    break;
                case Y:
                    vecAxis = relative ? transform.up : Vector3.up;
                    break;
                case Z:
                    vecAxis = relative ? transform.forward : Vector3.forward;
                    break;
            }

            if (invert) { vecAxis *= -1; }
            transform.Translate(vecAxis * currentSpeed * Time.deltaTime);
        }

        //Use to update with progression factors:
        static void SetSpeed(float factor)
        {
            // A progression factor of 6 gives 3 + 6/3 = 5 units per second.
            currentSpeed = START_SPEED + factor / PROGRESSION_FACTOR_DIVISOR;
        }
    } 
}
