// Stand-in for Unity's engine services: Debug, Application, scenes, attributes, plain components and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Debug output goes to standard output, LogError with an "Error: " prefix, where Unity writes
    /// to its player log; several engine services below only record or log what they are asked.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        private static string _createdDataPath;

        // Setting TANKS_DATA_PATH: the folder of PlayerPrefs and saved files; TANKS_LANGUAGE: the system language.
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("TANKS_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "tanks-data");
                if (path != _createdDataPath)
                {
                    Directory.CreateDirectory(path);
                    _createdDataPath = path;
                }
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage lang;
                return Enum.TryParse(Environment.GetEnvironmentVariable("TANKS_LANGUAGE"), out lang) ? lang : SystemLanguage.English;
            }
        }

        public static event Action quitting;

        /// <summary>
        /// Unlike Unity, Quit does not end the process: it calls OnApplicationQuit on each live
        /// behaviour, saves the boot clock, raises quitting and then returns.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            foreach (var mb in Lifecycle.behaviours.ToArray())
            {
                if (!mb.destroyed) Lifecycle.Call(mb, "OnApplicationQuit");
            }
            AndroidJavaClass.SaveBootClock();
            quitting?.Invoke();
        }

        /// <summary>
        /// Only logs the address, where Unity would open it in the device's browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Material(Material source)
        {
            name = source.name;
            foreach (var pair in source._values) _values[pair.Key] = pair.Value;
        }

        public Material(string name)
        {
            this.name = name;
        }

        public void SetTexture(string name, Texture value) { _values[name] = value; }
        public Texture GetTexture(string name) { return _values.TryGetValue(name, out var v) ? v as Texture : null; }
        public void SetVector(string name, Vector4 value) { _values[name] = value; }
        public Vector4 GetVector(string name) { return _values.TryGetValue(name, out var v) ? (Vector4)v : default(Vector4); }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// True whenever the object is active in the hierarchy, where Unity asks whether any camera
        /// renders it.
        /// </summary>
        public bool isVisible { get { return gameObject.activeInHierarchy; } }
    }

    public sealed class Light : Behaviour
    {
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public class Collider : Component
    {
    }

    public sealed class Animation : Behaviour
    {
        public int playCount;

        public bool Play()
        {
            playCount++;
            return true;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public sealed class Camera : Behaviour
    {
        public int pixelWidth { get; set; } = 1280;
        public int pixelHeight { get; set; } = 720;

        /// <summary>
        /// Any Camera found, where Unity returns the enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        /// <summary>
        /// No projection: the point's offset from the camera is added to the screen centre and its
        /// depth is taken along forward, unlike Unity's perspective transform.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = position - transform.position;
            return new Vector3(pixelWidth / 2f + local.x, pixelHeight / 2f + local.y, Vector3.Dot(local, transform.forward));
        }
    }

    public enum ShadowResolution { Low, Medium, High, VeryHigh }

    public static class QualitySettings
    {
        public static float lodBias { get; set; } = 1f;
        public static int masterTextureLimit { get; set; }
        public static float shadowDistance { get; set; } = 50f;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static float resolutionScalingFixedDPIFactor { get; set; } = 1f;
    }

    public class AndroidJavaObject
    {
    }

    // Only android.os.SystemClock.elapsedRealtime, answered from the engine clock. The device is not rebooted
    // between runs of the program: its boot clock goes on from where the last run quit (kept in the data folder).
    public class AndroidJavaClass : AndroidJavaObject
    {
        private static long? _bootBase;
        private readonly string _className;

        private static string BootClockFile { get { return Path.Combine(Application.persistentDataPath, "elapsedRealtime"); } }

        private static long ElapsedRealtime
        {
            get
            {
                if (_bootBase == null) _bootBase = File.Exists(BootClockFile) ? long.Parse(File.ReadAllText(BootClockFile)) : 0;
                return _bootBase.Value + (long)(Time.realtime_ * 1000);
            }
        }

        internal static void SaveBootClock()
        {
            File.WriteAllText(BootClockFile, ElapsedRealtime.ToString());
        }

        public AndroidJavaClass(string className)
        {
            _className = className;
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (_className == "android.os.SystemClock" && methodName == "elapsedRealtime")
            {
                return (ReturnType)Convert.ChangeType(ElapsedRealtime, typeof(ReturnType));
            }
            throw new NotSupportedException(_className + "." + methodName);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }

        internal Scene(string name)
        {
            this.name = name;
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    // Scenes are engine assets: the host registers a builder per scene name.
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        internal static string activeSceneName = "";
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void Register(string sceneName, Action builder)
        {
            _builders[sceneName] = builder;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeSceneName);
        }

        /// <summary>
        /// Unity loads a scene on the next frame and only logs an error for one not in the build;
        /// here an unknown name throws, and the builder, the deferred calls and sceneLoaded all run
        /// before LoadScene returns.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!_builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in GameObject.all.ToArray())
                {
                    if (!go.isAsset && go.transform.parent == null && go.sceneName != "DontDestroyOnLoad") Object.Destroy(go);
                }
            }
            string previous = activeSceneName;
            activeSceneName = sceneName;
            GameObject.deferDepth++;
            try
            {
                _builders[sceneName]();
            }
            finally
            {
                GameObject.deferDepth--;
            }
            if (mode == LoadSceneMode.Additive) activeSceneName = previous;
            Lifecycle.FlushDeferred();
            sceneLoaded?.Invoke(new Scene(sceneName), mode);
        }
    }
}
