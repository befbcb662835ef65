// Stand-in for UnityEngine.MaterialPropertyBlock (engine per-renderer material overrides).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Per-renderer property overrides kept by property id; renderers copy it in and out.</summary>
    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> Values { get; private set; } = new Dictionary<int, object>();

        public void SetFloat(string name, float value) => Values[Shader.PropertyToID(name)] = value;

        public float GetFloat(string name) => Values.TryGetValue(Shader.PropertyToID(name), out object v) && v is float f ? f : 0f;

        public void Clear() => Values.Clear();

        internal void CopyFrom(Dictionary<int, object> values) => Values = new Dictionary<int, object>(values);
    }
}
