// Stand-in for UnityEngine.RuntimeAnimatorController (engine animation asset).
namespace UnityEngine
{
    /// <summary>Animator controller asset: a name and the clips it holds.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
