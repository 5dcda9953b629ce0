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
        internal int buildIndex = -1;
        internal bool loaded;
        // Objects of a scene that is being built get no messages until the build ends.
        internal bool building;
        // The prefab scene: never loaded, never searched.
        internal bool isPrefabs;
    }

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

        public string path
        {
            get { return data == null ? null : "Assets/Scenes/" + data.name + ".unity"; }
        }

        public int buildIndex
        {
            get { return data == null ? -1 : data.buildIndex; }
        }

        public bool isLoaded
        {
            get { return data != null && data.loaded; }
        }

        public int handle
        {
            get { return data == null ? 0 : data.handle; }
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public bool IsValid()
        {
            return data != null && !data.isPrefabs;
        }

        public GameObject[] GetRootGameObjects()
        {
            return Engine.RootsOf(data).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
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
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static void RaiseLoaded(SceneData scene, LoadSceneMode mode)
        {
            if (sceneLoaded != null)
                sceneLoaded(new Scene(scene), mode);
        }

        internal static void RaiseUnloaded(SceneData scene)
        {
            if (sceneUnloaded != null)
                sceneUnloaded(new Scene(scene));
        }

        internal static void RaiseActiveChanged(SceneData from, SceneData to)
        {
            if (activeSceneChanged != null)
                activeSceneChanged(new Scene(from), new Scene(to));
        }

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        public static int sceneCount
        {
            get { return Engine.LoadedScenes().Count; }
        }

        public static int sceneCountInBuildSettings
        {
            get { return Engine.RegisteredSceneNames().Count; }
        }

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
                if (s.name == name)
                    return new Scene(s);
            }
            return new Scene(null);
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(Engine.LoadedScenes()[index]);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.QueueLoad(sceneName, mode);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Engine.QueueLoad(Engine.SceneNameAt(sceneBuildIndex), mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.QueueLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Engine.QueueLoad(Engine.SceneNameAt(sceneBuildIndex), mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Engine.QueueUnload(GetSceneByName(sceneName).data);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return Engine.QueueUnload(scene.data);
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            return UnloadSceneAsync(Engine.SceneNameAt(sceneBuildIndex));
        }
    }
}
