// Stand-in for the engine's static services: Debug, Application, Screen, QualitySettings, Cursor,
// PlayerPrefs (in memory), Resources (what the host registers) and JsonUtility (via Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Always true in this stub, whereas in Unity it is false in player builds that are not
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(args.Length == 0 ? format : string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        /// <summary>
        /// DrawLine and DrawRay have empty bodies here, where Unity draws the line in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        public static string version { get; set; } = "1.0.0";
        public static int targetFrameRate { get; set; } = -1;
        public static string lastOpenedURL { get; private set; }
        public static bool quitRequested { get; private set; }
        /// <summary>
        /// OpenURL and Quit only record the call, where Unity opens the URL in a browser and closes
        /// the player.
        /// </summary>
        public static void OpenURL(string url) => lastOpenedURL = url;
        public static void Quit() => quitRequested = true;
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, Windowed = 3 }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static Resolution[] resolutions { get; set; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width => currentResolution.width;
        public static int height => currentResolution.height;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        /// <summary>
        /// The new resolution applies at once, whereas Unity switches only after the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode, int refreshRate)
        {
            currentResolution = new Resolution { width = w, height = h, refreshRate = refreshRate };
            fullScreenMode = mode;
        }
        public static void SetResolution(int w, int h, bool full) =>
            SetResolution(w, h, full ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, currentResolution.refreshRate);
    }

    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static string[] names { get; } = { "Low", "Medium", "High" };
        public static int vSyncCount { get; set; } = 1;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static int GetQualityLevel() => s_Level;
        /// <summary>
        /// applyExpensiveChanges is ignored in this stub, unlike Unity.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => s_Level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    public enum CursorMode { Auto = 0 }
    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        /// <summary>
        /// An empty body, so the cursor image never changes, unlike Unity.
        /// </summary>
        public static void SetCursor(Texture2D tex, Vector2 hotspot, CursorMode mode) { }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteKey(string key) => s_Values.Remove(key);
        public static void DeleteAll() => s_Values.Clear();
        /// <summary>
        /// Save does nothing here, whereas Unity writes the values to persistent storage.
        /// </summary>
        public static void Save() { }
        public static string GetString(string key, string defaultValue = "") => s_Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => s_Values[key] = value;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        /// <summary>Host side: makes an asset loadable under a Resources path.</summary>
        public static void Register(string path, Object asset) => s_Assets[path] = asset;
        public static Object Load(string path) => s_Assets.TryGetValue(path, out var o) && o != null ? o : null;
        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is finished before it is returned, whereas Unity's unload runs over
            // later frames.
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }

    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                Object.AllFields(t).Where(f => !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    .Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        });

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var token = StripMetadata(JToken.Parse(json));
            return token.ToObject(type, s_Serializer);
        }

        // Saves written with Newtonsoft's type names carry "$type" keys and wrap lists in "$values";
        // the engine's own reader knows neither, so both are stripped and unknown keys ignored.
        static JToken StripMetadata(JToken t)
        {
            if (t is JObject o)
            {
                if (o["$values"] is JArray values) return StripMetadata(values);
                var copy = new JObject();
                foreach (var p in o.Properties())
                    if (!p.Name.StartsWith("$")) copy[p.Name] = StripMetadata(p.Value);
                return copy;
            }
            if (t is JArray a) return new JArray(a.Select(StripMetadata));
            return t;
        }
    }
}
