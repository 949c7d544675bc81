// Stand-in for UnityEngine.SceneManagement: scenes registered by the host by name and build index, loaded at the end of a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// LoadScene only records one pending load, replacing any earlier one; ProcessPendingLoad then
    /// destroys the scene objects, runs the registered builder, awakens the scene, raises
    /// sceneLoaded and completes the operation, in that order.
    /// </summary>
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active;
        static (int index, AsyncOperation op)? pending;
        internal static bool building;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings => scenes.Count;

        /// <summary>Registers the next build index: <paramref name="build"/> creates the scene's objects, as the scene file would.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex) => Queue(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Queue(IndexOf(sceneName));

        static int IndexOf(string name)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        static AsyncOperation Queue(int index)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("Cannot load scene: Invalid scene build index " + index);
            var op = new AsyncOperation();
            pending = (index, op);
            return op;
        }

        internal static void ProcessPendingLoad()
        {
            if (pending == null) return;
            var (index, op) = pending.Value;
            pending = null;
            Engine.DestroySceneObjects();
            active = new Scene(scenes[index].name, index);
            building = true;
            try { scenes[index].build(); }
            finally { building = false; }
            Engine.AwakenScene();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            op.Complete();
        }

        internal static void Reset()
        {
            pending = null;
            active = default;
            sceneLoaded = null;
        }
    }
}
