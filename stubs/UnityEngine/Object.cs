// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component): no rendering, no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// A destroyed object compares equal to null, as in Unity, but destruction, activation and
    /// component changes all apply at once, and Instantiate copies serialized fields by reflection,
    /// pointing references inside the copied hierarchy at their copies.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string _name;

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : _name; }
            set
            {
                if (this is Component c && c.gameObject != null) c.gameObject.name = value;
                else _name = value;
            }
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x.destroyed;
            bool yNull = ReferenceEquals(y, null) || y.destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Returns the bare name, whereas Unity appends the type in parentheses, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Destroys at once, so the object reads as null right after this call; Unity delays
        /// destruction until after the current frame's update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.sceneName = "DontDestroyOnLoad";
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectOfType<T>(false);
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var result = new List<T>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.destroyed || go.isAsset || (!includeInactive && !go.activeInHierarchy)) continue;
                foreach (var c in go.components)
                {
                    if (c is T tc && (includeInactive || !(c is Behaviour b) || b.enabled)) result.Add(tc);
                }
            }
            return result.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is ScriptableObject)
            {
                var copy = (T)Cloner.CopyObject(original, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject go = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = Cloner.CloneHierarchy(go, parent);
            if (original is GameObject) return clone as T;
            int index = go.components.IndexOf(original as Component);
            return clone.components[index] as T;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static bool creatingAsset;
        internal static int deferDepth;
        internal static readonly List<GameObject> deferred = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal string sceneName;
        private bool _activeSelf = true;
        private Transform _transform;

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject() : this("New Game Object")
        {
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            isAsset = creatingAsset;
            sceneName = isAsset ? null : SceneManager.activeSceneName;
            if (withTransform) AddComponentInternal(typeof(Transform));
            all.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return new Scene(transform.root.gameObject.sceneName); } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !_activeSelf) return false;
                var parent = _transform.parent;
                return parent == null ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = AddComponentInternal(type);
            Lifecycle.Refresh(this);
            return c;
        }

        internal Component AddComponentInternal(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && _transform != null)
            {
                if (type == _transform.GetType() || type == typeof(Transform)) return _transform;
                var rect = (Transform)Activator.CreateInstance(type);
                rect.CopyFrom(_transform);
                components[components.IndexOf(_transform)] = rect;
                rect.gameObject = this;
                _transform.destroyed = true;
                _transform = rect;
                return rect;
            }
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is Transform t) _transform = t;
            if (c is MonoBehaviour mb) Lifecycle.behaviours.Add(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = GetComponentsInChildren<T>(includeInactive);
            return list.Length > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, result, includeInactive);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> result, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, result, includeInactive);
            }
        }

        /// <summary>
        /// Searches inactive parents too, whereas Unity's overload without includeInactive returns
        /// only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string path)
        {
            foreach (var go in all.ToArray())
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
                if (go.GetPath() == path || (path.IndexOf('/') < 0 && go.name == path)) return go;
            }
            return null;
        }

        public string GetPath()
        {
            return transform.parent == null ? name : transform.parent.gameObject.GetPath() + "/" + name;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb) Lifecycle.Disable(mb, true);
            }
            transform.SetParent(null);
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform { get { return _gameObject.transform; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

        internal void DestroyComponent()
        {
            // A Transform is silently kept here; Unity also refuses to destroy one but logs an
            // error.
            if (this is Transform) return;
            if (this is MonoBehaviour mb) Lifecycle.Disable(mb, true);
            destroyed = true;
            _gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour) Lifecycle.Refresh(gameObject);
            }
        }

        public bool isActiveAndEnabled { get { return !destroyed && _enabled && gameObject.activeInHierarchy; } }
    }

    internal static class Cloner
    {
        public static GameObject CloneHierarchy(GameObject source, Transform parent)
        {
            var map = new Dictionary<object, object>();
            GameObject.deferDepth++;
            GameObject root;
            try
            {
                root = CreateCopies(source, map);
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component c) CopyFields(c, pair.Value, map);
                }
                root.name = source.name + "(Clone)";
                root.transform.SetParent(parent, false);
            }
            finally
            {
                GameObject.deferDepth--;
            }
            Lifecycle.FlushDeferred();
            return root;
        }

        private static GameObject CreateCopies(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.isAsset = false;
            copy.sceneName = SceneManager.activeSceneName;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            foreach (var c in source.components)
            {
                map[c] = copy.AddComponentInternal(c.GetType());
            }
            GameObject.deferred.Add(copy);
            foreach (var child in source.transform.children)
            {
                var childCopy = CreateCopies(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        public static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        public static object CopyObject(object source, Dictionary<object, object> map)
        {
            var copy = Activator.CreateInstance(source.GetType(), true);
            map[source] = copy;
            CopyFields(source, copy, map);
            return copy;
        }

        public static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Object) return value;
            if (value is UnityEventBase ev) return ev.CopyRemapped(map);
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (type.GetCustomAttribute<SerializableAttribute>() != null) return CopyObject(value, map);
            return value;
        }
    }
}
