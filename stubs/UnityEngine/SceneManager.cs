// Stand-in for UnityEngine.SceneManagement: scenes built by code registered with Engine.RegisterScene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    // The engine's record of one loaded (or prefab/limbo) scene.
    internal sealed class SceneData
    {
        private static int nextHandle = 1;
        internal readonly int handle = nextHandle++;
        internal string name;
        internal bool loaded;
        // Objects of a scene that is being built get no messages until the build ends.
        internal bool building;
        // The prefab scene: never loaded, never searched.
        internal bool isPrefabs;
    }

    /// <summary>
    /// Lacks Unity's IsValid and isLoaded members.
    /// </summary>
    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data == null ? null : data.name; }
        }

        public int handle
        {
            get { return data == null ? 0 : data.handle; }
        }

        public bool Equals(Scene other) { return data == other.data; }
        public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
        public override int GetHashCode() { return handle; }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Engine.ActiveScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded)
            {
                Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
                return false;
            }
            Engine.SetActiveScene(scene.data);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in Engine.LoadedScenes())
            {
                // Exact, case-sensitive name match; Unity ignores case and also accepts a
                // build-settings path.
                if (s.name == name)
                    return new Scene(s);
            }
            return new Scene(null);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.QueueLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.QueueLoad(sceneName, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Engine.QueueUnload(GetSceneByName(sceneName).data);
        }
    }
}
