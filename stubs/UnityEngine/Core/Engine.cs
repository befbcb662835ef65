// Stand-in for the engine's native core: object registry, script lifecycle, coroutine/Invoke scheduling, destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Internal bookkeeping behind GameObject/MonoBehaviour: live objects in creation order, script callbacks
    /// found by reflection (private ones and base-class ones included), coroutines, Invoke calls and
    /// end-of-frame destruction. Exceptions from game code are logged (Debug.LogError) and the frame goes on.
    /// </summary>
    internal static class Engine
    {
        internal const int PhaseOutside = 0;
        internal const int PhaseFixed = 1;
        internal const int PhaseUpdate = 2;
        internal const int PhaseEndOfFrame = 3;

        internal sealed class LifeMethods
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        }

        private sealed class InvokeCall
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, LifeMethods> lifeCache = new Dictionary<Type, LifeMethods>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        internal static int phase;

        internal static IEnumerable<GameObject> LiveObjects() => objects.ToArray();

        internal static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Debug.LogError(e.ToString());
        }

        // ---------------------------------------------------------------- registry

        internal static void AttachRaw(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
        }

        internal static void Register(GameObject go, int sceneHandle)
        {
            go.sceneHandle = sceneHandle;
            objects.Add(go);
        }

        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject o in objects)
            {
                if (o == go)
                {
                    return i;
                }
                if (o.transform.parent == null && o.sceneHandle == go.sceneHandle)
                {
                    i++;
                }
            }
            return -1;
        }

        internal static void SetScene(GameObject go, int handle)
        {
            go.sceneHandle = handle;
            foreach (Transform child in go.transform.children)
            {
                SetScene(child.gameObject, handle);
            }
        }

        /// <summary>Puts a built (limbo) hierarchy into a scene and wakes it if active.</summary>
        internal static void Enliven(GameObject root, int sceneHandle)
        {
            EnlivenTree(root, sceneHandle);
            if (root.activeInHierarchy)
            {
                Activate(root);
            }
        }

        private static void EnlivenTree(GameObject go, int sceneHandle)
        {
            go.limbo = false;
            Register(go, sceneHandle);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    RegisterBehaviour(mb);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                EnlivenTree(child.gameObject, sceneHandle);
            }
        }

        private static void RegisterBehaviour(MonoBehaviour mb)
        {
            mb.life = Life(mb.GetType());
            behaviours.Add(mb);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---------------------------------------------------------------- components

        internal static Component AddComponent(GameObject go, Type type, bool requirements)
        {
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            if (type == typeof(RectTransform))
            {
                return ToRectTransform(go);
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                return null;
            }
            if (requirements)
            {
                AddRequired(go, type);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.Fill(c);
            AttachRaw(go, c);
            if (!go.limbo && c is MonoBehaviour mb)
            {
                RegisterBehaviour(mb);
                if (go.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
            return c;
        }

        // Types whose requirements are being added, so two types that require each other are added once each.
        private static readonly HashSet<(GameObject, Type)> requiring = new HashSet<(GameObject, Type)>();

        internal static void AddRequired(GameObject go, Type type)
        {
            requiring.Add((go, type));
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (t != null && go.GetComponent(t) == null && !requiring.Contains((go, t)))
                    {
                        AddComponent(go, t, true);
                    }
                }
            }
            requiring.Remove((go, type));
        }

        /// <summary>Swaps a plain Transform for a RectTransform, keeping hierarchy and placement.</summary>
        internal static RectTransform ToRectTransform(GameObject go)
        {
            if (go.transform is RectTransform existing)
            {
                return existing;
            }
            Transform old = go.transform;
            var rt = new RectTransform { owner = go };
            rt.localRot = old.localRot;
            rt.localScaleValue = old.localScaleValue;
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                List<Transform> siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = rt;
                rt.children.Add(child);
            }
            rt.localPosition = old.localPos;
            go.components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        // ---------------------------------------------------------------- lifecycle

        internal static LifeMethods Life(Type type)
        {
            if (!lifeCache.TryGetValue(type, out LifeMethods m))
            {
                m = new LifeMethods
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"),
                    FixedUpdate = Find(type, "FixedUpdate"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationQuit = Find(type, "OnApplicationQuit")
                };
                lifeCache[type] = m;
            }
            return m;
        }

        private static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        internal static void Call(object target, MethodInfo method)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                // Here any callback that returns an IEnumerator runs as a coroutine, Awake and
                // Update included, but only when the target is a MonoBehaviour; Unity runs Start
                // this way but not Awake or Update.
                object result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        /// <summary>Awake (once) and OnEnable (if enabled) for a script on an active, live object.</summary>
        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, mb.life.Awake);
            }
            if (!mb.destroyed && mb.enabledValue && !mb.enableCalled && mb.owner.activeInHierarchy)
            {
                mb.enableCalled = true;
                Call(mb, mb.life.OnEnable);
            }
        }

        private static void Sleep(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, mb.life.OnDisable);
            }
        }

        internal static void AwakeAsset(ScriptableObject so)
        {
            LifeMethods m = LifeOf(so.GetType());
            Call(so, m.Awake);
            Call(so, m.OnEnable);
        }

        private static LifeMethods LifeOf(Type type)
        {
            return new LifeMethods
            {
                Awake = FindAny(type, "Awake"),
                OnEnable = FindAny(type, "OnEnable")
            };
        }

        private static MethodInfo FindAny(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        internal static void Activate(GameObject go)
        {
            if (go.destroyed || go.limbo || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.owner.activeSelfValue)
                {
                    Activate(child.owner);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Sleep(mb);
                }
            }
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.owner.activeSelfValue)
                {
                    Deactivate(child.owner);
                }
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
        {
            if (go.limbo || go.destroyed || wasActive == go.activeInHierarchy)
            {
                return;
            }
            if (wasActive)
            {
                Deactivate(go);
            }
            else
            {
                Activate(go);
            }
        }

        internal static void ParentChanged(GameObject go, bool wasActive)
        {
            Transform p = go.transform.parent;
            if (go.limbo || (p != null && p.gameObject.limbo))
            {
                return;
            }
            if (p != null)
            {
                SetScene(go, p.gameObject.sceneHandle);
            }
            HierarchyActiveChanged(go, wasActive);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.owner == null || mb.owner.limbo || mb.destroyed || !mb.owner.activeInHierarchy)
            {
                return;
            }
            if (mb.enabledValue)
            {
                Wake(mb);
            }
            else if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, mb.life.OnDisable);
            }
        }

        /// <summary>Start for the scripts that are awake and enabled but not started yet.</summary>
        internal static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.started && mb.awoken && !mb.destroyed && mb.enabledValue && mb.owner.activeInHierarchy)
                    {
                        mb.started = true;
                        any = true;
                        Call(mb, mb.life.Start);
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        internal static void CallAll(Func<LifeMethods, MethodInfo> pick)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                MethodInfo m = pick(mb.life);
                if (m != null && mb.started && !mb.destroyed && mb.enabledValue && mb.owner.activeInHierarchy)
                {
                    Call(mb, m);
                }
            }
        }

        internal static void ApplicationQuit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed)
                {
                    Call(mb, mb.life.OnApplicationQuit);
                }
            }
        }

        // ---------------------------------------------------------------- messages

        internal static bool Deliver(GameObject go, string methodName, object arg)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return false;
            }
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                {
                    continue;
                }
                MethodInfo m = MessageMethod(c.GetType(), methodName);
                if (m == null)
                {
                    continue;
                }
                any = true;
                Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            return any;
        }

        private static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static MethodInfo MessageMethod(Type type, string name)
        {
            if (!messageCache.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
                        {
                            found = m;
                            if (m.GetParameters().Length == 1)
                            {
                                break;
                            }
                        }
                    }
                }
                messageCache[(type, name)] = found;
            }
            return found;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner == owner)
                {
                    StopCoroutine(c);
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            co.wait = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        StopCoroutine(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if ((y is Coroutine other && other.done) || (y is AsyncOperation op && op.isDone))
                {
                    continue;
                }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                co.waitPhase = phase;
                if (y is WaitForSeconds w)
                {
                    co.resumeAt = Time.time + w.seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co, int now)
        {
            bool later = co.waitFrame < Time.frameCount;
            switch (co.wait)
            {
                case WaitForEndOfFrame _:
                    return now == PhaseEndOfFrame && (later || co.waitPhase < PhaseEndOfFrame);
                case WaitForFixedUpdate _:
                    return now == PhaseFixed && (later || co.waitPhase < PhaseFixed);
            }
            if (now != PhaseUpdate)
            {
                return false;
            }
            switch (co.wait)
            {
                case WaitForSeconds _:
                    return later && Time.time >= co.resumeAt;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return later;
            }
        }

        internal static void RunCoroutines(int now)
        {
            phase = now;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co, now))
                {
                    Advance(co);
                }
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        internal static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (!invokes.Contains(call) || call.due > Time.time)
                {
                    continue;
                }
                if (call.owner.destroyed)
                {
                    invokes.Remove(call);
                    continue;
                }
                if (call.repeat > 0f)
                {
                    call.due += call.repeat;
                }
                else
                {
                    invokes.Remove(call);
                }
                MethodInfo m = Find(call.owner.GetType(), call.method) ?? MessageMethod(call.owner.GetType(), call.method);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.method + " couldn't be called.");
                    continue;
                }
                Call(call.owner, m, null);
            }
        }

        // ---------------------------------------------------------------- destruction

        internal static void ScheduleDestroy(Object obj, float due)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, due));
        }

        internal static void RunDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                var due = pendingDestroy.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0)
                {
                    return;
                }
                pendingDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due)
                {
                    if (!p.Key.destroyed)
                    {
                        DestroyNow(p.Key);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed (" + t.name + ").");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && !c.owner.limbo)
            {
                Sleep(mb);
                if (mb.awoken)
                {
                    Call(mb, mb.life.OnDestroy);
                }
                Forget(mb);
            }
            c.owner.components.Remove(c);
            c.destroyed = true;
        }

        private static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            StopCoroutines(mb);
            CancelInvokes(mb, null);
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (!go.limbo && go.activeInHierarchy)
            {
                Deactivate(go);
            }
            if (go.destroyed)
            {
                return;
            }
            go.transform.parentTransform?.children.Remove(go.transform);
            go.transform.parentTransform = null;
            DestroyTree(go);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !go.limbo)
                {
                    if (mb.awoken && !mb.destroyed)
                    {
                        Call(mb, mb.life.OnDestroy);
                    }
                    Forget(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>Destroys every root object of the scene (a single-mode load).</summary>
        internal static void DestroyScene(int handle)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.sceneHandle == handle && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
        }

        /// <summary>Destroys everything and forgets every scheduled call (StandIn.Reset).</summary>
        internal static void Reset()
        {
            // OnDestroy may create objects (a singleton's Instance), so destroy until none are left.
            for (int round = 0; round < 5 && objects.Count > 0; round++)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.destroyed && go.transform.parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            phase = PhaseOutside;
        }
    }
}
