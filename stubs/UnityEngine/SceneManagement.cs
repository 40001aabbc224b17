// Stand-in for UnityEngine.SceneManagement: scenes are not files here; the host registers a builder per scene
// name, and loading one (at the start of the next frame) destroys what DontDestroyOnLoad did not keep, runs the
// builder, then Awake/OnEnable and sceneLoaded. Part of the engine stand-in (see README); not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes come from builders registered by name. A load is only queued; ProcessLoads later runs
    /// each request whose operation allows activation, removing unkept root objects in Single mode,
    /// building the scene and then raising sceneLoaded.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal const int DontDestroyHandle = -1;
        internal readonly int handle;

        internal Scene(int handle, string name, int buildIndex)
        {
            this.handle = handle;
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
        public bool isLoaded => handle != 0 && SceneManager.loaded.Contains(this);
        public bool IsValid() => handle != 0;
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> requests = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        static int nextHandle = 1;

        static SceneManager() => ResetScenes();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host: the builder that creates a scene's objects; build indices follow the order of registration.</summary>
        public static void Register(string name, Action builder)
        {
            builders.RemoveAll(b => b.Key == name);
            builders.Add(new KeyValuePair<string, Action>(name, builder));
        }

        public static Scene GetActiveScene() => Engine.activeScene;
        public static Scene GetSceneByName(string name) => loaded.LastOrDefault(s => s.name == name);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // An unregistered name throws ArgumentException in this stub, while Unity logs an
            // error instead of throwing.
            if (builders.All(b => b.Key != sceneName))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            var op = new AsyncOperation();
            requests.Add((sceneName, mode, op));
            return op;
        }

        internal static Scene SceneOf(int handle) =>
            handle == Scene.DontDestroyHandle ? new Scene(handle, "DontDestroyOnLoad", -1) : loaded.FirstOrDefault(s => s.handle == handle);

        internal static void ProcessLoads()
        {
            foreach (var request in requests.ToArray())
            {
                if (!request.op.allowSceneActivation)
                    continue;
                requests.Remove(request);
                int index = builders.FindIndex(b => b.Key == request.name);
                if (request.mode == LoadSceneMode.Single)
                {
                    foreach (GameObject go in Engine.SceneObjects())
                        if (go.transform.parent == null && go.sceneHandle != Scene.DontDestroyHandle)
                            Engine.DestroyNow(go);
                    loaded.Clear();
                }
                var scene = new Scene(++nextHandle, request.name, index);
                loaded.Add(scene);
                Scene previous = Engine.activeScene;
                Engine.activeScene = scene;
                Engine.Build(() => { builders[index].Value(); return 0; });
                if (request.mode == LoadSceneMode.Additive && previous.IsValid())
                    Engine.activeScene = previous;
                sceneLoaded?.Invoke(scene, request.mode);
                request.op.Finish();
            }
        }

        internal static void ResetScenes()
        {
            requests.Clear();
            loaded.Clear();
            Engine.activeScene = new Scene(1, string.Empty, -1);
            loaded.Add(Engine.activeScene);
        }
    }
}
