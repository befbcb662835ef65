// Stand-in for UnityEngine.Bounds (engine math).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>Axis-aligned box given by its center and extents (half the size).</summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size
        {
            get => extents * 2f;
            set => extents = value * 0.5f;
        }

        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        /// <summary>
        /// This is private here, while Unity's Bounds.SetMinMax is public. The min and max
        /// properties also have no setters here, unlike Unity.
        /// </summary>
        private void SetMinMax(Vector3 newMin, Vector3 newMax)
        {
            extents = (newMax - newMin) * 0.5f;
            center = newMin + extents;
        }

        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }
}
