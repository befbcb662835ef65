// Stand-in for UnityEngine.AnimatorStateInfo (engine animation).
namespace UnityEngine
{
    /// <summary>A snapshot of an Animator's current state.</summary>
    public struct AnimatorStateInfo
    {
        private readonly string name;

        internal AnimatorStateInfo(string name, float length, float speed, float normalizedTime)
        {
            this.name = name;
            this.length = length;
            this.speed = speed;
            this.normalizedTime = normalizedTime;
        }

        public float length { get; }
        public float speed { get; }
        public float normalizedTime { get; }

        /// <summary>
        /// Only the exact name given to Play matches; Unity also accepts "Layer.State".
        /// </summary>
        public bool IsName(string name) => this.name == name;
    }
}
