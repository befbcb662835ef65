/*
 * A grid cell that accepts dropped tubes. Receiving one parents the tube to the cell, records the
 * cell as the tube's last parent, turns the cell to the tube's angle about z and marks it locked
 * and occupied. OnRemove only marks the cell empty.
 */
using UnityEngine;

namespace Tubing
{
    [RequireComponent(typeof(BoxCollider))]
    public class MatrixSpace : MonoBehaviour, IDropReceiver
    {
        public bool Locked { get; set; }
        public bool Empty { get; set; }

        public bool _ColliderEnabled
        {
            get => GetComponent<Collider>().enabled;
            set => GetComponent<Collider>().enabled = value;
        }

        public void OnReceive(Transform t)
        {
            t.SetParent(transform);
            Tube currentDraggedTube = t.GetComponent<Tube>();
            currentDraggedTube._LastParent = transform;
            transform.localRotation = Quaternion.Euler((Vector3.forward) * currentDraggedTube._CurrentRotationAngle);
            Locked = true;
            Empty = false;
        }
        public void OnRemove()
        {
            Empty = true;
        }
    }
}
