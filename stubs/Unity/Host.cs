// Stand-in for the Unity engine: the frame loop (EngineHost, stand-in only), the main-thread
// SynchronizationContext, scenes, Application, Debug, Time, Input, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>What the engine does for the scripts: runs frames, loads scenes, keeps assets.
    /// Only the host program (example, tests) calls it.</summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static readonly List<(Object obj, double at)> pending = new List<(Object, double)>();
        internal static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
        internal static string pendingScene, activeScene = "";
        internal static int frame;
        static readonly MainContext context = new MainContext();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double nextFrameAt;
        static Runner host;

        sealed class Runner : MonoBehaviour { }

        /// <summary>Real-time pace: 60 frames a second times Speed; 0 runs frames unpaced.</summary>
        public static float Speed { get; set; } = 1f;

        /// <summary>Builds a scene's objects in code; SceneManager.LoadScene calls it with the name.</summary>
        public static Action<string> SceneLoader { get; set; }

        /// <summary>Holds persistent data, the cache and PlayerPrefs.json (env UNITY_STANDIN_DATA).</summary>
        public static string DataFolder { get; set; } = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA")
            ?? Path.Combine(Path.GetTempPath(), "unity-standin");

        /// <summary>host -> "127.0.0.1:port" for web requests (env UNITY_STANDIN_HOSTS, "a=b;c=d").</summary>
        public static Dictionary<string, string> HostMap { get; set; } = (Environment.GetEnvironmentVariable("UNITY_STANDIN_HOSTS") ?? "")
            .Split(';', StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('=', 2))
            .Where(e => e.Length == 2).ToDictionary(e => e[0].Trim(), e => e[1].Trim());

        /// <summary>Debug.isDebugBuild (env UNITY_STANDIN_DEBUG_BUILD=1).</summary>
        public static bool IsDebugBuild { get; set; } = Environment.GetEnvironmentVariable("UNITY_STANDIN_DEBUG_BUILD") == "1";

        /// <summary>Holds Resources/ and StreamingAssets/.</summary>
        public static string AssetFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "data");

        /// <summary>Runs one frame: posted continuations, Start, Update, coroutines, destroys, a scene load.</summary>
        public static void Tick()
        {
            Attach();
            if (Speed > 0)
            {
                double now = clock.Elapsed.TotalSeconds;
                if (nextFrameAt > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrameAt - now));
                nextFrameAt = Math.Max(nextFrameAt, now) + 1.0 / 60 / Speed;
            }
            frame++;
            Time.now += 1.0 / 60;
            context.Pump();

            // Only Start and Update are sent each frame in this stub; LateUpdate, FixedUpdate,
            // OnEnable and OnDisable never are, unlike Unity.
            List<MonoBehaviour> all = Behaviours();
            foreach (MonoBehaviour b in all)
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in all)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "Update");

            foreach (Coroutine c in running.ToArray())
                if (!c.done && c.frame != frame && c.Ready) c.Step();
            running.RemoveAll(c => c.done);

            foreach (var d in pending.ToArray())
                if (d.at <= Time.now)
                {
                    pending.Remove(d);
                    DestroyNow(d.obj);
                }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject root in roots.ToArray())
                    if (!root.keep) DestroyNow(root);
                activeScene = name;
                try { SceneLoader?.Invoke(name); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static void RunFor(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Tick();
        }

        /// <summary>Ticks until done() or timeoutSeconds of game time (unpaced: also of real time).</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            double end = Time.now + timeoutSeconds;
            var real = Stopwatch.StartNew();
            while (!done() && (Time.now < end || Speed <= 0 && real.Elapsed.TotalSeconds < timeoutSeconds)) Tick();
            return done();
        }

        /// <summary>Destroys every scene object (DontDestroyOnLoad ones too) and clears the frame loop;
        /// with quit, OnApplicationQuit is sent first. Assets stay.</summary>
        public static void Reset(bool quit = false)
        {
            if (quit)
                foreach (MonoBehaviour b in Behaviours()) Send(b, "OnApplicationQuit");
            foreach (GameObject root in roots.ToArray()) DestroyNow(root);
            if (host != null) DestroyNow(host.gameObject);
            host = null;
            roots.Clear();
            running.Clear();
            pending.Clear();
            context.Clear();
            pendingScene = null;
            activeScene = "";
        }

        /// <summary>Makes a code-built hierarchy a prefab: out of the scene, no messages, kept across
        /// scene loads; Instantiate copies it and Resources.Load finds it by its name.</summary>
        public static GameObject MakeAsset(GameObject go)
        {
            roots.Remove(go);
            go.asset = true;
            assets[go.name] = go;
            return go;
        }

        /// <summary>Runs a coroutine on a hidden object that scene loads keep.</summary>
        public static Coroutine RunCoroutine(IEnumerator routine)
        {
            if (host == null)
            {
                var go = new GameObject("EngineHost", false) { keep = true };
                host = go.AddComponent<Runner>();
            }
            return host.StartCoroutine(routine);
        }

        static void Attach()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        internal static void AddRoot(GameObject go)
        {
            Attach();
            if (!roots.Contains(go)) roots.Add(go);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray()) list.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
            return list;
        }

        /// <summary>Calls a message method by name on the most derived type, public or not.</summary>
        internal static void Send(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(b, null) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
        }

        /// <summary>Awakes the behaviours that an activation brought into the active scene.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>())
                if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Awake(b);
        }

        internal static void StopAll(MonoBehaviour b)
        {
            foreach (Coroutine c in running)
                if (c.owner == b) c.done = true;
        }

        internal static void DestroyNow(Object obj)
        {
            // Destroying a Transform is silently ignored in this stub; Unity also refuses it, but
            // logs an error.
            if (obj == null || obj is Transform) return;
            if (obj is GameObject go)
            {
                Transform t = go.transform;
                if (t.p != null) t.p.kids.Remove(t);
                else roots.Remove(go);
                Kill(go);
            }
            else if (obj is Component c)
            {
                c.go.comps.Remove(c);
                End(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (Transform k in go.transform.kids.ToArray()) Kill(k.gameObject);
            foreach (Component c in go.comps.ToArray()) End(c);
            go.destroyed = true;
        }

        static void End(Component c)
        {
            if (c is MonoBehaviour b)
            {
                StopAll(b);
                if (b.awoken) Send(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>The main thread's context: Post queues, Tick runs the queue.</summary>
        sealed class MainContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            /// <summary>
            /// Send is not overridden, so the base class runs the callback at once on the calling
            /// thread, unlike Unity's context, which runs it on the main thread when called from
            /// another thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            internal void Pump()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var work); n--)
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }

            internal void Clear()
            {
                while (queue.TryDequeue(out _)) { }
            }
        }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Every Debug log line.</summary>
        public static event LogCallback logMessageReceived;

        public static bool isPlaying => true;

        /// <summary>The app's version (a setting here).</summary>
        public static string version { get; set; } = "2.8.0";

        public static string persistentDataPath => Folder("persistent");
        public static string temporaryCachePath => Folder("cache");
        public static string streamingAssetsPath => Path.Combine(EngineHost.AssetFolder, "StreamingAssets");

        static string Folder(string name) => Directory.CreateDirectory(Path.Combine(EngineHost.DataFolder, name)).FullName;

        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Debug
    {
        static readonly bool echo = Environment.GetEnvironmentVariable("UNITY_STANDIN_LOG") == "1";

        public static bool isDebugBuild => EngineHost.IsDebugBuild;

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", "");
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", "");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", "");
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        static void Write(LogType type, string text, string stackTrace)
        {
            if (echo) Console.Error.WriteLine("[" + type + "] " + text);
            Application.Log(text, stackTrace, type);
        }
    }

    /// <summary>Game time: 1/60 s a frame.</summary>
    public static class Time
    {
        internal static double now;

        /// <summary>
        /// time and realtimeSinceStartup both read the game clock, which Tick moves by exactly 1/60
        /// s whatever the real pace; in Unity, time follows the measured frame times and
        /// realtimeSinceStartup is real elapsed time.
        /// </summary>
        public static float time => (float)now;
        public static float deltaTime => 1f / 60;
        public static float realtimeSinceStartup => (float)now;
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always the same fixed text in this stub, unlike Unity, which reports the real device
        /// model.
        /// </summary>
        public static string deviceModel => "Stand-in device";
    }

    /// <summary>Small typed settings kept in DataFolder/PlayerPrefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string file;

        static Dictionary<string, object> Data
        {
            get
            {
                string f = Path.Combine(EngineHost.DataFolder, "PlayerPrefs.json");
                if (data == null || f != file)
                {
                    file = f;
                    data = File.Exists(f) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(f), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new Dictionary<string, object>();
                }
                return data;
            }
        }

        static void Set(string key, object value)
        {
            Data[key] = value;
            // Every Set writes the file at once in this stub, so a failed write throws from
            // SetInt, SetFloat or SetString; Unity keeps changes in memory until Save or quit.
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0)
            => Data.TryGetValue(key, out object v) && v is int or long ? Convert.ToInt32(v) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f)
            => Data.TryGetValue(key, out object v) && v is float or double ? Convert.ToSingle(v) : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void Save()
        {
            string json = JsonConvert.SerializeObject(Data);
            Directory.CreateDirectory(EngineHost.DataFolder);
            File.WriteAllText(file, json);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        /// <summary>The scene's root objects (not the DontDestroyOnLoad ones).</summary>
        public GameObject[] GetRootGameObjects() => EngineHost.roots.Where(g => !g.keep).ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };

        /// <summary>Loads at the end of the frame: destroys the scene's roots, then EngineHost.SceneLoader builds the new one.</summary>
        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;
    }
}

namespace UnityEngine.Assertions { }
