// Stand-in for UnityEngine.LayerMask (layer names and bit masks).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>Layer bit mask; names come from the engine's built-in layers plus LayerMask.StandInNames.</summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct LayerMask
    {
        public int value;

        private static readonly Dictionary<string, int> BuiltIn = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };

        /// <summary>Stand-in only: the project's own layers (name to index 0..31), set by the host as the project settings would.</summary>
        public static Dictionary<string, int> StandInNames = new Dictionary<string, int>();

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName)
        {
            if (layerName != null && (BuiltIn.TryGetValue(layerName, out int layer) || StandInNames.TryGetValue(layerName, out layer)))
            {
                return layer;
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
