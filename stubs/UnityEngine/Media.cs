// Stand-in for the Unity engine, not the engine: textures, fonts, resources, materials, animation
// and audio state (clip lengths, what plays), PlayerPrefs in a file and WWW over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

    /// <summary>
    /// Imitates Unity's media and storage classes. Resources reads only an image's pixel size from
    /// a file under a Resources folder. Animation and audio keep timing state alone: animation time
    /// advances in Tick, audio compares against the real-time clock. PlayerPrefs persist to a
    /// tab-separated file, and WWW sends a real HTTP request.
    /// </summary>
    public class Texture : Object {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture {
        private readonly Color[] pixels;
        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        /// <summary>
        /// Both Apply overloads do nothing here, unlike Unity, which uploads the changed pixels to
        /// the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class Font : Object { }

    public static class Resources {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Clear() { loaded.Clear(); }

        private static string Root() {
            if (EngineHost.resourcesPath != null) return EngineHost.resourcesPath;
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return EngineHost.resourcesPath = Path.Combine(d.FullName, "Resources");
            return null;
        }

        // Any file of that name (without extension) under Resources/ is the asset; a texture reads its PNG size.
        public static Object Load(string path, Type systemTypeInstance) {
            string key = systemTypeInstance.Name + ":" + path;
            Object found;
            if (loaded.TryGetValue(key, out found)) return found;
            string root = Root(), dir = root == null ? null : Path.Combine(root, Path.GetDirectoryName(path) ?? string.Empty);
            string name = Path.GetFileName(path);
            string file = dir != null && Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
            if (file == null) return null;
            if (systemTypeInstance == typeof(Font)) found = new Font();
            else if (typeof(Texture).IsAssignableFrom(systemTypeInstance)) {
                byte[] head = new byte[24];
                using (FileStream s = File.OpenRead(file)) s.ReadExactly(head, 0, 24);
                found = new Texture2D(ReadInt(head, 16), ReadInt(head, 20));
            } else return null;
            found.name = name;
            return loaded[key] = found;
        }
        /// <summary>
        /// Without a type this stub loads only a Texture2D, unlike Unity, whose untyped Load
        /// returns an asset of any type.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(Texture2D)); }
        private static int ReadInt(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }
    }

    public class Material : Object {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class Renderer : Component {
        public bool enabled = true;
        private Material shared;
        public Material material { get { return shared ?? (shared = new Material { name = name + " (Instance)" }); } set { shared = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    // A clip has no curves here: the scenes give it its length and wrap mode.
    public class AnimationClip : Object {
        public float length;
        public WrapMode wrapMode;
    }

    public class AnimationState {
        public string name;
        public AnimationClip clip;
        public float time, speed = 1f, weight;
        public int layer;
        public bool enabled;
        public WrapMode wrapMode;
        internal bool queued;
        internal readonly List<Transform> mixing = new List<Transform>();
        public float length { get { return clip.length; } }
        public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
        /// <summary>
        /// The recursive flag is ignored here, unlike Unity, where true also mixes every child of
        /// the transform.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive) { if (!mixing.Contains(mix)) mixing.Add(mix); }
        public void RemoveMixingTransform(Transform mix) { mixing.Remove(mix); }
    }

    public class Animation : Behaviour, IEngineMessages {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        private List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name && !s.queued); } }
        public bool isPlaying { get { return states.Any(s => s.enabled); } }

        public void AddClip(AnimationClip clip, string newName) {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode });
        }

        void IEngineMessages.OnMessage(string message) {
            if (message == "OnEnable" && playAutomatically && clip != null && !isPlaying) Play(clip.name);
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode) {
            AnimationState state = this[animation];
            if (state == null) return false;
            StopOthers(state, mode);
            state.enabled = true;
            state.time = 0;
            state.weight = 1;
            return true;
        }
        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        /// <summary>
        /// The fade length is ignored here: the state jumps straight to weight 1, unlike Unity,
        /// which blends the weights over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode) {
            AnimationState state = this[animation];
            if (state == null) return;
            StopOthers(state, mode);
            if (!state.enabled) state.time = 0;
            state.enabled = true;
            state.weight = 1;
        }
        public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return CrossFadeQueued(animation, fadeLength, queue, PlayMode.StopSameLayer); }
        // The queued copy starts once the clips of its layer (or all, with StopAll) are done.
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) {
            AnimationState state = this[animation];
            if (state == null) return null;
            if (queue == QueueMode.PlayNow || !states.Any(s => s.enabled && (mode == PlayMode.StopAll || s.layer == state.layer))) {
                CrossFade(animation, fadeLength, mode);
                return state;
            }
            AnimationState copy = new AnimationState { name = state.name, clip = state.clip, layer = state.layer, speed = state.speed, wrapMode = state.wrapMode, queued = true };
            copy.mixing.AddRange(state.mixing);
            copy.weight = mode == PlayMode.StopAll ? -1 : 0;
            states.Add(copy);
            return copy;
        }
        private void StopOthers(AnimationState state, PlayMode mode) {
            foreach (AnimationState s in states)
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.enabled = false;
            states.RemoveAll(s => s.queued && (mode == PlayMode.StopAll || s.layer == state.layer));
        }
        public bool IsPlaying(string name) { return states.Any(s => s.name == name && s.enabled); }
        public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } states.RemoveAll(s => s.queued); }
        /// <summary>
        /// Sample does nothing here, unlike Unity, which applies the current animation state to the
        /// object.
        /// </summary>
        public void Sample() { }

        internal void Tick(float deltaTime) {
            if (!enabled) return;
            foreach (AnimationState s in states.Where(s => s.enabled).ToList()) {
                s.time += deltaTime * s.speed;
                bool ended = s.speed >= 0 ? s.time >= s.length : s.time <= 0;
                if (!ended) continue;
                // PingPong wraps around the way Loop does here, unlike Unity, which plays the clip
                // back and forth.
                if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong) s.time = s.length > 0 ? Mathf.Repeat(s.time, s.length) : 0;
                else if (s.wrapMode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0, s.length);
                else { s.enabled = false; s.time = 0; }
            }
            foreach (AnimationState q in states.Where(s => s.queued).ToList()) {
                bool stopAll = q.weight < 0;
                if (states.Any(s => s.enabled && (stopAll || s.layer == q.layer))) continue;
                AnimationState real = states.First(s => s.name == q.name && !s.queued);
                states.Remove(q);
                real.enabled = true;
                real.time = 0;
                real.weight = 1;
            }
        }

        internal override void CopyTo(Component copy, Func<object, object> remap) {
            Animation a = (Animation)copy;
            a.clip = clip; a.playAutomatically = playAutomatically; a.wrapMode = wrapMode;
            a.states = states.Where(s => !s.queued).Select(s => new AnimationState { name = s.name, clip = s.clip, layer = s.layer, speed = s.speed, wrapMode = s.wrapMode }).ToList();
        }
    }

    public class AudioClip : Object {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour, IEngineMessages {
        private float sourceVolume = 1f;
        [NonSerialized] private float playingUntil = -1f;
        public AudioClip clip;
        public bool playOnAwake = true, loop;
        public float panLevel = 1f;
        public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
        public bool isPlaying { get { return clip != null && (loop ? playingUntil >= 0 : Time.realtimeSinceStartup < playingUntil); } }

        void IEngineMessages.OnMessage(string message) {
            if (message == "Awake" && playOnAwake && clip != null) Play();
            if (message == "OnDisable" || message == "OnDestroy") playingUntil = -1f;
        }
        /// <summary>
        /// No sound is played here, unlike Unity. Play only logs a line and records when the clip
        /// would end, and isPlaying reads that time.
        /// </summary>
        public void Play() {
            if (clip == null) return;
            playingUntil = Time.realtimeSinceStartup + clip.length;
            EngineHost.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture, "sound: {0} on {1} (volume {2:0.00})", clip.name, name, volume));
        }
        public void Stop() { playingUntil = -1f; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) {
            if (clip != null) EngineHost.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture, "sound: {0} on {1} (volume {2:0.00})", clip.name, name, volume * volumeScale));
        }
    }

    public static class PlayerPrefs {
        private static Dictionary<string, object> values;

        private static Dictionary<string, object> Values {
            get {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(EngineHost.prefsPath)) return values;
                foreach (string line in File.ReadAllLines(EngineHost.prefsPath)) {
                    string[] f = line.Split('\t');
                    if (f.Length != 3) continue;
                    string v = Unescape(f[2]);
                    values[Unescape(f[1])] = f[0] == "int" ? int.Parse(v) : f[0] == "float" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                }
                return values;
            }
        }
        internal static void Reload() { values = null; }
        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        private static string Unescape(string s) {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save() {
            File.WriteAllLines(EngineHost.prefsPath, Values.Select(p => (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t" + Escape(p.Key) + "\t"
                + Escape(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
    }

    // A real HTTP GET; EngineHost.hostMap points a host name at an address on this machine.
    // The frame that waits on it lasts until the reply is in.
    public class WWW {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        private readonly Task<string> request;
        private string failure;
        public string url { get; private set; }

        public WWW(string url) {
            this.url = url;
            request = Get(url);
        }
        private async Task<string> Get(string address) {
            try {
                UriBuilder uri = new UriBuilder(address);
                string mapped;
                if (EngineHost.hostMap.TryGetValue(uri.Host, out mapped)) {
                    string[] hostPort = mapped.Split(':');
                    uri.Host = hostPort[0];
                    if (hostPort.Length > 1) uri.Port = int.Parse(hostPort[1]);
                }
                using (HttpResponseMessage reply = await client.GetAsync(uri.Uri).ConfigureAwait(false)) {
                    string body = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!reply.IsSuccessStatusCode) failure = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                    return body;
                }
            } catch (Exception e) {
                failure = e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Reading text or error blocks until the reply arrives here, unlike Unity, which does not
        /// wait for a WWW that is not yet done.
        /// </summary>
        internal bool Finish() { request.Wait(); return true; }
        public bool isDone { get { return request.IsCompleted; } }
        public string error { get { Finish(); return failure; } }
        public string text { get { Finish(); return request.Result; } }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
    }
}
