// Stand-in for UnityEngine.GameObject (engine scene object: components, active state, tags, layers, lookups).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A scene object holding its components; the first component is always its Transform.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        // True while the object is not part of any scene (a Resources prefab, or a clone being built).
        internal bool limbo;
        internal int sceneHandle;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool limbo)
        {
            this.name = name;
            this.limbo = limbo;
            Engine.AttachRaw(this, new Transform());
            if (!limbo)
            {
                Engine.Register(this, SceneManagement.SceneManager.ActiveHandle);
            }
        }

        private string tagValue = "Untagged";

        public Transform transform
        {
            get
            {
                Alive();
                return (Transform)components[0];
            }
        }

        public GameObject gameObject => this;

        public string tag
        {
            get
            {
                Alive();
                return tagValue;
            }
            set
            {
                Alive();
                // Any string is stored here, including one never defined as a tag, whereas Unity
                // rejects an undefined tag with an error instead of assigning it.
                tagValue = value;
            }
        }

        /// <summary>
        /// This auto-property takes any int, whereas Unity accepts only layers in the range 0 to 31
        /// and logs an error for other values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get
            {
                Alive();
                return activeSelfValue;
            }
        }

        public bool activeInHierarchy
        {
            get
            {
                Alive();
                return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            Alive();
            if (value == activeSelfValue)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Engine.HierarchyActiveChanged(this, was);
        }

        public Component AddComponent(Type componentType)
        {
            Alive();
            return Engine.AddComponent(this, componentType, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            Alive();
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            Alive();
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transform.children)
            {
                Component found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            Alive();
            var list = new List<T>();
            CollectInChildren(this, list, includeInactive);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                CollectInChildren(child.gameObject, list, includeInactive);
            }
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            Alive();
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    list.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Alive();
            if (!Engine.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Alive();
            if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        private static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            bool any = Engine.Deliver(go, methodName, parameter);
            foreach (Transform child in go.transform.children.ToArray())
            {
                any |= Broadcast(child.gameObject, methodName, parameter);
            }
            return any;
        }

        /// <summary>Active object by name, or by path "Root/Child" from a root object.</summary>
        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (slash < 0 && go.name == name)
                {
                    return go;
                }
                if (slash >= 0 && go.transform.parent == null && go.name == name.Substring(0, slash))
                {
                    Transform t = go.transform.Find(name.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// An undefined tag simply matches nothing and gives null in this stub, whereas Unity
        /// throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, whereas Unity throws a
        /// UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }
}
