// Stand-in for UnityEngine.RectTransform (engine UI layout rectangle).
namespace UnityEngine
{
    /// <summary>
    /// A Transform placed by anchors within its parent's rect. The anchored position is stored, and the
    /// local position follows from it: localPosition = anchor reference point + anchoredPosition, where
    /// the reference point lies between the anchors (at the pivot fraction) inside the parent rect.
    /// Without a RectTransform parent, the parent rect is a point at the origin.
    /// </summary>
    public class RectTransform : Transform
    {
        private Vector2 anchored;
        private Vector2 size = new Vector2(100f, 100f);
        private Vector2 min = new Vector2(0.5f, 0.5f);
        private Vector2 max = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        private Rect ParentRect => parentTransform is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        private Vector2 ReferencePoint
        {
            get
            {
                Rect pr = ParentRect;
                float fx = min.x + (max.x - min.x) * pivotValue.x;
                float fy = min.y + (max.y - min.y) * pivotValue.y;
                return new Vector2(pr.x + pr.width * fx, pr.y + pr.height * fy);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 r = ReferencePoint;
            return new Vector3(r.x + anchored.x, r.y + anchored.y, localPos.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 r = ReferencePoint;
            anchored = new Vector2(value.x - r.x, value.y - r.y);
            localPos = new Vector3(0f, 0f, value.z);
        }

        public Vector2 anchoredPosition
        {
            get => anchored;
            set => anchored = value;
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchored.x, anchored.y, localPos.z);
            set
            {
                anchored = new Vector2(value.x, value.y);
                localPos = new Vector3(0f, 0f, value.z);
            }
        }

        public Vector2 sizeDelta
        {
            get => size;
            set => size = value;
        }

        public Vector2 anchorMin
        {
            get => min;
            set => min = value;
        }

        public Vector2 anchorMax
        {
            get => max;
            set => max = value;
        }

        public Vector2 pivot
        {
            get => pivotValue;
            set => pivotValue = value;
        }

        public Vector2 offsetMin
        {
            get => new Vector2(anchored.x - size.x * pivotValue.x, anchored.y - size.y * pivotValue.y);
            set
            {
                Vector2 o = offsetMin;
                Vector2 d = new Vector2(value.x - o.x, value.y - o.y);
                size = new Vector2(size.x - d.x, size.y - d.y);
                anchored = new Vector2(anchored.x + d.x * (1f - pivotValue.x), anchored.y + d.y * (1f - pivotValue.y));
            }
        }

        public Vector2 offsetMax
        {
            get => new Vector2(anchored.x + size.x * (1f - pivotValue.x), anchored.y + size.y * (1f - pivotValue.y));
            set
            {
                Vector2 o = offsetMax;
                Vector2 d = new Vector2(value.x - o.x, value.y - o.y);
                size = new Vector2(size.x + d.x, size.y + d.y);
                anchored = new Vector2(anchored.x + d.x * pivotValue.x, anchored.y + d.y * pivotValue.y);
            }
        }

        /// <summary>The rectangle in local space: parent size times the anchor span, plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = pr.width * (max.x - min.x) + size.x;
                float h = pr.height * (max.y - min.y) + size.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++)
            {
                corners[i] = TransformPoint(corners[i]);
            }
        }

        internal void CopyLayout(RectTransform from)
        {
            anchored = from.anchored;
            size = from.size;
            min = from.min;
            max = from.max;
            pivotValue = from.pivotValue;
        }
    }
}
