// Stand-in for the engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour, ScriptableObject, Resources): a plain replacement that lets the plugin run outside
// the game. Written from the plugin's calls and the engine's public documentation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontUnloadUnusedAsset = 32, HideAndDontSave = 61 }

    public class Object
    {
        /// <summary>Every object that is not destroyed, in creation order.</summary>
        internal static readonly List<Object> Live = new List<Object>();
        internal bool destroyed;

        private string _name = "";
        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }

        protected Object() => Live.Add(this);

        public override string ToString() => name;

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Clones a GameObject with its children and components under <paramref name="parent" />.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = ((GameObject)(Object)original).CloneInto(parent, map);
            foreach (var component in map.Values.OfType<Component>()) component.RemapReferences(map);
            copy.name += "(Clone)";
            copy.AwakeIfActive();
            return (T)(Object)copy;
        }

        /// <summary>Destroys at once: OnDestroy runs, and children and components go with the object.</summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (var child in go.transform.Cast<Transform>().ToList()) DestroyImmediate(child.gameObject);
                    foreach (var component in go.components.ToList()) DestroyImmediate(component);
                    go.transform.SetParent(null, false);
                    break;
                case MonoBehaviour behaviour:
                    behaviour.Send("OnDestroy");
                    Coroutine.Running.RemoveAll(c => c.owner == behaviour);
                    break;
            }

            if (obj is Component c2) c2.gameObject.components.Remove(c2);
            obj.destroyed = true;
            Live.Remove(obj);
        }

        /// <summary>Destroys at the end of the current frame.</summary>
        public static void Destroy(Object obj) => EngineLoop.PendingDestroy.Add(obj);

        public static void DontDestroyOnLoad(Object target) { }

        internal Object CloneObject() => (Object)MemberwiseClone();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        private bool _activeSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform { get; private set; }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>An asset (a prefab in Resources, and what is under it) lies in no scene.</summary>
        public Scene scene => new Scene(!transform.root.gameObject.isAsset);

        public void SetActive(bool value)
        {
            _activeSelf = value;
            AwakeIfActive();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.type) == null) AddComponent(required.type);
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is Transform t)
            {
                // A RectTransform takes the place of the plain Transform, keeping its place in the tree.
                if (transform != null)
                {
                    t.TakeOver(transform);
                    DestroyImmediate(transform);
                }
                transform = t;
            }
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) behaviour.AwakeOnce();
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInChildren<T>(bool includeInactive = false)
            => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, found);
        }

        internal GameObject CloneInto(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { layer = layer, tag = tag, hideFlags = hideFlags, _activeSelf = _activeSelf };
            map[this] = copy;
            foreach (var component in components)
            {
                if (component is Transform t)
                {
                    if (t is RectTransform) copy.AddComponent<RectTransform>();
                    copy.transform.CopyLocal(t);
                    map[t] = copy.transform;
                    continue;
                }
                var clone = (Component)component.CloneObject();
                clone.gameObject = copy;
                clone.OnCloned();
                Live.Add(clone);
                copy.components.Add(clone);
                map[component] = clone;
            }
            copy.transform.SetParent(parent, false);
            foreach (Transform child in transform) child.gameObject.CloneInto(copy.transform, map);
            return copy;
        }

        internal void AwakeIfActive()
        {
            if (!activeInHierarchy) return;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) behaviour.AwakeOnce();
            foreach (Transform child in transform.Cast<Transform>().ToList()) child.gameObject.AwakeIfActive();
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual void OnCloned() { }

        /// <summary>Points fields that referenced the original hierarchy at the clone's parts.</summary>
        internal void RemapReferences(Dictionary<Object, Object> map)
        {
            for (var type = GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(this) is Object value && map.TryGetValue(value, out var copy))
                        field.SetValue(this, copy);
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform root => _parent == null ? this : _parent.root;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        internal void CopyLocal(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }

        internal void TakeOver(Transform old)
        {
            CopyLocal(old);
            foreach (var child in old._children.ToList()) child.SetParent(this, false);
            var oldParent = old._parent;
            old.SetParent(null, false);
            SetParent(oldParent, false);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>
    /// Awake runs once the behaviour is active in the hierarchy, Update each frame while it is;
    /// coroutines run to their first yield at once and resume each frame after a <c>yield return null</c>.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private bool _awoken;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step()) Coroutine.Running.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => Coroutine.Running.Remove(routine);

        internal override void OnCloned() => _awoken = false;

        internal void AwakeOnce()
        {
            if (_awoken) return;
            _awoken = true;
            Send("Awake");
        }

        internal void Send(string message)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                method.Invoke(this, null);
                return;
            }
        }
    }

    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> Running = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator _routine;
        internal int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _routine = routine;
        }

        internal bool Step()
        {
            lastFrame = EngineLoop.frameCount;
            return _routine.MoveNext();
        }
    }

    public static class Time
    {
        public static float unscaledTime { get; internal set; }
    }

    /// <summary>The host's side of the engine: runs one frame of the game loop.</summary>
    public static class EngineLoop
    {
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static int frameCount;

        /// <summary>Advances the clock, runs Update on active behaviours, resumes coroutines,
        /// then carries out the frame's Destroy calls.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            frameCount++;
            Time.unscaledTime += deltaTime;
            foreach (var behaviour in Object.Live.OfType<MonoBehaviour>().ToList())
                if (behaviour != null && behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour.gameObject.scene.IsValid())
                    behaviour.Send("Update");
            foreach (var coroutine in Coroutine.Running.ToList())
                if (coroutine.lastFrame != frameCount && Coroutine.Running.Contains(coroutine) && !coroutine.Step())
                    Coroutine.Running.Remove(coroutine);
            foreach (var obj in PendingDestroy.ToList()) Object.DestroyImmediate(obj);
            PendingDestroy.Clear();
        }

        /// <summary>Destroys every object and forgets every resource, as a fresh start of the game.</summary>
        public static void Reset()
        {
            foreach (var obj in Object.Live.ToList()) Object.DestroyImmediate(obj);
            Resources.Assets.Clear();
            Coroutine.Running.Clear();
            PendingDestroy.Clear();
        }
    }

    /// <summary>Assets by path, filled by the host as the game's content.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>Host side: makes <paramref name="asset" /> loadable under <paramref name="path" />.</summary>
        public static void Add(string path, Object asset)
        {
            if (asset is GameObject go) go.isAsset = true;
            Assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
            => Assets.TryGetValue(path, out var asset) && asset is T t && t != null ? t : null;

        public static T[] LoadAll<T>(string path) where T : Object
            => Assets.Where(a => a.Key.StartsWith(path.TrimEnd('/') + "/", StringComparison.Ordinal))
                .Select(a => a.Value).OfType<T>().Where(a => a != null).ToArray();

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
    }
}

namespace UnityEngine.SceneManagement
{
    public readonly struct Scene
    {
        private readonly bool _valid;
        internal Scene(bool valid) => _valid = valid;
        public bool IsValid() => _valid;
    }
}
