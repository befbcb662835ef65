// Stand-in only: the host's handle on the engine stand-in (frame loop, reset, input, resources folder, scenes).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// What the engine itself would do, driven by the host (tests, example). One Frame(dt) runs, in order:
    /// clock advance, queued actions (Enqueue), scene loads reaching 0.9, Start of new scripts, FixedUpdate steps
    /// (fixedDeltaTime of scaled time each) with WaitForFixedUpdate coroutines, Update, due Invoke calls,
    /// coroutines, LateUpdate, OnFrame, WaitForEndOfFrame coroutines, end-of-frame Destroy, scene activation,
    /// and the end of this frame's key/button Down and Up.
    /// </summary>
    public static class StandIn
    {
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private static string resourcesRoot;

        static StandIn()
        {
            Application.quitting += Engine.ApplicationQuit;
        }

        /// <summary>Raised once a frame after LateUpdate, for stand-ins that need ticking.</summary>
        public static event Action OnFrame;

        /// <summary>Raised at the end of Reset, for stand-ins that keep state of their own.</summary>
        public static event Action OnReset;

        /// <summary>How many times Reset ran: work started before a reset must not land after it.</summary>
        internal static int Resets { get; private set; }

        /// <summary>Scene names by build index (LoadScene(int), Scene.buildIndex).</summary>
        public static List<string> BuildScenes { get; set; } = new List<string>();

        /// <summary>Folder read by Resources (default: "Resources" beside the program).</summary>
        public static string ResourcesRoot
        {
            get => resourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set
            {
                resourcesRoot = value;
                ResourcesLoader.Reset();
            }
        }

        /// <summary>Runs the action on the main thread at the start of the next frame (thread-safe).</summary>
        public static void Enqueue(Action action) => queue.Enqueue(action);

        public static void Frame(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out Action action); n--)
            {
                Engine.Safe(action);
            }
            SceneManagement.SceneManager.BeginFrame();
            Engine.phase = Engine.PhaseUpdate;
            Engine.RunStarts();
            for (int steps = 0; Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f; steps++)
            {
                if (steps >= 10)
                {
                    Time.fixedTime = Time.time;
                    break;
                }
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Engine.phase = Engine.PhaseFixed;
                Engine.CallAll(m => m.FixedUpdate);
                Engine.RunCoroutines(Engine.PhaseFixed);
                Time.inFixedStep = false;
            }
            Engine.phase = Engine.PhaseUpdate;
            Engine.CallAll(m => m.Update);
            Engine.RunInvokes();
            Engine.RunCoroutines(Engine.PhaseUpdate);
            Engine.CallAll(m => m.LateUpdate);
            Engine.Safe(() => OnFrame?.Invoke());
            Engine.RunCoroutines(Engine.PhaseEndOfFrame);
            Engine.RunDestroys();
            SceneManagement.SceneManager.EndFrame();
            Input.EndFrame();
            Engine.phase = Engine.PhaseOutside;
        }

        /// <summary>Runs frames of dt until the given seconds of unscaled time have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float elapsed = 0f; elapsed < seconds - 1e-6f; elapsed += dt)
            {
                Frame(dt);
            }
        }

        /// <summary>Runs frames until the condition holds (true) or maxSeconds of unscaled time have passed (false).</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 10f, float dt = 1f / 60f)
        {
            for (float elapsed = 0f; !condition(); elapsed += dt)
            {
                if (elapsed >= maxSeconds)
                {
                    return false;
                }
                Frame(dt);
            }
            return true;
        }

        /// <summary>
        /// Destroys every object (OnDisable/OnDestroy run), forgets coroutines, Invoke calls, queued actions,
        /// scene loads and scene event listeners, clears input and the Resources cache, resets the clock and
        /// Application/Screen, and opens one scene (the given name, else BuildScenes[0], else "").
        /// </summary>
        public static void Reset(string sceneName = null)
        {
            Resets++;
            Engine.Reset();
            while (queue.TryDequeue(out _))
            {
            }
            Time.Reset();
            Input.Reset();
            ResourcesLoader.Reset();
            SceneManagement.SceneManager.Reset(sceneName);
            Application.StandInReset();
            Application.quitting += Engine.ApplicationQuit;
            OnReset?.Invoke();
        }

        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);

        /// <summary>Sets what GetAxis and GetAxisRaw return for the axis ("Horizontal", "Vertical", ...).</summary>
        public static void SetAxis(string axisName, float value) => Input.SetAxis(axisName, value);

        public static void SetMouse(Vector3 position) => Input.mousePosition = position;

        /// <summary>Presses or releases a mouse button (0 left, 1 right, 2 middle), optionally moving the mouse first.</summary>
        public static void SetMouseButton(int button, bool down, Vector3? position = null)
        {
            if (position != null)
            {
                Input.mousePosition = position.Value;
            }
            Input.SetMouseButton(button, down);
        }

        /// <summary>The touches Input reports until changed (none: no arguments).</summary>
        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

        /// <summary>Sends a message (e.g. "OnTriggerEnter" with the other collider) to the object's scripts, as the engine would.</summary>
        public static void Send(GameObject target, string message, object arg = null) =>
            target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }
}
