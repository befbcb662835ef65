// Stand-in for UnityEngine.Animations constraints (PositionConstraint, ParentConstraint, ConstraintSource, Axis).
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    /// <summary>Axes, as flags.</summary>
    [System.Flags]
    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4
    }

    /// <summary>A constraint source: a transform and its weight.</summary>
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    /// <summary>Position constraint component (kept state only; the constrained transform is not moved).</summary>
    public class PositionConstraint : Behaviour
    {
    }

    /// <summary>Parent constraint keeping its sources, weight and active flag (the transform is not moved).</summary>
    public class ParentConstraint : Behaviour
    {
        private readonly List<ConstraintSource> sources = new List<ConstraintSource>();

        public bool constraintActive { get; set; }
        public float weight { get; set; } = 1f;
        public int sourceCount => sources.Count;

        public ConstraintSource GetSource(int index) => sources[index];

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }

        public void RemoveSource(int index) => sources.RemoveAt(index);
    }
}
