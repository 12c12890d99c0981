// Stand-in for UnityEngine's Application, Time, Debug, PlayerPrefs, Resources/TextAsset, SystemInfo and Security:
// plain, driven by the frame loop in Engine.cs; prefs are kept in a file under persistentDataPath, assets are read
// from the Resources folder next to the running assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public enum SystemLanguage
    {
        English = 10, French = 14, German = 15, Italian = 21, Polish = 27, Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37
    }

    public static class Application
    {
        private static string dataFolder;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static event LogCallback logHandlers;

        public static string loadedLevelName { get; private set; } = "";
        public static bool isEditor => false;
        public static bool isWebPlayer => false;
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        /// <summary>Writable folder of the player (PlayerPrefs live here).</summary>
        public static string persistentDataPath
        {
            get
            {
                // The folder lies under the system temp path here and is created on every read,
                // unlike Unity, which uses a fixed per-company, per-product folder on each
                // platform.
                if (dataFolder == null)
                    dataFolder = Path.Combine(Path.GetTempPath(), "unity-player-data", System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "player");
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Records the level and destroys every object that was not kept with DontDestroyOnLoad.</summary>
        public static void LoadLevel(string name)
        {
            loadedLevelName = name;
            Debug.Log("Application.LoadLevel: " + loadedLevelName);
            // No level content is loaded in this stub; only root objects not kept with
            // DontDestroyOnLoad are removed, whereas Unity also builds the named scene's objects.
            Engine.LoadLevel(() =>
            {
                foreach (GameObject go in Engine.AllGameObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad))
                    Engine.DestroyNow(go);
            });
        }

        /// <summary>Sends OnApplicationQuit (once) and sets Engine.Quit, which stops Engine.Run.</summary>
        public static void Quit()
        {
            if (Engine.Quit) return;
            Engine.Quit = true;
            Engine.Broadcast("OnApplicationQuit");
        }

        /// <summary>
        /// Nothing opens here; Unity hands the URL to the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void RegisterLogCallback(LogCallback handler) => logHandlers = handler;

        internal static void Reset()
        {
            loadedLevelName = "";
            systemLanguage = SystemLanguage.English;
            logHandlers = null;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logHandlers?.Invoke(condition, stackTrace, type);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        internal static float fixedTime { get; set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = fixedTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        private static void Write(LogType type, object message)
        {
            string text, stack = "";
            if (message is Exception e)
            {
                text = e.GetType().Name + ": " + e.Message;
                stack = e.StackTrace ?? "";
            }
            else text = message == null ? "Null" : message.ToString();
            string line = type == LogType.Log ? text : type + ": " + text;
            Engine.Log.Add(line);
            Console.WriteLine(type == LogType.Exception ? line + Environment.NewLine + stack : line);
            Application.RaiseLog(text, stack, type);
        }
    }

    /// <summary>Key/value prefs in memory, written to PlayerPrefs.txt (JSON) under Application.persistentDataPath by Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        private static void Load()
        {
            values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        JsonElement t = p.Value.GetProperty("t"), v = p.Value.GetProperty("v");
                        switch (t.GetString())
                        {
                            case "int": values[p.Name] = v.GetInt32(); break;
                            case "float": values[p.Name] = v.GetSingle(); break;
                            default: values[p.Name] = v.GetString(); break;
                        }
                    }
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is KeyNotFoundException || e is InvalidOperationException || e is FormatException)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }

        /// <summary>Engine.Reset: empties the prefs in memory without touching the file.</summary>
        internal static void ClearMemory() => values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        /// <summary>
        /// Prefs are written as JSON to a file here, where Unity keeps them in the registry on
        /// Windows and in a plist on macOS.
        /// </summary>
        public static void Save()
        {
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var pair in Values)
                    {
                        w.WriteStartObject(pair.Key);
                        switch (pair.Value)
                        {
                            case int i: w.WriteString("t", "int"); w.WriteNumber("v", i); break;
                            case float f: w.WriteString("t", "float"); w.WriteNumber("v", f); break;
                            default: w.WriteString("t", "string"); w.WriteString("v", (string)pair.Value); break;
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, stream.ToArray());
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] data) { this.data = data; }

        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    /// <summary>Loads the game's assets from Resources/ next to the running assembly; null when an asset is not there.</summary>
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".bytes", ".xml", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly string[] AudioExtensions = { ".wav", ".ogg", ".mp3" };

        internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            if (Engine.Assets.TryGetValue(path, out Object supplied) && supplied) return supplied;
            string basePath = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(basePath);
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(basePath);
            foreach (string file in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem).OrderBy(f => f, StringComparer.Ordinal))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                Object asset = null;
                // Only a .wav clip gets a length here; an .ogg or .mp3 clip reports 0 seconds,
                // while Unity gives each clip its real length.
                if (TextExtensions.Contains(ext)) asset = new TextAsset(File.ReadAllBytes(file));
                else if (ImageExtensions.Contains(ext)) asset = Texture2D.FromFile(file);
                else if (AudioExtensions.Contains(ext)) asset = new AudioClip(stem, ext == ".wav" ? WavLength(file) : 0f);
                if (asset != null)
                {
                    asset.name = stem;
                    return asset;
                }
            }
            return null;
        }

        /// <summary>Seconds of a PCM wave file (data bytes / byte rate), 0 when unreadable.</summary>
        private static float WavLength(string file)
        {
            byte[] d = File.ReadAllBytes(file);
            if (d.Length < 44) return 0f;
            int byteRate = BitConverter.ToInt32(d, 28);
            for (int i = 12; i + 8 <= d.Length;)
            {
                int size = BitConverter.ToInt32(d, i + 4);
                if (d[i] == 'd' && d[i + 1] == 'a' && d[i + 2] == 't' && d[i + 3] == 'a')
                    return byteRate > 0 ? (float)size / byteRate : 0f;
                i += 8 + Math.Max(0, size);
            }
            return 0f;
        }

    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a fixed name here, where Unity reports the device's model.
        /// </summary>
        public static string deviceModel => "Stand-in device";
        public static string operatingSystem => System.Environment.OSVersion.ToString();
    }

    public static class Security
    {
        /// <summary>
        /// Nothing is fetched and true is always answered in this stub; Unity requests the socket
        /// policy from the host and answers whether it was received.
        /// </summary>
        public static bool PrefetchSocketPolicy(string ip, int atPort, int timeout) => true;
    }
}
