// Stand-in for Unity's Resources (assets read from Resources/ in the build output), PlayerPrefs (a file) and WWW (HttpClient).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Assets are read as files under Resources next to the build output, chosen by type: .txt for
    /// text, .png for images and .json for ScriptableObjects, while prefabs come from builders the
    /// host registers, where Unity loads packed assets; PlayerPrefs keeps a JSON file and WWW makes
    /// real HTTP requests.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Func<GameObject>> _prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        // Prefabs are engine assets: the host registers the builder of the GameObject that stands for each.
        public static void RegisterPrefab(string path, Func<GameObject> builder)
        {
            _prefabBuilders[path] = builder;
            _cache.Remove(Key(path, typeof(GameObject)));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject)) ?? Load(path, typeof(TextAsset)) ?? Load(path, typeof(Sprite));
        }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                var go = Load(path, typeof(GameObject)) as GameObject;
                return go == null ? null : go.GetComponent<T>();
            }
            return Load(path, typeof(T)) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Folder, path);
            if (!Directory.Exists(dir)) return new T[0];
            string ext = Extension(typeof(T));
            return Directory.GetFiles(dir, "*" + ext).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/')))
                .Where(a => a != null).ToArray();
        }

        // The loaded assets of that type (src needs no scene objects from it).
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return _cache.Values.Where(type.IsInstanceOfType).ToArray();
        }

        private static string Key(string path, Type type)
        {
            return type.Name + ":" + path.Replace("//", "/");
        }

        private static string Extension(Type type)
        {
            if (type == typeof(TextAsset)) return ".txt";
            if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type)) return ".png";
            return ".json";
        }

        private static Object Load(string path, Type type)
        {
            path = path.Replace("//", "/");
            string key = Key(path, type);
            if (_cache.TryGetValue(key, out var cached)) return cached;
            Object asset = null;
            if (type == typeof(GameObject))
            {
                if (_prefabBuilders.TryGetValue(path, out var builder))
                {
                    GameObject.creatingAsset = true;
                    try { asset = builder(); }
                    finally { GameObject.creatingAsset = false; }
                }
            }
            else
            {
                string file = Path.Combine(Folder, path + Extension(type));
                if (!File.Exists(file)) return null;
                if (type == typeof(TextAsset))
                {
                    asset = new TextAsset { text = File.ReadAllText(file) };
                }
                else if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type))
                {
                    var bytes = File.ReadAllBytes(file);
                    // Only the size is read, as big-endian integers at offsets 16 and 20, where a
                    // PNG header holds width and height; no pixels load, and a file too short
                    // gives 0.
                    var texture = new Texture2D { width = ReadInt(bytes, 16), height = ReadInt(bytes, 20), name = Path.GetFileName(path) };
                    asset = type == typeof(Sprite) ? (Object)new Sprite { texture = texture } : texture;
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    var so = (ScriptableObject)Activator.CreateInstance(type, true);
                    _cache[key] = so;
                    so.name = Path.GetFileName(path);
                    using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        JsonAsset.Fill(so, doc.RootElement);
                    }
                }
            }
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                _cache[key] = asset;
            }
            return asset ?? (_cache.TryGetValue(key, out var cachedAsset) ? cachedAsset : null);
        }

        private static int ReadInt(byte[] bytes, int offset)
        {
            if (bytes.Length < offset + 4) return 0;
            return bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];
        }

        internal static object AssetReference(string path, Type type)
        {
            return string.IsNullOrEmpty(path) ? null : Load(path, type == typeof(Object) ? typeof(GameObject) : type);
        }
    }

    // Reads a ScriptableObject's serialized fields from JSON, as Unity serializes them.
    internal static class JsonAsset
    {
        /// <summary>
        /// Serialized fields are matched by name in JSON and object references are read as
        /// Resources paths, where Unity reads its own asset format; a field missing from the JSON
        /// keeps its initial value.
        /// </summary>
        public static void Fill(object target, JsonElement json)
        {
            for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (json.TryGetProperty(f.Name, out var value)) f.SetValue(target, Read(value, f.FieldType));
                }
            }
        }

        private static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.ToString();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(json.GetDouble(), type);
            if (typeof(Object).IsAssignableFrom(type)) return Resources.AssetReference(json.GetString(), type);
            if (type.IsArray)
            {
                var items = json.EnumerateArray().Select(e => Read(e, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in json.EnumerateArray()) list.Add(Read(e, type.GetGenericArguments()[0]));
                return list;
            }
            object obj = Activator.CreateInstance(type, true);
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
            {
                foreach (var f in type.GetFields())
                {
                    if (json.TryGetProperty(f.Name, out var v)) f.SetValue(obj, Convert.ChangeType(v.GetDouble(), f.FieldType));
                }
                return obj;
            }
            Fill(obj, json);
            return obj;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;
        private static string _loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        /// <summary>
        /// Every change rewrites the whole file at once, so Save below does nothing, where Unity
        /// keeps changes in memory until Save or quit.
        /// </summary>
        private static void Put(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            File.WriteAllText(FilePath, "{}");
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue; }
        public static void SetInt(string key, int value) { Put(key, value); }
        public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue; }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue; }
        public static void SetString(string key, string value) { Put(key, value); }
        public static void Save() { }
    }

    // A real HTTP GET. Setting TANKS_URL_MAP: "prefix=replacement;..." points fixed addresses at this machine.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<HttpResponseMessage> _task;
        private string _text;
        private string _error;

        public WWW(string url)
        {
            this.url = MapUrl(url);
            try
            {
                _task = _client.GetAsync(this.url);
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
        }

        public string url { get; }

        /// <summary>
        /// The text before a pair's first = is matched as a prefix and replaced by the rest: with
        /// the pair "A=B", the url "A/x" becomes "B/x"; the first pair that matches wins.
        /// </summary>
        public static string MapUrl(string url)
        {
            var map = Environment.GetEnvironmentVariable("TANKS_URL_MAP");
            if (string.IsNullOrEmpty(map)) return url;
            foreach (var pair in map.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && url.StartsWith(pair.Substring(0, eq))) return pair.Substring(eq + 1) + url.Substring(eq);
            }
            return url;
        }

        public bool isDone { get { return _task == null || _task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (!isDone) return null;
                Complete();
                return _error;
            }
        }

        public string text
        {
            get
            {
                if (!isDone) return "";
                Complete();
                return _text ?? "";
            }
        }

        private void Complete()
        {
            if (_text != null || _error != null || _task == null) return;
            if (_task.IsFaulted || _task.IsCanceled)
            {
                _error = _task.Exception?.GetBaseException().Message ?? "Request cancelled";
                return;
            }
            var response = _task.Result;
            if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
            _text = response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Does nothing, where Unity's Dispose would abort a request still running.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
