/*
 * A draggable grid piece that keeps its rotation and four flags for its open sides. While dragged
 * it leaves its parent and reports itself through a static callback. On drop it returns to its
 * last parent before the base drop logic runs. Restart clears its state and parks it far above the
 * scene so it can be reused.
 */
using UnityEngine;
using UnityEngine.UI;
using Tubing;

namespace Tubing
{
    public class Tube : SimpleDraggable
    {
        #region Tuning Parameters
        #endregion

        #region Events
        /// <summary>
        /// OnDrag invokes this without a null check, so a handler must be assigned before any tube
        /// is dragged.
        /// </summary>
        public static System.Action<Tube> OnTubeDragged;
        #endregion
        public int _CurrentRotationAngle { get; private set; }
        public int _CurrentRotationIndex { get; set; }
        /// <summary>
        /// The builder fills these flags from the neighbouring cells: index 0 for a neighbour at
        /// y+1, 3 at y-1, 1 at x-1 and 2 at x+1.
        /// </summary>
        public bool[] _Orifices { get; set; }
        public Transform _LastParent { get; set; }
        public bool _ColliderEnabled
        {
            get => GetComponent<Collider>().enabled;
            set => GetComponent<Collider>().enabled = value;
        }

        public override void OnDrag(Transform parent)
        {
            // Unparenting lets the tube follow the pointer. Reapplying the stored angle keeps its
            // rotation, because local rotation equals world rotation once the tube has no parent.
            transform.SetParent(null);
            transform.position = parent.position;
            SetRotation(_CurrentRotationAngle);
            OnTubeDragged.Invoke(this);
        }

        public override void OnDrop(Transform target, IDropReceiver receiver, string id)
        {
            transform.SetParent(_LastParent);
            base.OnDrop(target, receiver, id);
        }

        public void SetRotation(int rotation)
        {
            transform.localRotation = Quaternion.Euler(Vector3.forward * (_CurrentRotationAngle = rotation));
        }

        public void Restart()
        {
            transform.SetParent(null);
            _Orifices = null;
            _LastParent = null;
            _ColliderEnabled = true;
            _CurrentRotationAngle = _CurrentRotationIndex = 0;
            transform.position = Vector3.up * 1000;
            transform.rotation = Quaternion.identity;
        }

        public override void OnDragSound()
        {
            FModHandler.Play("event:/MiniGameSewers/DragPiece");
        }
        public override void OnDropSound()
        {
            FModHandler.Play("event:/MiniGameSewers/DropPieceGood");
        }
        public override void OnInvalidDropSound()
        {
            FModHandler.Play("event:/MiniGameSewers/DropPieceWrong");
        }

    }


}
