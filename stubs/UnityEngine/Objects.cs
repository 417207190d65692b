// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name;

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>Unity's null: a destroyed object is false and compares equal to null.</summary>
        public static implicit operator bool(Object obj) => !IsNull(obj);

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object obj ? this == obj : other == null && IsNull(this);

        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Engine.Clone(original, parent, position, rotation);

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.DestroyLater(obj);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>
        /// Unity keeps the target alive across scene loads; this stub's empty body does nothing
        /// with it.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        /// <summary>Components of type T on active GameObjects, or with includeInactive on every GameObject but assets.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            GameObject.s_all.Where(go => includeInactive ? !go.isAsset : go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;
        public int layer;
        public string tag = "Untagged";

        /// <summary>A Transform type among the components (RectTransform) becomes the object's transform.</summary>
        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            var transformType = components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
            _components.Add(Engine.NewComponent(transformType, this));
            s_all.Add(this);
            foreach (var type in components.Where(type => type != transformType))
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)_components[0];

        public bool activeSelf => _activeSelf;

        /// <summary>A registered asset or a child of one, which no scene holds.</summary>
        internal bool isAsset => Resources.s_assets.ContainsValue(this) || (transform._parent != null && transform._parent.gameObject.isAsset);

        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == _activeSelf)
            {
                return;
            }
            var wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Engine.Activate(this, !wasActive);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>On an active object the component wakes at once: Awake, then OnEnable.</summary>
        public Component AddComponent(Type componentType)
        {
            var component = Engine.NewComponent(componentType, this);
            _components.Add(component);
            if (activeInHierarchy)
            {
                Engine.Wake(component);
            }
            return component;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        /// <summary>
        /// Also returns components on inactive child objects, which Unity's call without arguments
        /// skips.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            GetComponents<T>().Concat(transform._children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>Components of type T on this object and its ancestors, nearest first.</summary>
        public T[] GetComponentsInParent<T>() =>
            GetComponents<T>().Concat(transform._parent != null ? transform._parent.gameObject.GetComponentsInParent<T>() : new T[0]).ToArray();

        /// <summary>
        /// Compares the whole name only; Unity's GameObject.Find also resolves a path with '/'
        /// separators.
        /// </summary>
        public static GameObject Find(string name) => s_all.FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => s_all.FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken, _started;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public override string name { get => _gameObject.name; set => _gameObject.name = value; }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        /// <summary>
        /// Searches every ancestor, inactive ones too, while Unity's call without arguments skips
        /// inactive objects.
        /// </summary>
        public T GetComponentInParent<T>() => _gameObject.GetComponentsInParent<T>().FirstOrDefault();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true, _enableCalled;

        /// <summary>Switching it on an awake, active object calls OnEnable or OnDisable.</summary>
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (_awoken && gameObject.activeInHierarchy)
                {
                    if (value) Engine.Wake(this); else Engine.Sleep(this);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && !_destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even on an inactive object; Unity refuses to start a coroutine there and
            // returns null.
            var coroutine = new Coroutine(this, routine);
            Engine.s_coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine._done = true;
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal int _frame;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { _owner = owner; _routine = routine; }

        internal void MoveNext()
        {
            _frame = Time.frameCount;
            _done = !_routine.MoveNext();
        }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
    }

    public sealed class WaitForEndOfFrame { }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        /// <summary>For the host: makes an asset loadable under the path.</summary>
        public static void Register(string path, Object asset) => s_assets[path] = asset;

        public static T Load<T>(string path) where T : Object => s_assets.TryGetValue(path, out var asset) ? asset as T : null;

        /// <summary>Components of type T on every GameObject, inactive ones included, and materials not destroyed.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            GameObject.s_all.SelectMany(go => go.GetComponents<T>()).Concat(Material.s_all.Where(m => m).OfType<T>()).ToArray();
    }
}
