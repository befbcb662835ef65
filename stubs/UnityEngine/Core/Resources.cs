// Stand-in for UnityEngine.Resources (engine asset loading from the Resources folder; see ResourcesLoader for formats).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from files under StandIn.ResourcesRoot. Paths are relative, without extension, and matched
    /// without regard to case. The same asset object is returned on every load.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)ResourcesLoader.Load(path, typeof(T));

        public static Object Load(string path) => ResourcesLoader.Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance) => ResourcesLoader.Load(path, systemTypeInstance);

        /// <summary>Every asset of the type in the folder and its subfolders, by file name order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (string asset in ResourcesLoader.AssetsIn(path))
            {
                if (ResourcesLoader.Load(asset, typeof(T)) is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        /// <summary>Objects of the type in the scenes (inactive ones included) and in the loaded assets.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T), true))
            {
                list.Add((T)o);
            }
            foreach (Object o in ResourcesLoader.LoadedObjects())
            {
                if (o is T t && !o.destroyed)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }
    }
}
