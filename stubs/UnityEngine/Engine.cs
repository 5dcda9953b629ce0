// Stand-in for the Unity player loop: the host/test API of this engine stand-in.
//
// Engine is not part of Unity's API. It does what the Unity player does around the scripts, and
// lets a host program or a test drive it:
//   Engine.RegisterScene(string name, Action build)  build() creates the scene's objects when the
//                                                    scene loads (objects made meanwhile go into it).
//   Engine.Reset()                      destroys every object (DontDestroyOnLoad ones and prefabs too;
//                                       live ones get OnDisable/OnDestroy), clears pending loads,
//                                       coroutines and destroys, sets game time and frame
//                                       count to 0, time scale to 1, targetFrameRate to -1, clears input,
//                                       and reloads PlayerPrefs from the current GAME_DATA_DIR.
//                                       Registered scenes are kept.
//   Engine.Frame()                      runs one frame: pending scene loads/unloads, Start,
//                                       OnMouseDown (3D collider under the mouse), Update, coroutines,
//                                       LateUpdate, OnPostRender (main camera),
//                                       WaitForEndOfFrame, destroys due, input Down cleared, time
//                                       advanced by Time.deltaTime.
//   Engine.RunSeconds(float seconds)    frames for that much game time (unscaled frame steps).
//   Engine.RunUntil(Func<bool> condition, float realSecondsMax = 20)
//                                       frames, each followed by a short real-time sleep (the network
//                                       runs in real time), until condition() holds; returns it.
//   Engine.MakePrefab(string name)      a GameObject kept outside every scene: no messages, not seen by
//                                       Find*/FindObjectOfType; objects parented under it join it.
//                                       Instantiate copies it into the active scene. Parent a child
//                                       to the prefab before adding components, or they get Awake in
//                                       the active scene first (Unity's AddComponent semantics).
//   Objects created while a scene's build() runs get Awake/OnEnable only after build() returns, so
//   build code may set fields after AddComponent. Outside a build, AddComponent/Instantiate run
//   Awake/OnEnable at once, as in Unity. Main camera: the enabled Camera tagged "MainCamera".
//   Engine.Find(string path)            "Canvas/Window/Button": by name path among the loaded scenes'
//                                       objects, inactive ones included; null if none.
//   Engine.SetMouse(Vector3 position, bool leftDown), Engine.SetKey(KeyCode key, bool down),
//   Engine.SetTouches(params Touch[] touches)
//                                       input as the next frames see it; GetMouseButtonDown and
//                                       GetKeyDown last for one frame.
//   Engine.ResourcesPath                the folder Resources.Load reads (default: the Resources folder
//                                       beside the running program, AppContext.BaseDirectory).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private class PendingSceneOp
        {
            public string Name;
            public LoadSceneMode Mode;
            public SceneData Unload;
            public AsyncOperation Operation;
        }

        private class PendingDestroy
        {
            public Object Target;
            public double Time;
        }

        private static readonly Dictionary<string, Action> registeredScenes = new Dictionary<string, Action>();
        private static readonly List<GameObject> allObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly List<PendingSceneOp> pendingOps = new List<PendingSceneOp>();
        private static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static readonly Stack<SceneData> buildStack = new Stack<SceneData>();
        private static SceneData activeScene;
        private static SceneData prefabScene = new SceneData { name = "Prefabs", isPrefabs = true };
        private static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        private static double gameTime;
        private static readonly object endOfFrameMarker = new object();
        internal static bool creatingInLimbo;
        private static bool inFrame;
        private static string resourcesPath;

        public static string ResourcesPath
        {
            get { return resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { resourcesPath = value; }
        }

        // ---------------------------------------------------------------- host API

        public static void RegisterScene(string name, Action build)
        {
            registeredScenes[name] = build;
        }

        public static void Reset()
        {
            pendingOps.Clear();
            pendingDestroys.Clear();
            foreach (GameObject go in allObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                    DestroyNow(go);
            }
            allObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            scenes.Clear();
            buildStack.Clear();
            activeScene = null;
            prefabScene = new SceneData { name = "Prefabs", isPrefabs = true };
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            gameTime = 0;
            Time.gameTime = 0f;
            Time.frames = 0;
            Time.timeScale = 1f;
            Application.targetFrameRate = -1;
            creatingInLimbo = false;
            Input.Reset();
            PlayerPrefs.Reload();
        }

        public static void Frame()
        {
            inFrame = true;
            try
            {
                RunFrame();
            }
            finally
            {
                inFrame = false;
            }
        }

        private static void RunFrame()
        {
            ApplySceneOps();
            RunStarts();
            SendMouseDown();
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.running && b.started && !b.destroyed)
                    SendMessageTo(b, "Update");
            }
            StepCoroutines();
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.running && b.started && !b.destroyed)
                    SendMessageTo(b, "LateUpdate");
            }
            Camera main = Camera.main;
            if (main != null)
            {
                foreach (Component c in main.gameObject.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.running && !b.destroyed)
                        SendMessageTo(b, "OnPostRender");
                }
            }
            StepEndOfFrame();
            RunDestroys();
            Input.EndFrame();
            gameTime += Time.deltaTime;
            Time.gameTime = (float)gameTime;
            Time.frames++;
        }

        // OnMouseDown as Unity sends it: on the frame the left button goes down, to the behaviours
        // of the nearest enabled 3D collider under the mouse, cast from the main camera.
        private static void SendMouseDown()
        {
            Camera main = Camera.main;
            if (main == null || !Input.GetMouseButtonDown(0))
                return;
            Ray ray = main.ScreenPointToRay(Input.mousePosition);
            Collider nearest = null;
            float distance = float.MaxValue;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if (c.Raycast(ray, out hit, float.MaxValue) && hit.distance < distance)
                {
                    distance = hit.distance;
                    nearest = c;
                }
            }
            if (nearest == null)
                return;
            foreach (Component c in nearest.gameObject.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.running && !b.destroyed)
                    SendMessageTo(b, "OnMouseDown");
            }
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.unscaledDeltaTime - 0.001);
            for (int i = 0; i < frames; i++)
                Frame();
        }

        public static bool RunUntil(Func<bool> condition, float realSecondsMax = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > realSecondsMax)
                    return false;
                Frame();
                Thread.Sleep(2);
            }
            return true;
        }

        public static GameObject MakePrefab(string name)
        {
            creatingInLimbo = true;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                creatingInLimbo = false;
            }
        }

        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string trimmed = path.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
            foreach (GameObject go in allObjects)
            {
                if (go.destroyed || go.transform.parentTransform != null || go.name != first || !IsLiveScene(go.sceneData))
                    continue;
                if (slash < 0)
                    return go;
                Transform t = go.transform.Find(trimmed.Substring(slash + 1));
                if (t != null)
                    return t.gameObject;
            }
            return null;
        }

        public static void SetMouse(Vector3 position, bool leftDown)
        {
            Input.SetMouse(position, leftDown);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.touchList = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        // ---------------------------------------------------------------- objects

        private static bool IsLiveScene(SceneData scene)
        {
            return scene != null && scene.loaded && !scene.isPrefabs;
        }

        private static bool IsLive(GameObject go)
        {
            return !go.destroyed && !go.pendingBuild && go.sceneData != null && go.sceneData.loaded && !go.sceneData.building && !go.sceneData.isPrefabs;
        }

        internal static SceneData ActiveScene
        {
            get { return activeScene; }
        }

        internal static SceneData TargetSceneForNew()
        {
            return TargetScene();
        }

        private static SceneData TargetScene()
        {
            if (creatingInLimbo)
                return prefabScene;
            if (buildStack.Count > 0)
                return buildStack.Peek();
            if (activeScene == null)
            {
                activeScene = new SceneData { name = "Untitled", loaded = true };
                scenes.Add(activeScene);
            }
            return activeScene;
        }

        internal static void RegisterGameObject(GameObject go, Type[] types)
        {
            bool rect = Array.IndexOf(types, typeof(RectTransform)) >= 0;
            Transform t = rect ? new RectTransform() : new Transform();
            t.owner = go;
            go.transformComponent = t;
            go.components.Add(t);
            go.sceneData = TargetScene();
            go.pendingBuild = buildStack.Count > 0;
            allObjects.Add(go);
            foreach (Type type in types)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                    AddComponent(go, type);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed)
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == typeof(RectTransform))
                return ReplaceTransform(go);
            if (type == typeof(Transform))
                return go.transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null)
                    AddComponent(go, req.m_Type0);
            }
            Component c = CreateComponent(go, type);
            Behaviour b = c as Behaviour;
            if (b != null)
                RefreshComponent(b);
            return c;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent asking for invalid type " + type.Name);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null)
                behaviours.Add(b);
            return c;
        }

        private static RectTransform ReplaceTransform(GameObject go)
        {
            RectTransform existing = go.transform as RectTransform;
            if (existing != null)
                return existing;
            Transform old = go.transform;
            RectTransform rt = new RectTransform();
            rt.owner = go;
            rt.localPos = old.localPos;
            rt.localRot = old.localRot;
            rt.localScl = old.localScl;
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
                old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
            foreach (Transform child in old.children)
            {
                child.parentTransform = rt;
                rt.children.Add(child);
            }
            go.components[go.components.IndexOf(old)] = rt;
            go.transformComponent = rt;
            old.destroyed = true;
            return rt;
        }

        // Moves an object and its children into a scene (parenting, DontDestroyOnLoad, Instantiate).
        internal static void MoveTree(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (Transform child in go.transform.children)
                MoveTree(child.gameObject, scene);
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (root.sceneData == null || root.sceneData.isPrefabs)
                return;
            MoveTree(root, dontDestroyScene);
        }

        // Brings every behaviour of the tree to the state its object's activity asks for.
        internal static void RefreshTree(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null)
                    RefreshComponent(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
                RefreshTree(child.gameObject);
        }

        private static void RefreshObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null)
                    RefreshComponent(b);
            }
        }

        internal static void RefreshComponent(Behaviour b)
        {
            GameObject go = b.owner;
            if (b.destroyed || go == null || go.destroyed)
                return;
            bool objectActive = IsLive(go) && go.activeInHierarchy;
            if (objectActive && !b.awoken)
            {
                b.awoken = true;
                SendMessageTo(b, "Awake");
                if (b.destroyed || go.destroyed)
                    return;
                objectActive = IsLive(go) && go.activeInHierarchy;
            }
            bool shouldRun = objectActive && b.EnabledFlag;
            if (shouldRun && !b.running)
            {
                b.running = true;
                SendMessageTo(b, "OnEnable");
            }
            else if (!shouldRun && b.running)
            {
                b.running = false;
                SendMessageTo(b, "OnDisable");
            }
            if (!objectActive && b is MonoBehaviour)
                StopCoroutines((MonoBehaviour)b, c => true);
        }

        internal static IEnumerable<GameObject> LiveGameObjects(bool includeInactive)
        {
            foreach (GameObject go in allObjects.ToArray())
            {
                if (go.destroyed || !IsLiveScene(go.sceneData))
                    continue;
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                yield return go;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveGameObjects(includeInactive))
            {
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                        yield return c;
                }
            }
        }

        internal static List<GameObject> RootsOf(SceneData scene)
        {
            List<GameObject> list = new List<GameObject>();
            if (scene == null)
                return list;
            foreach (GameObject go in allObjects)
            {
                if (!go.destroyed && go.sceneData == scene && go.transform.parentTransform == null)
                    list.Add(go);
            }
            return list;
        }

        internal static int RootIndex(Transform t)
        {
            return RootsOf(t.gameObject.sceneData).IndexOf(t.gameObject);
        }

        // ---------------------------------------------------------------- messages

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo found;
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out found))
                    return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    int count = m.GetParameters().Length;
                    if (count == 0)
                    {
                        found = m;
                        break;
                    }
                    if (count == 1 && found == null)
                        found = m;
                }
                if (found != null)
                    break;
            }
            lock (methodCache)
                methodCache[key] = found;
            return found;
        }

        internal static void SendMessageTo(Behaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m == null || m.GetParameters().Length != 0)
                return;
            InvokeMessage(b, m, null);
        }

        internal static void InvokeMessage(Behaviour b, MethodInfo m, object[] args)
        {
            object result;
            try
            {
                result = m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = b as MonoBehaviour;
            if (routine != null && mb != null && !mb.destroyed && mb.gameObject.activeInHierarchy)
                StartCoroutine(mb, routine);
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (b.running && !b.started && !b.destroyed)
                    {
                        b.started = true;
                        any = true;
                        SendMessageTo(b, "Start");
                    }
                }
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new PendingDestroy { Target = obj, Time = gameTime + Math.Max(0f, delay) });
        }

        private static void RunDestroys()
        {
            foreach (PendingDestroy d in pendingDestroys.ToArray())
            {
                if (d.Time <= gameTime + 1e-6)
                {
                    pendingDestroys.Remove(d);
                    if (!d.Target.destroyed)
                        DestroyNow(d.Target);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    if (b.running)
                    {
                        b.running = false;
                        SendMessageTo(b, "OnDisable");
                    }
                    if (b.awoken)
                        SendMessageTo(b, "OnDestroy");
                    behaviours.Remove(b);
                    if (b is MonoBehaviour)
                        StopCoroutines((MonoBehaviour)b, x => true);
                }
                c.destroyed = true;
                if (c.owner != null)
                    c.owner.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed)
                return;
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.running)
                    {
                        b.running = false;
                        SendMessageTo(b, "OnDisable");
                    }
                    if (b is MonoBehaviour)
                        StopCoroutines((MonoBehaviour)b, x => true);
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.awoken && !b.destroyed)
                        SendMessageTo(b, "OnDestroy");
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    Behaviour b = c as Behaviour;
                    if (b != null)
                        behaviours.Remove(b);
                }
                g.destroyed = true;
                allObjects.Remove(g);
            }
            Transform parent = go.transform.parentTransform;
            if (parent != null)
                parent.children.Remove(go.transform);
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
                CollectTree(child.gameObject, tree);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.Owner = owner;
            c.Stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Owner == (object)owner && !c.Done && match(c))
                {
                    c.Done = true;
                    coroutines.Remove(c);
                }
            }
        }

        // Runs the coroutine up to its next yield and records what it waits for.
        private static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                if (c.Stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.Done)
                    return;
                if (!moved)
                {
                    c.Stack.Pop();
                    continue;
                }
                object y = top.Current;
                // A coroutine started between frames resumes in the next frame to run.
                c.WaitFrame = inFrame ? Time.frames : Time.frames - 1;
                if (y is CustomYieldInstruction)
                {
                    c.Waiting = y;
                    if (!((CustomYieldInstruction)y).keepWaiting)
                        c.Waiting = null;
                    return;
                }
                if (y is IEnumerator)
                {
                    c.Stack.Push((IEnumerator)y);
                    continue;
                }
                WaitForSeconds seconds = y as WaitForSeconds;
                if (seconds != null)
                {
                    c.Waiting = seconds;
                    c.ResumeTime = gameTime + seconds.Seconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    c.Waiting = endOfFrameMarker;
                    return;
                }
                c.Waiting = y;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.Done = true;
            c.Stack.Clear();
            coroutines.Remove(c);
        }

        private static bool Ready(Coroutine c)
        {
            object w = c.Waiting;
            if (w == endOfFrameMarker)
                return false;
            if (w is WaitForSeconds)
                return gameTime + 1e-6 >= c.ResumeTime;
            if (w is Coroutine)
                return ((Coroutine)w).Done;
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            if (w is CustomYieldInstruction)
                return !((CustomYieldInstruction)w).keepWaiting;
            return Time.frames > c.WaitFrame;
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Done || ((object)c.Owner != null && c.Owner.destroyed))
                    continue;
                bool ready;
                try
                {
                    ready = Ready(c);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    continue;
                }
                if (ready)
                    Advance(c);
            }
        }

        private static void StepEndOfFrame()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.Done && c.Waiting == endOfFrameMarker && ((object)c.Owner == null || !c.Owner.destroyed))
                    Advance(c);
            }
        }

        // ---------------------------------------------------------------- scenes

        internal static List<SceneData> LoadedScenes()
        {
            List<SceneData> list = new List<SceneData>();
            foreach (SceneData s in scenes)
            {
                if (s.loaded)
                    list.Add(s);
            }
            return list;
        }

        internal static void SetActiveScene(SceneData scene)
        {
            if (activeScene == scene)
                return;
            activeScene = scene;
        }

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            if (name == null || !registeredScenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pendingOps.Add(new PendingSceneOp { Name = name, Mode = mode, Operation = op });
            return op;
        }

        internal static AsyncOperation QueueUnload(SceneData scene)
        {
            if (scene == null || !scene.loaded || scene.isPrefabs)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pendingOps.Add(new PendingSceneOp { Unload = scene, Operation = op });
            return op;
        }

        private static void ApplySceneOps()
        {
            PendingSceneOp[] ops = pendingOps.ToArray();
            foreach (PendingSceneOp op in ops)
            {
                if (op.Unload == null && !op.Operation.allowSceneActivation)
                {
                    op.Operation.progressValue = 0.9f;
                    return;
                }
                pendingOps.Remove(op);
                if (op.Unload != null)
                    UnloadNow(op.Unload);
                else
                    LoadNow(op.Name, op.Mode);
                op.Operation.Complete();
            }
        }

        private static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in scenes.ToArray())
                    UnloadNow(s);
            }
            SceneData scene = new SceneData { name = name, loaded = true, building = true };
            scenes.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene == null)
                SetActiveScene(scene);
            int firstNew = allObjects.Count;
            buildStack.Push(scene);
            try
            {
                registeredScenes[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                buildStack.Pop();
                scene.building = false;
            }
            List<GameObject> created = new List<GameObject>();
            for (int i = firstNew; i < allObjects.Count; i++)
            {
                if (allObjects[i].pendingBuild)
                    created.Add(allObjects[i]);
            }
            if (buildStack.Count == 0)
            {
                foreach (GameObject go in created)
                    go.pendingBuild = false;
                foreach (GameObject go in created)
                    RefreshObject(go);
            }
        }

        private static void UnloadNow(SceneData scene)
        {
            if (!scene.loaded)
                return;
            foreach (GameObject root in RootsOf(scene))
                DestroyNow(root);
            scene.loaded = false;
            scenes.Remove(scene);
            if (activeScene == scene)
            {
                SceneData next = scenes.Count > 0 ? scenes[0] : null;
                activeScene = null;
                if (next != null)
                    SetActiveScene(next);
            }
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message)
            : base(message)
        {
        }
    }
}
