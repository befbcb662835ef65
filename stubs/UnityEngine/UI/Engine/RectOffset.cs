// Stand-in for UnityEngine.RectOffset (engine layout padding).
using System;

namespace UnityEngine
{
    /// <summary>Left, right, top and bottom offsets, as used for layout padding.</summary>
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }
}
