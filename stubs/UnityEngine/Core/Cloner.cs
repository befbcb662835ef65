// Stand-in for the engine's Instantiate: clones a GameObject tree (or an asset) by copying serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies objects like the engine's serializer does. Game types: public and [SerializeField] fields that are
    /// not static/readonly/[NonSerialized], of serializable types (primitives, enums, strings, engine objects,
    /// engine structs, [Serializable] classes/structs, arrays and List&lt;T&gt; of those). Stand-in types (this
    /// assembly): every instance field except delegates and [NonSerialized] ones. References to objects inside
    /// the cloned tree are remapped to their clones; other engine objects are shared; serializable class
    /// values are copied deeply.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Assembly stubs = typeof(Cloner).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return CloneAsset(original);
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = BuildTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map, 0);
                }
            }
            Transform t = clone.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
                if (worldSpace && position == null)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            else if (position == null)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            if (position != null)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            int scene = parent != null && !parent.gameObject.limbo ? parent.gameObject.sceneHandle : SceneManagement.SceneManager.ActiveHandle;
            Engine.Enliven(clone, scene);
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject BuildTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true)
            {
                tag = source.tag,
                layer = source.layer,
                activeSelfValue = source.activeSelfValue
            };
            Transform st = source.transform;
            Transform ct = st is RectTransform srt ? CopyRect(go, srt) : go.transform;
            ct.localPos = st.localPos;
            ct.localRot = st.localRot;
            ct.localScaleValue = st.localScaleValue;
            map[source] = go;
            map[st] = ct;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Engine.AttachRaw(go, copy);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledValue = b.enabledValue;
                }
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = BuildTree(child.gameObject, map);
                cc.transform.parentTransform = ct;
                ct.children.Add(cc.transform);
            }
            return go;
        }

        private static RectTransform CopyRect(GameObject go, RectTransform source)
        {
            RectTransform rt = Engine.ToRectTransform(go);
            rt.CopyLayout(source);
            return rt;
        }

        private static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so)
            {
                Engine.AwakeAsset(so);
            }
            return copy;
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth + 1));
            }
        }

        /// <summary>The fields that the engine's serializer would keep for this type (see class summary).</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] found))
            {
                return found;
            }
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (IsCoreBase(t))
                {
                    continue;
                }
                bool stub = t.Assembly == stubs;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (stub || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)))
                    {
                        list.Add(f);
                    }
                }
            }
            found = list.ToArray();
            fieldCache[type] = found;
            return found;
        }

        private static bool IsCoreBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) ||
            t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            // A list or array whose elements are lists or arrays (List<int[]>, int[][]) passes
            // these checks, so such fields are copied here; Unity's serializer does not serialize
            // nested containers and leaves those fields out.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.Assembly == stubs)
            {
                return true;
            }
            string asm = t.Assembly.GetName().Name;
            bool framework = asm == "System.Private.CoreLib" || asm.StartsWith("System.") || asm == "netstandard" || asm == "mscorlib";
            return !framework && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            if (value is Delegate)
            {
                return null;
            }
            // A plain class object that is reached twice maps to its single copy, so shared
            // references stay shared in the clone; Unity's serializer gives each field its own
            // copy of a [Serializable] class value.
            if (!t.IsValueType && map.TryGetValue(value, out object seen))
            {
                return seen;
            }
            if (depth > 10)
            {
                return t.IsValueType ? value : null;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            if (value is IDictionary dict && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (DictionaryEntry e in dict)
                {
                    copy[e.Key] = CloneValue(e.Value, map, depth + 1);
                }
                return copy;
            }
            if (t.IsValueType && t.Assembly == stubs)
            {
                return value;
            }
            if (t.Assembly == stubs || IsSerializable(t))
            {
                object copy = t.IsValueType ? value : New(t);
                if (!t.IsValueType)
                {
                    map[value] = copy;
                }
                CopyFields(value, copy, map, depth);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Gives each serialized field of a [Serializable] plain class type (not an engine object, string, array or
        /// list) that is still null a new instance, and fills those instances the same way up to the serializer's depth
        /// limit: the engine's serializer has no null for such fields. Field initializers' values are kept.
        /// </summary>
        internal static void Fill(object target, int depth = 0)
        {
            if (depth > 10)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.DeclaringType.Assembly == stubs || !t.IsClass || t.IsArray || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
                    (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || !IsSerializable(t) ||
                    !t.IsDefined(typeof(SerializableAttribute), false))
                {
                    continue;
                }
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = New(t);
                    f.SetValue(target, value);
                }
                Fill(value, depth + 1);
            }
        }

        internal static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }
}
