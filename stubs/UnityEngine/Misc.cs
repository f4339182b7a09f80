// Stand-in for the Unity engine: Application, Debug, JsonUtility, Resources, Screen, SystemInfo, Network, Analytics and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Supplies engine services from the host process. Logging writes to the console and calls
    /// logMessageReceived handlers. JSON is built from public fields. Assets are read from a
    /// Resources folder beside the assembly and cached by file and write time. Device and network
    /// values come from the machine or the environment. Analytics events are only logged, and scene
    /// loads only raise sceneLoaded. Resources also searches the live GameObjects that EngineLoop
    /// keeps.
    /// </summary>
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        /// <summary>
        /// UNITY_PERSISTENT_DATA_PATH if set, else ~/.unity-persistent; the folder is created.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    if (string.IsNullOrEmpty(home))
                    {
                        home = Environment.GetEnvironmentVariable("HOME") ?? ".";
                    }
                    path = Path.Combine(home, ".unity-persistent");
                }
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    // Reported by whoever then writes there.
                }
                return path;
            }
        }

        /// <summary>
        /// The platform the game believes it runs on; settable so a host can play another one.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Raised by every Debug.Log* call, after the message is written. What a handler throws is
        /// written out and does not reach the caller of Debug.Log*.
        /// </summary>
        public static event LogCallback logMessageReceived;

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception in a log handler: " + e);
                }
            }
        }
    }

    public enum LogType
    {
        Error = 0,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
            Application.CallLogCallback(Text(message), "", LogType.Log);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + Text(message));
            Application.CallLogCallback(Text(message), "", LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + Text(exception));
            Application.CallLogCallback(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new PublicFieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.None
        };

        /// <summary>
        /// JSON of the object's public instance fields (properties are left out); "" for null.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            return JsonConvert.SerializeObject(obj, settings);
        }

        sealed class PublicFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Only public fields are written here. Unity's JsonUtility also writes private
                // fields marked SerializeField, and it needs nested types to be marked
                // Serializable, which this resolver does not check.
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public)
                    .Where(f => !f.IsNotSerialized)
                    .Cast<MemberInfo>()
                    .ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_bytes = bytes;
        }

        /// <summary>
        /// The bytes read as UTF-8 (or as the encoding a byte-order mark names), without the mark.
        /// </summary>
        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>
    /// Assets are the files of a Resources folder beside the game assembly. A path has no
    /// extension and is matched without regard to case; .txt, .xml, .json and .bytes files load
    /// as TextAssets, any other file as a plain Object of that name.
    /// </summary>
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes" };
        static readonly Dictionary<string, KeyValuePair<DateTime, Object>> loaded = new Dictionary<string, KeyValuePair<DateTime, Object>>();

        static string Root
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            foreach (string file in FindFiles(path))
            {
                T asset = LoadFile(file) as T;
                if (asset != null)
                {
                    return asset;
                }
            }
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll<Object>(path);
        }

        /// <summary>
        /// Every asset of the type in the folder and its subfolders (or at the path if it names
        /// an asset), in path order.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<string> files = new List<string>();
            string folder = ResolveFolder(path);
            if (folder != null)
            {
                files.AddRange(Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                    .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.Ordinal));
            }
            else
            {
                files.AddRange(FindFiles(path));
            }
            List<T> assets = new List<T>();
            foreach (string file in files)
            {
                T asset = LoadFile(file) as T;
                if (asset != null)
                {
                    assets.Add(asset);
                }
            }
            return assets.ToArray();
        }

        /// <summary>
        /// Live objects of the type (GameObjects and components, active or not) in the engine loop.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> found = new List<T>();
            // Only GameObjects and components from the engine loop are gathered here. Unity's
            // FindObjectsOfTypeAll also returns loaded assets.
            foreach (GameObject go in EngineLoop.SnapshotGameObjects())
            {
                if (go.m_destroyed)
                {
                    continue;
                }
                T asObject = go as T;
                if (asObject != null)
                {
                    found.Add(asObject);
                }
                foreach (Component c in go.m_components)
                {
                    T asComponent = c as T;
                    if (asComponent != null && !c.m_destroyed)
                    {
                        found.Add(asComponent);
                    }
                }
            }
            return found.ToArray();
        }

        static string[] SplitPath(string path)
        {
            return (path ?? "").Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static string ResolveFolder(string path)
        {
            string current = Root;
            if (!Directory.Exists(current))
            {
                return null;
            }
            foreach (string part in SplitPath(path))
            {
                string next = Directory.GetDirectories(current)
                    .FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        static IEnumerable<string> FindFiles(string path)
        {
            string[] parts = SplitPath(path);
            if (parts.Length == 0)
            {
                return new string[0];
            }
            string folder = ResolveFolder(string.Join("/", parts, 0, parts.Length - 1));
            if (folder == null)
            {
                return new string[0];
            }
            string last = parts[parts.Length - 1];
            return Directory.GetFiles(folder)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>
        /// The asset of a file, the same object on every load while the file is unchanged.
        /// </summary>
        static Object LoadFile(string file)
        {
            DateTime written = File.GetLastWriteTimeUtc(file);
            lock (loaded)
            {
                KeyValuePair<DateTime, Object> cached;
                if (loaded.TryGetValue(file, out cached) && cached.Key == written && cached.Value)
                {
                    return cached.Value;
                }
                string name = Path.GetFileNameWithoutExtension(file);
                string extension = Path.GetExtension(file).ToLowerInvariant();
                Object asset;
                if (Array.IndexOf(textExtensions, extension) >= 0)
                {
                    asset = new TextAsset(name, File.ReadAllBytes(file));
                }
                else
                {
                    asset = new Object();
                    asset.name = name;
                }
                loaded[file] = new KeyValuePair<DateTime, Object>(written, asset);
                return asset;
            }
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
        Landscape = 3
    }

    public static class Screen
    {
        public static bool autorotateToLandscapeLeft = true;
        public static bool autorotateToLandscapeRight = true;
        public static bool autorotateToPortrait = true;
        public static bool autorotateToPortraitUpsideDown = true;
        /// <summary>
        /// These are plain fields, and setting orientation turns nothing. In Unity,
        /// Screen.orientation is a property, and setting it rotates the display on mobile
        /// platforms.
        /// </summary>
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        static string deviceId;

        /// <summary>
        /// This machine's id: /etc/machine-id, else /var/lib/dbus/machine-id, else its name.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    deviceId = ReadId("/etc/machine-id") ?? ReadId("/var/lib/dbus/machine-id") ?? Environment.MachineName;
                }
                return deviceId;
            }
        }

        static string ReadId(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    string id = File.ReadAllText(file).Trim();
                    return id.Length > 0 ? id : null;
                }
            }
            catch (Exception)
            {
                // Unreadable: try the next source.
            }
            return null;
        }
    }

    public class NetworkPlayer
    {
        internal NetworkPlayer()
        {
        }

        /// <summary>
        /// UNITY_NETWORK_IP if set, else 127.0.0.1.
        /// </summary>
        public string ipAddress
        {
            get
            {
                string ip = Environment.GetEnvironmentVariable("UNITY_NETWORK_IP");
                return string.IsNullOrEmpty(ip) ? "127.0.0.1" : ip;
            }
        }
    }

    public static class Network
    {
        public static NetworkPlayer player
        {
            get { return new NetworkPlayer(); }
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        TooManyItems,
        InvalidData
    }

    /// <summary>
    /// Nothing leaves the machine: each accepted event is logged.
    /// </summary>
    public static class Analytics
    {
        const int maxParameters = 10;

        /// <summary>
        /// Records the event; refused with InvalidData without a name, TooManyItems past 10
        /// parameters.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            Dictionary<string, object> data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            if (data.Count > maxParameters)
            {
                return AnalyticsResult.TooManyItems;
            }
            Debug.Log("Analytics event " + customEventName + ": " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0
    }

    public struct Scene
    {
        readonly string m_name;

        internal Scene(string name)
        {
            m_name = name;
        }

        public string name
        {
            get { return m_name; }
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// There is no scene content to load: announces the scene through sceneLoaded.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers != null)
            {
                // The event fires at once, inside this call, and no object is unloaded. In Single
                // mode, Unity loads at the next frame, destroys the current scene's objects, and
                // raises sceneLoaded after that.
                handlers(new Scene(sceneName), LoadSceneMode.Single);
            }
        }
    }
}
