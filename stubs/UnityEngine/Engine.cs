// Stand-in for the Unity engine: the host's part (scenes, assets and the frame loop; stand-in
// only), with scene loading, resources, time, the application and the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// What the host program drives: it registers scenes and assets, loads a scene and runs frames.
    /// </summary>
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(string name, Action build)> _scenes = new List<(string, Action)>();
        private static readonly Dictionary<string, Object> _resources = new Dictionary<string, Object>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static int? _pendingScene;
        private static bool _loading;
        internal static double time;
        internal static int frameCount;

        public static string SceneName { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>The objects of the loaded scenes that have no parent, in creation order.</summary>
        public static IEnumerable<GameObject> Roots => objects.Where(go => go.transform.parent == null).ToList();

        /// <summary>Adds a scene in build order; build makes its objects.</summary>
        public static void RegisterScene(string name, Action build) => _scenes.Add((name, build));

        public static void RegisterResource(string name, Object asset) => _resources[name] = asset;

        /// <summary>An object kept as an asset outside every scene: never found, awoken or updated.</summary>
        public static GameObject Prefab(string name, GameObject parent = null) {
            var go = new GameObject(name, true);
            go.transform.SetParent(parent?.transform);
            return go;
        }

        /// <summary>Destroys every object and forgets the scenes, assets, time and input.</summary>
        public static void Reset() {
            foreach (GameObject go in objects.ToList()) {
                DestroyNow(go);
            }
            _scenes.Clear();
            _resources.Clear();
            _toDestroy.Clear();
            _pendingScene = null;
            time = 0;
            frameCount = 0;
            Time.deltaTime = 0;
            Input.Set(new KeyCode[0], 0, Vector3.zero);
            Input.EndFrame();
            QuitRequested = false;
            SceneName = null;
        }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Frame(float deltaTime) {
            frameCount++;
            time += deltaTime;
            Time.deltaTime = deltaTime;

            foreach (MonoBehaviour b in Behaviours()) {
                if (b.awoken && !b.started && Active(b)) {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            // Only Start and Update are sent by this frame loop; Unity also runs FixedUpdate and
            // LateUpdate every frame, and nothing here calls them.
            foreach (MonoBehaviour b in Behaviours()) {
                if (b.started && Active(b)) {
                    Call(b, "Update");
                }
            }
            // Trigger messages are sent after every Update of the frame; in Unity, physics and its
            // trigger messages run in the fixed step before Update.
            Physics2D.SendTriggers();
            foreach (MonoBehaviour b in Behaviours()) {
                foreach (Coroutine co in b.coroutines.ToList()) {
                    if (!co.done && Active(b) && co.frame < frameCount && time >= co.resumeAt) {
                        Step(b, co);
                    }
                }
            }

            foreach (Object o in _toDestroy.ToList()) {
                DestroyNow(o);
            }
            _toDestroy.Clear();
            if (_pendingScene is int index) {
                _pendingScene = null;
                LoadScene(index);
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Loads a scene now: destroys all that DontDestroyOnLoad does not keep, builds the scene,
        /// then wakes it.
        /// </summary>
        public static void LoadScene(int index) {
            foreach (GameObject go in objects.Where(go => !Root(go).keep).ToList()) {
                DestroyNow(go);
            }
            SceneName = _scenes[index].name;
            int first = objects.Count;
            _loading = true;
            try {
                _scenes[index].build();
            } finally {
                _loading = false;
            }
            foreach (GameObject go in objects.Skip(first).ToList()) {
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) {
                    Wake(b);
                }
            }
        }

        internal static void RequestLoad(int index) => _pendingScene = index;

        internal static void RequestLoad(string name) {
            int index = _scenes.FindIndex(s => s.name == name);
            if (index < 0) {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it is not registered.");
                return;
            }
            _pendingScene = index;
        }

        internal static Object Load(string name) => _resources.TryGetValue(name, out Object o) ? o : null;

        internal static bool Live(GameObject go) => !_loading && !go.asset;

        private static bool Active(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        internal static List<MonoBehaviour> Behaviours() =>
            objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

        internal static IEnumerable<T> ActiveComponents<T>() where T : Component =>
            objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>());

        private static GameObject Root(GameObject go) => go.transform.parent == null ? go : Root(go.transform.parent.gameObject);

        internal static MethodInfo Method(Type type, string name, params Type[] parameters) {
            if (!_methods.TryGetValue((type, name), out MethodInfo m)) {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                _methods[(type, name)] = m = type.GetMethod(name, flags, null, parameters, null);
            }
            return m;
        }

        /// <summary>Calls the behaviour's own method of that name, private ones too, if it has one.</summary>
        internal static void Call(MonoBehaviour b, string name) =>
            Method(b.GetType(), name)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal static void Wake(MonoBehaviour b) {
            if (!b.awoken && b.gameObject.activeInHierarchy) {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void WakeTree(GameObject go) {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) {
                Wake(b);
            }
            foreach (Transform child in go.transform.children.ToList()) {
                WakeTree(child.gameObject);
            }
        }

        internal static void StopCoroutines(GameObject go) {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>()) {
                b.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children) {
                StopCoroutines(child.gameObject);
            }
        }

        /// <summary>Runs a coroutine to its next yield: null waits a frame, WaitForSeconds game time.</summary>
        internal static void Step(MonoBehaviour owner, Coroutine co) {
            co.frame = frameCount;
            if (!co.routine.MoveNext()) {
                owner.StopCoroutine(co);
                return;
            }
            co.resumeAt = co.routine.Current is WaitForSeconds w ? time + w.seconds : 0;
        }

        /// <summary>
        /// Clones the whole object with its children and components, points references inside the
        /// original at their copies, and wakes the clone when it is active.
        /// </summary>
        internal static T Clone<T>(T original, (Vector3 position, Quaternion rotation)? place) where T : Object {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component)) {
                foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
                    object value = f.GetValue(pair.Key);
                    // Every public field is copied by reference unless it points into the cloned
                    // tree, so arrays and lists end up shared between original and clone. Unity
                    // deep-copies serialized arrays and lists, and also copies private fields
                    // marked SerializeField, which are skipped here.
                    f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object copy) ? copy : value);
                }
            }
            if (place is var (position, rotation)) {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            if (!_loading) {
                WakeTree(root);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
            map[source] = go;
            foreach (Component c in source.components) {
                map[c] = c is Transform ? go.transform : go.Attach((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (Transform child in source.transform.children) {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform);
            }
            return go;
        }

        internal static void Destroy(Object o) => _toDestroy.Add(o);

        /// <summary>
        /// Here the whole root of the target is kept; Unity's DontDestroyOnLoad works only on root
        /// objects and does nothing when given a child.
        /// </summary>
        internal static void Keep(Object target) => Root(target as GameObject ?? (target as Component).gameObject).keep = true;

        private static void DestroyNow(Object o) {
            if (o is Component c) {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)o;
            if (go.destroyed) {
                return;
            }
            foreach (Transform child in go.transform.children.ToList()) {
                DestroyNow(child.gameObject);
            }
            go.transform.SetParent(null);
            StopCoroutines(go);
            go.destroyed = true;
            go.components.ForEach(comp => comp.destroyed = true);
            objects.Remove(go);
        }
    }

    public static class Resources {
        /// <summary>The asset the host registered under that name, or null.</summary>
        public static Object Load(string path) => Engine.Load(path);
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.time;
    }

    public static class Application {
        /// <summary>Ends the host's run.</summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    /// <summary>The log prints to standard output.</summary>
    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// An empty body, where Unity's DebugBreak breaks into the native debugger.
        /// </summary>
        public static void DebugBreak() { }
    }
}

namespace UnityEngine.SceneManagement {
    /// <summary>Loads happen at the end of the frame.</summary>
    public static class SceneManager {
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
    }
}
