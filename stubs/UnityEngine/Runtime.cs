// Stand-in for the Unity engine's runtime services: Time (simulated), Input (fed by the start),
// Screen, Application (a desktop player), Debug (standard error), PlayerPrefs (prefs.json under
// GAME_DATA_DIR), Resources (TextAssets copied beside the binaries), the yield instructions,
// the inspector attributes and the Android bridge (logged, defaults returned).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            deltaTime = frameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += frameTime;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    /// <summary>Input that the start feeds for the next frame: a tap is a press of the left
    /// button (and one touch) at a screen point during one frame; a key is pressed and released
    /// in one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static bool _mouseDown;

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return _mouseDown ? 1 : 0; } }

        public static bool GetMouseButtonDown(int button) { return button == 0 && _mouseDown; }
        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }
        /// <summary>
        /// GetKeyUp reads the same set as GetKeyDown, so a key fed with PressKey counts as both
        /// pressed and released in the same frame, unlike Unity, where the release comes in a later
        /// frame.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return _keys.Contains(key); }

        public static void Tap(Vector3 screenPosition)
        {
            mousePosition = screenPosition;
            _mouseDown = true;
        }

        public static void PressKey(KeyCode key) { _keys.Add(key); }

        internal static void EndFrame()
        {
            _mouseDown = false;
            _keys.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10,
        German = 15
    }

    public static class Application
    {
        /// <summary>
        /// Platform, reachability, language and version are fixed values here, whatever the
        /// machine, unlike Unity, which reports the running device and the build's settings.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), ".gamedata");
                Directory.CreateDirectory(dir);
                return Path.GetFullPath(dir);
            }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, unlike Unity, which opens it in the system's browser or
            // handler.
            Debug.Log("Application.OpenURL " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
            Engine.quitRequested = true;
        }
    }

    public static class SystemInfo
    {
        /// <summary>A device id kept in the data folder, made once per folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public static class Debug
    {
        private static void Write(string level, object message)
        {
            string text = (message == null ? "Null" : message.ToString()).TrimEnd().Replace("\r", string.Empty).Replace("\n", " | ");
            Console.Error.WriteLine(level + text);
        }

        public static void Log(object message) { Write(string.Empty, message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        /// <summary>
        /// Empty body: nothing is drawn, unlike Unity, which shows the ray in the editor's Scene
        /// view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>Keys and values kept in prefs.json in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;
        private static string _loadedFrom;
        private static bool _dirty;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                string path = FilePath;
                if (_values == null || _loadedFrom != path)
                {
                    _loadedFrom = path;
                    _values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            _dirty = true;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
            _dirty = false;
        }

        internal static void Flush()
        {
            if (_dirty) Save();
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public static class Resources
    {
        /// <summary>A TextAsset from Resources/&lt;path&gt;.json beside the binaries, else null.</summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            return new TextAsset(File.ReadAllText(file)) { name = path };
        }

        /// <summary>Art and sound are missing: a sprite or clip is a blank object named as asked.</summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            if (typeof(T) == typeof(TextAsset)) return Load(path) as T;
            // Any type other than TextAsset gives a new blank object for every path, even one with
            // no asset, unlike Unity, which returns null when nothing is found.
            return new T { name = path.Substring(path.LastIndexOf('/') + 1) };
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object wait;
        internal int waitFrame;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>Form fields for a WWW post.</summary>
    public class WWWForm
    {
        private readonly List<string> _fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? string.Empty));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", _fields)); } }
    }

    /// <summary>A web request: the player has no network here, so it ends at once with an error.</summary>
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            // The request never leaves the process: postData is ignored, error is always set and
            // keepWaiting is false, unlike Unity, which sends the request and fills in the
            // response.
            error = "no network";
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }
    }

    public static class GUILayout
    {
        public static void Space(float pixels) { }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Uses System.Text.Json with fields included, so public properties are written too and
        /// private [SerializeField] fields are not, unlike Unity's JsonUtility, which writes public
        /// and [SerializeField] fields and no properties.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true }); }
    }

    /// <summary>The Android bridge: the player is not Android, so each call is logged and returns
    /// the default.</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
            Debug.Log("AndroidJavaObject " + className);
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("AndroidJava GetStatic " + _className + "." + fieldName);
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJava Call " + _className + "." + methodName);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJava Call " + _className + "." + methodName);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type;

        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }
}
