// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): scene switching without scene files.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene load treats the scenes already open.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>A handle to a loaded (or once loaded) scene.</summary>
    public struct Scene
    {
        internal int handle;

        public string name { get; internal set; }

        public int buildIndex { get; internal set; }

        public override string ToString() => name;
    }

    /// <summary>
    /// Scenes are not written: loading one (at the end of the frame) destroys the root objects of the old
    /// scene (except DontDestroyOnLoad ones), makes a new empty scene active and raises sceneUnloaded and
    /// sceneLoaded. The host then builds the objects the job needs. Build indices map to StandIn.BuildScenes.
    /// LoadSceneAsync reaches progress 0.9 at the next frame and activates at the end of the first frame in
    /// which allowSceneActivation is true.
    /// </summary>
    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;

        private sealed class Request
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
            public bool ready;
        }

        private static readonly Dictionary<int, Scene> loaded = new Dictionary<int, Scene>();
        private static readonly List<Request> requests = new List<Request>();
        private static int nextHandle;
        private static Scene active;

        static SceneManager()
        {
            Reset(null);
        }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        internal static int ActiveHandle => active.handle;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            requests.Add(new Request { name = sceneName, mode = mode, ready = true });
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(NameOf(sceneBuildIndex), mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var request = new Request { name = sceneName, mode = mode, operation = new AsyncOperation() };
            requests.Add(request);
            return request.operation;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(NameOf(sceneBuildIndex), mode);

        private static string NameOf(int index) => StandIn.BuildScenes[index];

        /// <summary>Start of a frame: loads asked for in earlier frames are loaded up to 0.9.</summary>
        internal static void BeginFrame()
        {
            foreach (Request r in requests)
            {
                if (!r.ready)
                {
                    r.ready = true;
                    r.operation.progress = 0.9f;
                }
            }
        }

        /// <summary>End of a frame: ready loads whose activation is allowed are made.</summary>
        internal static void EndFrame()
        {
            while (requests.Count > 0)
            {
                Request r = requests[0];
                if (!r.ready || (r.operation != null && !r.operation.allowSceneActivation))
                {
                    return;
                }
                requests.RemoveAt(0);
                Activate(r);
            }
        }

        private static void Activate(Request r)
        {
            var scene = new Scene { handle = ++nextHandle, name = r.name, buildIndex = StandIn.BuildScenes.IndexOf(r.name) };
            if (r.mode == LoadSceneMode.Single)
            {
                // The new scene is active first, so objects made by OnDestroy handlers land in it.
                var old = new List<Scene>(loaded.Values);
                loaded.Clear();
                loaded[scene.handle] = scene;
                active = scene;
                foreach (Scene s in old)
                {
                    Engine.DestroyScene(s.handle);
                }
                foreach (Scene s in old)
                {
                    Engine.Safe(() => sceneUnloaded?.Invoke(s));
                }
            }
            else
            {
                loaded[scene.handle] = scene;
            }
            Engine.Safe(() => sceneLoaded?.Invoke(scene, r.mode));
            r.operation?.StandInComplete();
        }

        /// <summary>Back to one open scene (the given name, else the first build scene, else "").</summary>
        internal static void Reset(string sceneName)
        {
            sceneName = sceneName ?? (StandIn.BuildScenes.Count > 0 ? StandIn.BuildScenes[0] : "");
            requests.Clear();
            loaded.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            active = new Scene { handle = ++nextHandle, name = sceneName, buildIndex = StandIn.BuildScenes.IndexOf(sceneName) };
            loaded[active.handle] = active;
        }
    }
}
