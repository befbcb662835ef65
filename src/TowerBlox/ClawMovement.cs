/*
 * Moves the claw back and forth within ±3 units horizontally and ±0.7 vertically in local space.
 * Each axis reverses on reaching its bound and then draws a new per-frame step from its inspector
 * range. Movement starts toward left and down with steps of 0.1.
 */
using UnityEngine;
using static TowerBlox.PlayerController;
using Attributes;

namespace TowerBlox
{
    public class ClawMovement : MonoBehaviour
    {
        [Title("Movement")]
        [SerializeField] private AnimationCurve moveCurve;
        [SerializeField] private float deltaXMin;
        [SerializeField] private float deltaXMax;
        [SerializeField] private float deltaYMin;
        [SerializeField] private float deltaYMax;

        private bool goingRight;
        private bool goingUp;
        
        private Vector3 moveX;
        private Vector3 moveY;
        private float deltaX;
        private float deltaY;

        private float timeX;
        private float timeY;

        private const float MOVE_X_RANGE = 3;
        private const float MOVE_Y_RANGE = 0.7f;

        public static bool starToMoveClaw = true;

        private void Awake()
        {
            timeX = 0;
            timeY = 0;
            deltaX = 0.1f;
            deltaY = 0.1f;
            goingUp = false;
            goingRight = false;
        }

        private void Update()
        {
            // MoveTowards lands exactly on its target, so this test fires on the frame the claw
            // reaches ±3; the y test works the same way at ±0.7.
            if (MOVE_X_RANGE - Mathf.Abs(transform.localPosition.x) < Mathf.Epsilon)
            {
                goingRight = !goingRight;
                deltaX = Random.Range(deltaXMin, deltaXMax);
            }
            
            if (MOVE_Y_RANGE - Mathf.Abs(transform.localPosition.y) < Mathf.Epsilon)
            {
                goingUp = !goingUp;
                deltaY = Random.Range(deltaYMin, deltaYMax);
            }
            
            // moveX keeps the current y and moveY keeps the current x, so each MoveTowards call
            // moves along one axis only.
            moveX = new Vector3(MOVE_X_RANGE * (goingRight ? 1 : -1) , transform.localPosition.y, 0);
            moveY = new Vector3(transform.localPosition.x, MOVE_Y_RANGE * (goingUp ? 1 : -1), 0);
            
            // The per-frame step is scaled by moveCurve evaluated at the distance from the centre,
            // from 0 to 1.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, moveX, deltaX * moveCurve.Evaluate(Mathf.Abs(transform.localPosition.x) / MOVE_X_RANGE));
            // Example: deltaY 0.1 at y = 0.35 gives a step of 0.1 × curve(0.5). A curve value of 0
            // at the centre would leave a claw sitting there stationary.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, moveY, deltaY * moveCurve.Evaluate(Mathf.Abs(transform.localPosition.y) / MOVE_Y_RANGE));
        }
    }
}
