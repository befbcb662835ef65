// Stand-in for UnityEngine.MonoBehaviour (engine script base: lifecycle by reflection, coroutines, Invoke).
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Base of the game's scripts. Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy
    /// are found by name (private ones included) and called by the frame loop in <see cref="StandIn"/>.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal Engine.LifeMethods life;
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (owner == null || destroyed || !owner.activeInHierarchy || owner.limbo)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (owner == null || destroyed ? "" : name) + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                Engine.StopCoroutine(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines.ToArray())
            {
                if (c.owner == this && c.root == routine)
                {
                    Engine.StopCoroutine(c);
                }
            }
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        /// <summary>Calls the named method after <paramref name="time"/> seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        public void CancelInvoke() => Engine.CancelInvokes(this, null);

        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
