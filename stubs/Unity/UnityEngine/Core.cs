// Stand-in for the engine's static services: Time (fixed step), Random, Debug (to the console), Application,
// PlayerPrefs (kept in a file), Screen and Resolution, Input (state the host or a test sets), JsonUtility, Resources, TextAsset, GUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The fixed duration of every frame, in seconds.</summary>
        public static float captureDeltaTime { get; set; } = 1f / 30f;
        public static float deltaTime => captureDeltaTime * timeScale;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        internal static void Advance() { time += deltaTime; }
        internal static void Reset() { time = 0; timeScale = 1; captureDeltaTime = 1f / 30f; }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        public static float value => (float)generator.NextDouble();
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, type);
        }
    }

    public static class Application
    {
        internal static bool quitting;
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HexGame");
        public static event Action<string, string, LogType> logMessageReceived;
        /// <summary>
        /// The stack-trace argument is always empty here, unlike Unity, which passes the stack
        /// trace of the message.
        /// </summary>
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
        /// <summary>Ends the frame loop at the end of this frame.</summary>
        public static void Quit() => quitting = true;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Values are untyped here, so GetInt parses whatever text is stored and throws on
        /// non-numeric text set with SetString; Unity keeps int and string values apart and returns
        /// the default for the other type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        internal static void Reload() => values = null;
        public static void Save()
        {
            if (values == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static Resolution[] resolutions { get; set; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0 && height > 0) { Screen.width = width; Screen.height = height; }
            fullScreen = fullscreen;
        }
    }

    public static class Input
    {
        static readonly HashSet<int> buttonsDown = new HashSet<int>();
        static readonly HashSet<string> keysDown = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; } = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static bool GetKeyDown(string name) => keysDown.Contains(name.ToLowerInvariant());
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// Only -1, 0 or 1 comes back, even for an axis such as "Mouse ScrollWheel", which Unity
        /// reports unsmoothed but not reduced to its sign.
        /// </summary>
        public static float GetAxisRaw(string axisName) => Math.Sign(GetAxis(axisName));

        /// <summary>Presses a mouse button at a screen position for the next frame, as a pointer would.</summary>
        public static void Click(int button, Vector3 screenPosition) { mousePosition = screenPosition; buttonsDown.Add(button); }
        /// <summary>Presses a key for the next frame.</summary>
        public static void PressKey(string name) => keysDown.Add(name.ToLowerInvariant());
        /// <summary>Holds an axis such as "Horizontal" or "Mouse ScrollWheel" at a value until changed.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        internal static void EndFrame() { buttonsDown.Clear(); keysDown.Clear(); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Public properties and dictionaries are read too, which Unity's JsonUtility skips, while
        /// private fields marked SerializeField are not read, though Unity reads them.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>How a file under the output's Resources folder becomes an asset, by extension.</summary>
        public static readonly Dictionary<string, Func<string, Object>> FileLoaders = new Dictionary<string, Func<string, Object>>
        {
            [".json"] = f => new TextAsset(File.ReadAllText(f)),
            [".txt"] = f => new TextAsset(File.ReadAllText(f)),
        };
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Registers an asset at a Resources path, as the project's asset folders would hold it.</summary>
        public static void Add(string path, Object asset)
        {
            asset.name ??= Path.GetFileName(path);
            assets[path] = asset;
        }

        static readonly Dictionary<string, Func<string, Object>> folders = new Dictionary<string, Func<string, Object>>();

        /// <summary>Registers how every asset of a folder (such as the placeholder prefabs of "Unidades") is made from its name.</summary>
        public static void AddFolder(string folder, Func<string, Object> placeholder) => folders[folder] = placeholder;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
            int slash = path.LastIndexOf('/');
            if (slash > 0 && folders.TryGetValue(path.Substring(0, slash), out var make))
            {
                bool building = Engine.BuildingAssets;
                Engine.BuildingAssets = true;
                try { asset = make(path.Substring(slash + 1)); }
                finally { Engine.BuildingAssets = building; }
                asset.name = path.Substring(slash + 1);
                Add(path, asset);
                if (type.IsInstanceOfType(asset)) return asset;
            }
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                if (FileLoaders.TryGetValue(Path.GetExtension(file), out var load))
                {
                    var loaded = load(file);
                    if (!type.IsInstanceOfType(loaded)) continue;
                    loaded.name = Path.GetFileName(path);
                    return assets[path] = loaded;
                }
            return null;
        }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
        public static Color contentColor { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing, and position and text are ignored, unlike Unity, which draws the label.
        /// </summary>
        public static void Label(Rect position, string text) { }
    }
}
