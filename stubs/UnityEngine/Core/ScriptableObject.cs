// Stand-in for UnityEngine.ScriptableObject (engine data asset base).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A data asset; Resources loads them from JSON (see ResourcesLoader). Awake and OnEnable run on creation.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.Fill(so);
            Engine.AwakeAsset(so);
            return so;
        }
    }
}
