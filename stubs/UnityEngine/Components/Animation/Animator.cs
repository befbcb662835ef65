// Stand-in for UnityEngine.Animator (engine animation; keeps parameters and the played state).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its parameters (bools, floats, triggers) and the state last given to Play. There is no
    /// state graph: a trigger stays set (GetBool reads it) until reset, and states change only by Play.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private string stateName = "";
        private float stateStart;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void SetTrigger(string name) => bools[StringToHash(name)] = true;

        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;

        public bool GetBool(string name) => bools.TryGetValue(StringToHash(name), out bool v) ? v : false;

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;

        public float GetFloat(string name) => floats.TryGetValue(StringToHash(name), out float v) ? v : 0f;

        public void Play(string stateName)
        {
            this.stateName = stateName;
            stateStart = Time.time;
        }

        /// <summary>The state last played, with normalizedTime advancing with scaled time and speed.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = 1f;
            if (runtimeAnimatorController != null)
            {
                foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                {
                    if (clip != null && clip.name == stateName)
                    {
                        length = clip.length;
                    }
                }
            }
            float normalized = length > 0f ? (Time.time - stateStart) * speed / length : 0f;
            return new AnimatorStateInfo(stateName, length, speed, normalized);
        }
    }
}
