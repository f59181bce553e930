// Stand-ins for Unity's static services: Time (simulated), Application, Debug (standard output),
// PlayerPrefs (prefs.json under persistentDataPath), Screen, Input (keys and the pointed object set
// by the stand-in player), Physics.Raycast, JsonUtility and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Simulated like the rest of Time, so it advances only with frames; Unity's
        /// realtimeSinceStartup is wall-clock time and keeps running when a frame stalls.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// These values are fixed: LinuxPlayer, a local network, always playing and version "1.0".
        /// Unity reports the real platform, the real network state and the project's version.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }

        /// <summary>
        /// On Linux, Unity appends company and product folders under ~/.config/unity3d. This stub
        /// uses that folder itself, or UNITY_DATA_PATH when it is set, and creates the folder on
        /// each read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// The program's own folder, where a Unity player gives its &lt;executable&gt;_Data folder.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory; } }

        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
        public static void Quit() { Console.WriteLine("[Application.Quit]"); Engine.quitRequested = true; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
        public static void Assert(bool condition, object message = null) { if (!condition) LogError("Assertion failed " + message); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonNode> values;
        static string File { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        static Dictionary<string, JsonNode> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, JsonNode>();
                    if (System.IO.File.Exists(File))
                        foreach (var kv in JsonNode.Parse(System.IO.File.ReadAllText(File)).AsObject())
                            values[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
                }
                return values;
            }
        }

        /// <summary>Forgets the loaded values, so the next read loads the file again (a new start).</summary>
        public static void Reload() { values = null; }

        /// <summary>
        /// Each set writes the whole file at once, where Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, JsonNode value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue)
        {
            JsonNode v;
            if (!Values.TryGetValue(key, out v) || v == null) return defaultValue;
            try { return v.GetValue<T>(); } catch (Exception) { return defaultValue; }
        }

        public static void SetInt(string key, int value) { Set(key, JsonValue.Create(value)); }
        public static void SetFloat(string key, float value) { Set(key, JsonValue.Create(value)); }
        public static void SetString(string key, string value) { Set(key, JsonValue.Create(value)); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void Save()
        {
            var o = new JsonObject();
            foreach (var kv in Values) o[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
            System.IO.File.WriteAllText(File, o.ToJsonString());
        }
    }

    [Serializable]
    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    /// <summary>The display: a plain list of common sizes stands in for the monitor's modes.</summary>
    public static class Screen
    {
        static readonly int[,] sizes = { { 1024, 768 }, { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 }, { 2560, 1440 } };
        static Resolution current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static Resolution[] resolutions
        {
            get
            {
                return Enumerable.Range(0, sizes.GetLength(0))
                    .Select(i => new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 }).ToArray();
            }
        }
        public static Resolution currentResolution { get { return current; } }
        public static int width { get { return current.width; } }
        public static int height { get { return current.height; } }
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Takes effect at once and also replaces currentResolution. In Unity the switch happens
        /// after the current frame, and in windowed mode currentResolution stays the desktop's.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            current = new Resolution { width = w, height = h, refreshRate = 60 };
            fullScreen = full;
            Console.WriteLine("[Screen] " + w + "x" + h + (full ? " full screen" : " windowed"));
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0 = 323, Mouse1, Mouse2 }

    /// <summary>The stand-in player presses keys and clicks for one frame; the pointed object answers raycasts.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>();

        /// <summary>The object under the mouse, set by the stand-in player.</summary>
        public static GameObject pointedObject;
        public static Vector3 mousePosition { get; set; }

        public static void Press(KeyCode key) { pressed.Add(key); }
        public static void Click(GameObject target) { pointedObject = target; buttons.Add(0); }
        internal static void EndFrame() { pressed.Clear(); buttons.Clear(); }

        public static bool GetKey(KeyCode key) { return pressed.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return pressed.Contains(key); }
        public static bool GetMouseButtonDown(int b) { return buttons.Contains(b); }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>A ray hits the object the player points at.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            // Unlike Unity, this ignores the ray's direction, maxDistance and layerMask. It hits
            // without a collider, leaving collider null, and gives the object's position as the
            // hit point rather than a point on its surface.
            hit = new RaycastHit();
            var go = Input.pointedObject;
            if (go == null || !go.activeInHierarchy) return false;
            hit.collider = go.GetComponentInChildren<Collider>() ?? go.GetComponentInParent<Collider>();
            hit.transform = go.transform;
            hit.point = go.transform.position;
            hit.distance = Vector3.Distance(ray.origin, hit.point);
            return true;
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, -1); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    /// <summary>A real HTTP GET, counted as in flight until it is done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool done;

        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return new Texture2D(2, 2) { name = url }; } }
        public override bool keepWaiting { get { return !done; } }

        public WWW(string url)
        {
            this.url = url;
            Engine.BeginRequest();
            Task.Run(async () =>
            {
                try
                {
                    var response = await client.GetAsync(url);
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                Engine.Post(() => { done = true; Engine.EndRequest(); });
            });
        }
        public void Dispose() { }
    }
}
