// Stand-in for the Unity engine's scene manager: each scene is built by a function that the host
// registers under the scene's name (or a prefix followed by a number); loads finish at the frame's end.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get; internal set; }
    }

    /// <summary>
    /// No isDone, progress or allowSceneActivation here, unlike Unity's AsyncOperation.
    /// </summary>
    public class AsyncOperation { }

    public static class SceneManager
    {
        static Dictionary<string, Action<string>> builders = new Dictionary<string, Action<string>>();
        static List<Scene> loaded = new List<Scene>();
        static List<(string name, LoadSceneMode mode, bool unload)> pending = new List<(string, LoadSceneMode, bool)>();
        internal static Scene activeScene;
        internal static Scene sceneBeingBuilt;
        internal static bool building;
        internal static Scene dontDestroyOnLoad = new Scene { name = "DontDestroyOnLoad", isLoaded = true };

        /// <summary>Host: the function that builds the scene of that name, or of that prefix and a number.</summary>
        public static void Register(string nameOrPrefix, Action<string> build) { builders[nameOrPrefix] = build; }

        public static Scene GetActiveScene() => activeScene;
        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => loaded[index];

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, mode, false);

        /// <summary>
        /// Outside a frame the load runs at once; otherwise it runs at the frame's end, unlike
        /// Unity, which loads over several frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, mode, false);

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!loaded.Any(s => s.name == sceneName) && !pending.Any(p => p.name == sceneName && !p.unload))
                throw new ArgumentException("Scene to unload is invalid");
            return Queue(sceneName, LoadSceneMode.Additive, true);
        }

        static AsyncOperation Queue(string sceneName, LoadSceneMode mode, bool unload)
        {
            if (!unload && Builder(sceneName) == null)
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            pending.Add((sceneName, mode, unload));
            if (!Engine.inFrame) ProcessPending();
            return new AsyncOperation();
        }

        static Action<string> Builder(string sceneName)
        {
            if (builders.TryGetValue(sceneName, out Action<string> build)) return build;
            return builders.Where(b => sceneName.StartsWith(b.Key) && sceneName.Length > b.Key.Length && sceneName.Substring(b.Key.Length).All(char.IsDigit))
                .Select(b => b.Value).FirstOrDefault();
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (sceneName, mode, unload) = pending[0];
                pending.RemoveAt(0);
                if (unload) Unload(sceneName);
                else Load(sceneName, mode);
            }
        }

        static void Unload(string sceneName)
        {
            Scene scene = loaded.FirstOrDefault(s => s.name == sceneName);
            if (scene == null) return;
            foreach (GameObject go in Engine.objects.Where(o => o.scene == scene).ToArray()) Engine.DestroyNow(go);
            scene.isLoaded = false;
            loaded.Remove(scene);
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.objects.Where(o => o.scene != dontDestroyOnLoad).ToArray()) Engine.DestroyNow(go);
                foreach (Scene s in loaded) s.isLoaded = false;
                loaded.Clear();
            }
            var scene = new Scene { name = sceneName, isLoaded = true };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene == null || !activeScene.isLoaded) activeScene = scene;
            sceneBeingBuilt = scene;
            building = true;
            try
            {
                Builder(sceneName)(sceneName);
            }
            finally
            {
                building = false;
                sceneBeingBuilt = null;
            }
            Debug.Log("[Scene] " + sceneName + " loaded" + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
            // Every Awake of the scene runs before any Start.
            foreach (GameObject go in Engine.objects.Where(o => o.scene == scene && o.transform.parent == null).ToArray())
                Engine.AwakeTree(go);
            Engine.ProcessDestroys();
        }
    }
}
