// Stand-in for the Unity engine (UnityEngine): attributes, Application, Screen, QualitySettings, Debug,
// JsonUtility, the legacy Input, Cursor, SystemInfo, Resources and Gizmos (which draw nothing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } public RequireComponent(Type a, Type b) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34, Unknown = 42 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Application
    {
        /// <summary>
        /// Always true in this stub; Unity reports false in the Editor outside Play Mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Gives the program's base directory, where Unity gives the player's own data folder.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory;
        /// <summary>
        /// Fixed at English, where Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        /// <summary>Asked before a quit; a false answer cancels it.</summary>
        public static event Func<bool> wantsToQuit;
        /// <summary>True once a quit went through (the host stops its loop).</summary>
        public static bool HasQuit { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                // Comes from an environment variable or a temp subfolder, and the folder is
                // created on every read; Unity gives a per-user folder chosen by the platform.
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS");
                // Comes from an environment variable or a StreamingAssets folder beside the
                // program, where Unity uses the platform's own streaming-assets location.
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : path;
            }
        }

        public static void Quit()
        {
            if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Any(f => !f())) return;
            HasQuit = true;
            foreach (GameObject go in Engine.AllGameObjects()) Engine.SendToObject(go, "OnApplicationQuit");
        }

        internal static void ResetQuit() { HasQuit = false; wantsToQuit = null; }
    }

    public struct Resolution
    {
        public int width, height;
        public int refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list of three modes, where Unity lists what the display supports.
        /// </summary>
        static readonly Resolution[] list =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static Resolution[] resolutions => list.ToArray();
        /// <summary>
        /// Starts at 1920 by 1080 and changes only through SetResolution, where Unity reports the
        /// real window size.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
        /// <summary>
        /// The refresh rate is ignored in this stub.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode, int refreshRate) => SetResolution(w, h, mode);
        public static void SetResolution(int w, int h, bool fullscreen) => SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always true here, where Unity asks the graphics device.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }

    public static class Resources
    {
        /// <summary>
        /// Finishes before it returns, so isDone is already true; in Unity the unload completes
        /// over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public enum KeyCode { None = 0, Backspace = 8, Space = 32, D = 100, S = 115, PageUp = 280, PageDown = 281 }

    /// <summary>The engine's legacy keyboard input; the host presses keys with SetKey.</summary>
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> pressedAt = new Dictionary<KeyCode, int>();
        public static void SetKey(KeyCode key, bool down) { if (down) pressedAt[key] = Time.frameCount + 1; else pressedAt.Remove(key); }
        public static bool GetKey(KeyCode key) => pressedAt.TryGetValue(key, out int f) && f <= Time.frameCount;
        public static bool GetKeyDown(KeyCode key) => pressedAt.TryGetValue(key, out int f) && f == Time.frameCount;
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Every line logged, for the host and tests; printed to the console when Echo is set.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static bool Echo = true;
        public static event Action<string, LogType> Logged;

        static void Write(LogType type, object message)
        {
            string line = (type == LogType.Log ? "" : type + ": ") + message;
            Lines.Add(line);
            Logged?.Invoke(line, type);
            if (Echo) (type == LogType.Log ? Console.Out : Console.Error).WriteLine(line);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context is ignored here; in the Unity Editor it highlights that object from the
        /// console entry.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        /// <summary>
        /// Draws nothing, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration) { }
    }

    /// <summary>Public and [SerializeField] fields, arrays, lists and nested [Serializable] classes; a field
    /// missing from the text keeps its initial value.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => ToNode(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            // Any type is built here, MonoBehaviour and ScriptableObject included, where Unity's
            // FromJson throws for those two.
            object target = Activator.CreateInstance(type, true);
            Fill(target, JsonNode.Parse(json) as JsonObject);
            return target;
        }


        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) yield return f;
        }

        static void Fill(object target, JsonObject json)
        {
            if (json == null) return;
            foreach (FieldInfo f in Fields(target.GetType()))
                if (json.TryGetPropertyValue(f.Name, out JsonNode node)) f.SetValue(target, Read(node, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonNode node, Type type, object current)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<int>());
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(node.GetValue<double>(), type);
            if (type.IsArray)
            {
                var items = node.AsArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Read(items[i], type.GetElementType(), null), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode item in node.AsArray()) list.Add(Read(item, type.GetGenericArguments()[0], null));
                return list;
            }
            object obj = current ?? Activator.CreateInstance(type, true);
            Fill(obj, node as JsonObject);
            return obj;
        }

        static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt32(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case int i: return JsonValue.Create(i);
                case long l: return JsonValue.Create(l);
                case IEnumerable list:
                    var array = new JsonArray();
                    foreach (object item in list) array.Add(ToNode(item));
                    return array;
            }
            if (value.GetType().IsPrimitive) return JsonValue.Create(Convert.ToDouble(value));
            var obj = new JsonObject();
            foreach (FieldInfo f in Fields(value.GetType())) obj[f.Name] = ToNode(f.GetValue(value));
            return obj;
        }
    }
}
