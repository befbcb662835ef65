// Stand-in for UnityEngine.AnimationClip (engine animation asset).
namespace UnityEngine
{
    /// <summary>Animation clip asset with a settable length (1 second by default).</summary>
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }
}
