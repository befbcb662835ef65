// Stand-in for UnityEngine.AnimationCurve (engine math).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>Curve through keys, cubic Hermite between neighbours, held flat before the first and after the last key.</summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public class AnimationCurve
    {
        /// <summary>Keys in time order.</summary>
        public Keyframe[] keys;

        /// <summary>
        /// This stub has no preWrapMode, postWrapMode or key weights, unlike Unity. Times outside
        /// the keys always give the first or last value, and every segment is unweighted Hermite.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            int last = keys.Length - 1;
            if (time >= keys[last].time)
            {
                return keys[last].value;
            }
            int i = 0;
            while (keys[i + 1].time < time)
            {
                i++;
            }
            Keyframe k0 = keys[i];
            Keyframe k1 = keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value
                + (s3 - 2f * s2 + s) * k0.outTangent * dt
                + (-2f * s3 + 3f * s2) * k1.value
                + (s3 - s2) * k1.inTangent * dt;
        }
    }
}
