// Stand-in for the Unity engine, not the engine: objects, components, messages, coroutines,
// scenes and the frame loop, run by the host (the example) through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        internal bool destroyed;
        private string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : (o == null && IsNull(this)); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            EngineHost.pendingDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }
        /// <summary>
        /// Anything but a GameObject comes back as the same object, uncloned, in this stub. Unity
        /// copies it, and for a component it clones the component's GameObject and returns the
        /// copy's component.
        /// </summary>
        public static Object Instantiate(Object original) {
            GameObject go = original as GameObject;
            return go == null ? original : EngineHost.Clone(go, go.transform.position, go.transform.rotation);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            // An object that is neither a GameObject nor a component leaves go null here, while
            // Unity would copy the asset.
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            GameObject copy = EngineHost.Clone(go, position, rotation);
            if (original is Component c) return copy.GetComponent(c.GetType());
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        /// <summary>
        /// Only the one-type form exists in this stub; Unity's attribute also takes two or three
        /// types.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad, isAsset, awoken;
        private bool activeSelf = true;
        private string objectTag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            this.name = name;
            EngineHost.objects.Add(this);
            AddComponentInternal(typeof(Transform));
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        // As in the engine, a tag must be defined, and an empty one never is.
        public string tag {
            get { return objectTag; }
            // Any non-empty tag is accepted in this stub, unlike Unity, which throws for every tag
            // that is not defined in the project.
            set { if (string.IsNullOrEmpty(value)) throw new UnityException("Tag: " + value + " is not defined."); objectTag = value; }
        }

        public bool active {
            get { return activeSelf; }
            set {
                if (activeSelf == value) return;
                activeSelf = value;
                if (value) EngineHost.Activate(this);
                else EngineHost.Deactivate(this);
            }
        }
        public void SetActiveRecursively(bool state) {
            foreach (Transform t in transform.Descendants(true)) t.gameObject.active = state;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            Component c = AddComponentInternal(type);
            if (!EngineHost.building && !isAsset && active) { awoken = true; EngineHost.Wake(c); }
            return c;
        }
        internal Component AddComponentInternal(Type type) {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponentInternal(req.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : Component {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }
        public T GetComponentInChildren<T>() where T : Component {
            foreach (Transform t in transform.Descendants(false)) {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
            return transform.Descendants(includeInactive).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public static GameObject Find(string name) {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject go in EngineHost.SceneObjects()) {
                if (!go.active || go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--) {
                    t = t.parent;
                    match = t != null && t.gameObject.name == path[i];
                }
                if (match && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) {
            // An undefined tag gives null in this stub, unlike Unity, which throws.
            return EngineHost.SceneObjects().FirstOrDefault(go => go.active && go.tag == tag);
        }
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

        public AudioSource audio { get { return go.audio; } }
        public Animation animation { get { return go.animation; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Collider collider { get { return go.collider; } }
        public Renderer renderer { get { return go.renderer; } }
        public Camera camera { get { return go.camera; } }

        // Copies this engine component's settings into a clone made by Instantiate.
        internal virtual void CopyTo(Component copy, Func<object, object> remap) {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(copy, remap(f.GetValue(this)));
        }
    }

    public class Behaviour : Component {
        private bool isEnabled = true;
        [NonSerialized] internal bool started, awake, awakeSent;
        [NonSerialized] internal int guiDepth;
        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awake && go.active && !destroyed) EngineHost.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return EngineHost.StartRoutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }
        public void StopCoroutine(string methodName) {
            foreach (Coroutine c in EngineHost.routines) if (c.owner == this && c.methodName == methodName) c.done = true;
        }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal string methodName;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal bool done;
    }

    public enum RuntimePlatform {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum SystemLanguage {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public static class Application {
        public static RuntimePlatform platform { get { return EngineHost.platform; } }
        public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor; } }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsWebPlayer; } }
        public static SystemLanguage systemLanguage { get { return EngineHost.systemLanguage; } }
        public static int loadedLevel { get; internal set; } = -1;
        public static void LoadLevel(int index) { EngineHost.pendingLevel = index; }
        public static void LoadLevel(string name) {
            foreach (KeyValuePair<int, KeyValuePair<string, Action>> s in EngineHost.scenes)
                if (s.Value.Key == name) { LoadLevel(s.Key); return; }
            Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
        }
        /// <summary>
        /// Only logs the address in this stub; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.Log("open url: " + url); }
        /// <summary>
        /// Only sets a flag that the host checks between frames and commands; Unity ends the
        /// application.
        /// </summary>
        public static void Quit() { EngineHost.quitRequested = true; }
    }

    public static class Screen {
        public static int width { get { return EngineHost.screenWidth; } }
        public static int height { get { return EngineHost.screenHeight; } }
        public static float sleepTimeout { get; set; } = -2f;
        /// <summary>
        /// Only stored in this stub; Unity also locks and hides the pointer.
        /// </summary>
        public static bool lockCursor { get; set; }
        public static bool showCursor { get; set; } = true;
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeSinceLevelLoad { get { return time - EngineHost.levelLoadTime; } }
    }

    public static class Debug {
        public static void LogError(object message) { EngineHost.Log("error: " + message); }
    }

    public enum iPhoneGeneration { Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPhone4, iPodTouch4Gen, iPad2Gen, iPhone4S }

    public static class iPhoneSettings {
        public static iPhoneGeneration generation {
            // A fixed generation in this stub: iPhone4 whenever the platform is the iPhone player
            // and Unknown otherwise, while Unity reports the real device.
            get { return EngineHost.platform == RuntimePlatform.IPhonePlayer ? iPhoneGeneration.iPhone4 : iPhoneGeneration.Unknown; }
        }
    }

    public static class SystemInfo {
        public static string deviceUniqueIdentifier { get { return EngineHost.deviceId; } }
        public static string operatingSystem { get { return EngineHost.platform + " (engine stand-in on " + Environment.OSVersion + ")"; } }
        /// <summary>
        /// Fixed text in this stub; Unity reports the device's actual model.
        /// </summary>
        public static string deviceModel { get { return "engine stand-in device"; } }
    }

    // The host's side of the engine: settings, scenes, the frame loop and the recorded screen.
    public static class EngineHost {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int screenWidth = 1024, screenHeight = 768;
        public static string deviceId = DefaultDeviceId();
        public static string prefsPath = "PlayerPrefs.txt";
        public static string resourcesPath;
        public static readonly Dictionary<string, string> hostMap = new Dictionary<string, string>();
        public static Action<string> Log = Console.WriteLine;
        public static bool quitRequested;

        internal static readonly SortedDictionary<int, KeyValuePair<string, Action>> scenes = new SortedDictionary<int, KeyValuePair<string, Action>>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<float, Object>> pendingDestroys = new List<KeyValuePair<float, Object>>();
        internal static int pendingLevel = -1;
        internal static float levelLoadTime, fixedAccumulator;
        internal static bool building;
        private static readonly List<GameObject> built = new List<GameObject>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        private static string DefaultDeviceId() {
            using (var sha = System.Security.Cryptography.SHA1.Create())
                return Convert.ToHexString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).ToLowerInvariant();
        }

        public static void RegisterScene(int index, string name, Action build) {
            scenes[index] = new KeyValuePair<string, Action>(name, build);
        }

        // Marks a built object and its children as an asset (a prefab): not in the scene, never woken.
        public static GameObject MakeAsset(GameObject prefab) {
            foreach (Transform t in prefab.transform.Descendants(true)) t.gameObject.isAsset = true;
            return prefab;
        }

        // Clears every object, routine, input and time value, as a fresh start of the player.
        public static void Reset() {
            platform = RuntimePlatform.Android; systemLanguage = SystemLanguage.English;
            screenWidth = 1024; screenHeight = 768; deviceId = DefaultDeviceId(); hostMap.Clear();
            objects.Clear(); routines.Clear(); pendingDestroys.Clear(); built.Clear();
            pendingLevel = -1; levelLoadTime = fixedAccumulator = 0; building = quitRequested = false;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0; Time.frameCount = 0; Time.timeScale = 1;
            Application.loadedLevel = -1;
            Screen.lockCursor = false; Screen.showCursor = true;
            Input.Clear(); GUI.Reset(); PlayerPrefs.Reload(); Resources.Clear(); Physics.ignored.Clear();
        }

        public static void LoadLevelNow(int index) {
            KeyValuePair<string, Action> scene;
            if (!scenes.TryGetValue(index, out scene)) {
                Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.keepOnLoad && !go.transform.root.gameObject.keepOnLoad) DestroyNow(go);
            Log("scene " + index + " loaded: " + scene.Key);
            Application.loadedLevel = index;
            levelLoadTime = Time.time;
            List<GameObject> kept = objects.ToList();
            building = true;
            try { scene.Value(); } finally { building = false; }
            GameObject[] fresh = objects.Except(kept).ToArray();
            foreach (GameObject go in fresh) if (go.active && !go.isAsset) WakeObject(go);
            foreach (GameObject go in kept) if (!go.destroyed) Send(go, "OnLevelWasLoaded", index);
            // What the scene destroys as it wakes is gone before its first Start, as in the engine.
            FlushDestroys();
        }

        private static void FlushDestroys() {
            foreach (KeyValuePair<float, Object> d in pendingDestroys.ToArray())
                if (d.Key <= Time.time) { pendingDestroys.Remove(d); DestroyNow(d.Value); }
        }

        public static void RunFrames(int count) { for (int i = 0; i < count && !quitRequested; i++) RunFrame(); }
        public static void RunSeconds(float seconds) { RunFrames(Mathf.RoundToInt(seconds * 60f)); }

        public static void RunFrame() {
            // Every frame lasts exactly 1/60 s in this stub, while Unity measures the real time
            // between frames.
            const float frame = 1f / 60f;
            Time.frameCount++;
            Time.realtimeSinceStartup += frame;
            Time.deltaTime = frame * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (Behaviour b in LiveBehaviours()) if (!b.started && b.enabled) StartBehaviour(b);
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.deltaTime > 0) {
                fixedAccumulator -= Time.fixedDeltaTime;
                float dt = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                RunRoutines(c => c.waitFor is WaitForFixedUpdate);
                Time.deltaTime = dt;
            }
            foreach (Behaviour b in LiveBehaviours()) if (!b.started && b.enabled) StartBehaviour(b);
            Broadcast("Update");
            RunRoutines(c => c.waitFor == null || (c.waitFor is WaitForSeconds && Time.time >= c.resumeAt)
                || (c.waitFor is WWW w && w.Finish()) || (c.waitFor is Coroutine inner && inner.done));
            foreach (Animation a in LiveComponents<Animation>()) a.Tick(Time.deltaTime);
            Broadcast("LateUpdate");
            GUI.RunFrame(LiveBehaviours().Where(b => b.enabled && b is MonoBehaviour && FindMethod(b.GetType(), "OnGUI") != null).ToList());
            RunRoutines(c => c.waitFor is WaitForEndOfFrame);

            FlushDestroys();
            Input.EndFrame();
            if (pendingLevel >= 0) {
                int level = pendingLevel;
                pendingLevel = -1;
                LoadLevelNow(level);
            }
        }

        internal static IEnumerable<GameObject> SceneObjects() {
            return objects.Where(go => !go.destroyed && !go.isAsset).ToArray();
        }
        internal static IEnumerable<T> LiveComponents<T>() where T : Component {
            return SceneObjects().Where(go => go.active && go.awoken).SelectMany(go => go.components.OfType<T>()).Where(c => !c.destroyed).ToArray();
        }
        private static IEnumerable<Behaviour> LiveBehaviours() { return LiveComponents<Behaviour>(); }

        private static void Broadcast(string message) {
            foreach (Behaviour b in LiveBehaviours())
                if (b.enabled && b.started && !b.destroyed && b.go.active) Send(b, message);
        }

        internal static MethodInfo FindMethod(Type type, string name) {
            Dictionary<string, MethodInfo> methods;
            if (!methodCache.TryGetValue(type, out methods)) methodCache[type] = methods = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (!methods.TryGetValue(name, out m)) {
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methods[name] = m;
            }
            return m;
        }

        internal static object Send(Component c, string message, object arg = null) {
            if (!(c is MonoBehaviour) && !(c is IEngineMessages)) return null;
            if (c is IEngineMessages e) { e.OnMessage(message); return null; }
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null) return null;
            object result;
            try {
                result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            } catch (TargetInvocationException ex) {
                Log("exception: " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message + " in " + c.GetType().Name + "." + message
                    + "\n" + ex.InnerException.StackTrace);
                return null;
            }
            if (result is IEnumerator routine) StartRoutine((MonoBehaviour)c, routine, null);
            return result;
        }
        internal static void Send(GameObject go, string message, object arg = null) {
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed && (!(c is Behaviour b) || b.enabled)) Send(c, message, arg);
        }
        // Collision messages reach disabled scripts too, as in the engine.
        internal static void SendAll(GameObject go, string message, object arg) {
            foreach (Component c in go.components.ToArray()) if (!c.destroyed) Send(c, message, arg);
        }

        // Awake, then OnEnable when enabled; a script enabled during its own Awake gets one OnEnable.
        internal static void Wake(Component c) {
            Behaviour b = c as Behaviour;
            if (b != null) {
                if (b.awakeSent) return;
                b.awakeSent = true;
            }
            Send(c, "Awake");
            if (b == null) return;
            b.awake = true;
            if (b.enabled && !b.destroyed && b.go.active) Send(b, "OnEnable");
        }
        private static void WakeObject(GameObject go) {
            if (go.isAsset) return;
            go.awoken = true;
            foreach (Component c in go.components.ToArray()) if (!c.destroyed && go.active) Wake(c);
        }
        private static void EnableObject(GameObject go) {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
                if (b.enabled && !b.destroyed && go.active) Send(b, "OnEnable");
        }

        internal static void Activate(GameObject go) {
            if (go.isAsset || building) return;
            if (!go.awoken) { WakeObject(go); return; }
            EnableObject(go);
        }
        internal static void Deactivate(GameObject go) {
            foreach (Coroutine c in routines) if (c.owner != null && c.owner.go == go) c.done = true;
            if (!go.awoken) return;
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
                if (b.enabled && !b.destroyed) Send(b, "OnDisable");
        }

        private static void StartBehaviour(Behaviour b) {
            b.started = true;
            Send(b, "Start");
        }

        internal static void DestroyNow(Object obj) {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) {
                foreach (Transform child in go.transform.Children().ToArray()) DestroyNow(child.gameObject);
                if (go.active && go.awoken) Deactivate(go);
                foreach (Component c in go.components.ToArray()) {
                    if (go.awoken && (!(c is Behaviour b) || b.awake)) Send(c, "OnDestroy");
                    c.destroyed = true;
                }
                go.transform.DetachFromParent();
                go.destroyed = true;
                objects.Remove(go);
            } else if (obj is Component c) {
                // Destroying a Transform is silently ignored here; Unity logs an error instead.
                if (c is Transform) return;
                if (c is Behaviour b && b.enabled && b.awake && c.go.active) Send(b, "OnDisable");
                if (!(c is Behaviour bb) || bb.awake) Send(c, "OnDestroy");
                foreach (Coroutine r in routines) if (r.owner == c) r.done = true;
                c.destroyed = true;
                c.go.components.Remove(c);
            } else {
                obj.destroyed = true;
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            if (!owner.go.active) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            routines.Add(c);
            Advance(c);
            return c;
        }

        private static void Advance(Coroutine c) {
            while (!c.done) {
                if (Object.IsNull(c.owner)) { c.done = true; break; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) {
                    Log("exception: " + ex.GetType().Name + ": " + ex.Message + " in coroutine of " + c.owner.GetType().Name + "\n" + ex.StackTrace);
                    c.done = true;
                    break;
                }
                if (!more) {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitFor = y;
                if (y is WaitForSeconds s) c.resumeAt = Time.time + s.seconds;
                break;
            }
            if (c.done) routines.Remove(c);
        }

        private static void RunRoutines(Func<Coroutine, bool> ready) {
            foreach (Coroutine c in routines.ToArray()) {
                if (c.done) { routines.Remove(c); continue; }
                if (Object.IsNull(c.owner)) { c.done = true; routines.Remove(c); continue; }
                if (ready(c)) Advance(c);
            }
        }

        // Instantiate: clones the hierarchy, remaps references into it, then wakes the copy.
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation) {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            bool wasBuilding = building;
            foreach (Transform t in original.transform.Descendants(true)) {
                GameObject src = t.gameObject;
                GameObject copy = new GameObject(src == original ? src.name + "(Clone)" : src.name);
                copy.tag = src.tag; copy.layer = src.layer; copy.active = src.active;
                copy.isAsset = false;
                map[src] = copy;
                map[src.transform] = copy.transform;
                foreach (Component c in src.components)
                    if (!(c is Transform) && !c.destroyed) {
                        Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                        cc.go = copy;
                        copy.components.Add(cc);
                        map[c] = cc;
                    }
                if (root == null) root = copy;
                else copy.transform.SetParentLocal((Transform)map[src.transform.parent]);
                copy.transform.localPosition = src.transform.localPosition;
                copy.transform.localRotation = src.transform.localRotation;
                copy.transform.localScale = src.transform.localScale;
            }
            Func<object, object> remap = null;
            remap = v => CloneValue(v, map, remap);
            foreach (KeyValuePair<object, object> pair in map.ToArray()) {
                if (!(pair.Key is Component c) || c is Transform) continue;
                if (c is MonoBehaviour) CopySerialized(c, pair.Value, c.GetType(), typeof(MonoBehaviour), remap);
                else c.CopyTo((Component)pair.Value, remap);
                if (c is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
            }
            root.transform.position = position;
            root.transform.rotation = rotation;
            if (!wasBuilding)
                foreach (Transform t in root.transform.Descendants(true)) if (t.gameObject.active) WakeObject(t.gameObject);
            return root;
        }

        private static void CopySerialized(object src, object dst, Type type, Type stop, Func<object, object> remap) {
            for (Type t = type; t != null && t != stop; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                        f.SetValue(dst, remap(f.GetValue(src)));
        }

        private static object CloneValue(object v, Dictionary<object, object> map, Func<object, object> remap) {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            if (v is Array a) {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(remap(a.GetValue(i)), i);
                return copy;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v) copy.Add(remap(item));
                return copy;
            }
            if (type.IsValueType) return v;
            if (type.IsDefined(typeof(SerializableAttribute))) {
                object copy = Activator.CreateInstance(type, true);
                map[v] = copy;
                CopySerialized(v, copy, type, typeof(object), remap);
                return copy;
            }
            // Other reference types end up shared between the original and the clone here. Unity
            // does not copy fields of types it cannot serialize, so in Unity the clone keeps its
            // own initial value for them.
            return v;
        }
    }

    // Engine components that take messages directly instead of by reflection.
    internal interface IEngineMessages {
        void OnMessage(string message);
    }
}
