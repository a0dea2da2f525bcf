// Stand-in for Unity's runtime services (UnityEngine): Time, Debug, PlayerPrefs, Application, Screen, Input, Camera, Canvas, CanvasGroup, assets and inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        private static float m_TimeScale = 1;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }

        public static float timeScale
        {
            get => m_TimeScale;
            set
            {
                if (value < 0)
                {
                    Debug.LogError("Time.timeScale is out of range. The value must be non-negative.");
                    return;
                }
                m_TimeScale = value;
            }
        }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * m_TimeScale;
            unscaledTime += step;
            time += deltaTime;
        }

        internal static void ResetClock()
        {
            m_TimeScale = 1;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
        }
    }

    public static class Debug
    {
        /// <summary>Stand-in only: everything logged, for tests to read.</summary>
        public static readonly List<string> Logs = new List<string>();

        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);

        private static void Write(string level, object message)
        {
            string text = level + message;
            lock (Logs)
            {
                Logs.Add(text);
                // Past 5000 entries the oldest 1000 are dropped, so Logs keeps only recent lines;
                // Unity has no such list.
                if (Logs.Count > 5000)
                {
                    Logs.RemoveRange(0, 1000);
                }
            }
            if (!Application.quietLog)
            {
                Console.Error.WriteLine("[log] " + text);
            }
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        /// <summary>Stand-in only: forgets the cached values so the file is read again (another "run").</summary>
        public static void Reload() => values = null;

        /// <summary>Stand-in only: what a quit does, as Unity writes the values on quit.</summary>
        internal static void SaveOnQuit()
        {
            if (values != null)
            {
                Save();
            }
        }

        private static void Set(string key, object value) => Values[key] = JsonSerializer.SerializeToElement(value);

        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        /// <summary>
        /// Only float and string values exist in this stub, while Unity's PlayerPrefs also stores
        /// ints through SetInt and GetInt.
        /// </summary>
        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        Android = 11,
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }

    public static class Application
    {
        internal static bool quietLog = Environment.GetEnvironmentVariable("GAME_QUIET") == "1";

        /// <summary>
        /// These are fixed values, unlike Unity, which takes the product name and version from the
        /// player settings and reports the platform it really runs on; isPlaying is true here even
        /// where Unity's editor gives false.
        /// </summary>
        public static string productName => "Game";
        public static string version => "1.0.0";
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>GAME_DATA_DIR when set, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", productName);
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Logs the address; the host does not open a browser.</summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>Stand-in only: the addresses OpenURL was given.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Quit only sets Engine.QuitRequested and returns, whereas Unity's Quit ends the
            // player.
            Engine.QuitRequested = true;
        }
    }

    /// <summary>The design resolution, portrait.</summary>
    public static class Screen
    {
        /// <summary>
        /// Width and height are always the design size, unlike Unity, where Screen.width and height
        /// give the current window or display in pixels.
        /// </summary>
        public static int width => 750;
        public static int height => 1334;
        public static ScreenOrientation orientation => ScreenOrientation.Portrait;
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The first enabled camera tagged MainCamera; one is made on first use.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllSceneObjects())
                {
                    if (go.activeInHierarchy && go.CompareTag("MainCamera"))
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null)
                        {
                            return c;
                        }
                    }
                }
                // Unity returns null when no active camera is tagged MainCamera, but here a new
                // one is made and returned.
                var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
                return cameraObject.AddComponent<Camera>();
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>A new instance; Awake and OnEnable are called, as Unity does.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = CreateRaw(type);
            instance.SendLoaded();
            return instance;
        }

        internal static ScriptableObject CreateRaw(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = type.Name;
            return instance;
        }

        /// <summary>Awake and OnEnable, after the fields are set.</summary>
        internal void SendLoaded()
        {
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                System.Reflection.MethodInfo method = Engine.FindMethod(GetType(), message);
                if (method != null && method.GetParameters().Length == 0)
                {
                    Engine.Guard(() => method.Invoke(this, null));
                }
            }
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public override string ToString() => text;
    }

    /// <summary>Art is a blank placeholder: an asset with a name.</summary>
    public class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The rect is always 100 by 100, whereas Unity gives the sprite's area on its texture.
        /// </summary>
        public Rect rect => new Rect(0, 0, 100, 100);
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Every clip lasts one second here, while Unity reports the clip's real length.
        /// </summary>
        public float length => 1;
    }

    public sealed class Font : Object
    {
        internal Font(string name)
        {
            this.name = name;
        }
    }

    /// <summary>Plays nothing: keeps the clip, the volume and whether it is "playing" for its clip's length.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        private float endTime = float.NegativeInfinity;

        public bool isPlaying => loop ? endTime == float.PositiveInfinity : Time.unscaledTime < endTime;

        public void Play()
        {
            endTime = clip == null ? float.NegativeInfinity : loop ? float.PositiveInfinity : Time.unscaledTime + clip.length;
        }

        public void Stop() => endTime = float.NegativeInfinity;

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);

        /// <summary>
        /// The body is empty, so nothing plays, while Unity plays the clip once at the source
        /// volume times volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute()
        {
        }

        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
