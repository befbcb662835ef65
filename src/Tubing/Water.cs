/*
 * Moves a water object onto a tube with LeanTween over the given duration, then reports itself
 * through OnEndingMovement so the next segment can be computed.
 */
using UnityEngine;

namespace Tubing
{
    public class Water : MonoBehaviour
    {
        public System.Action<Water> OnEndingMovement;

        //Flow calculation info
        public int _InIndex { get; set; }
        public Vector2 _StartPointCoordinates { get; set; }
        public Vector2 _EndPointCoordinates { get; set; }

        public void Flow(Transform tube, float duration)
        {
            LeanTween.move(gameObject, tube, duration);
            Invoke("SendEnd", duration);
        }

        private void SendEnd() => OnEndingMovement?.Invoke(this);
    }
}
