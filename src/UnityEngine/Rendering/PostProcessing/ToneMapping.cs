/*
 * Internal serializable enum in the post-processing namespace, with None=0 and LinearACES=1.
 */
using System;

namespace UnityEngine.Rendering.PostProcessing {
    [Serializable]
    internal enum ToneMapping {
        None,
        LinearACES
    }
}
