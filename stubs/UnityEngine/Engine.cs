// Stand-in for the Unity engine: the player loop (lifecycle messages, frames, coroutines, Instantiate, Destroy) and Time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Android;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>For the host: runs frames, pauses the application and resets the engine between tests.</summary>
    public static class Engine
    {
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, then pending destroys.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            // Time.time grows by the unscaled step here, so a timeScale of 0 does not stop it as
            // it does in Unity.
            Time.time += Time.deltaTime;
            foreach (var behaviour in ActiveBehaviours().Where(b => !b._started))
            {
                behaviour._started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in ActiveBehaviours().Where(b => b._started))
            {
                Send(behaviour, "Update");
            }
            ResumeCoroutines(false);
            foreach (var behaviour in ActiveBehaviours().Where(b => b._started))
            {
                Send(behaviour, "LateUpdate");
            }
            ResumeCoroutines(true);
            foreach (var obj in s_destroyQueue.ToArray())
            {
                DestroyNow(obj);
            }
            s_destroyQueue.Clear();
            Input.EndFrame();
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Sends OnApplicationPause to every active script.</summary>
        public static void Pause(bool pause)
        {
            foreach (var behaviour in ActiveBehaviours())
            {
                Send(behaviour, "OnApplicationPause", pause);
            }
        }

        /// <summary>Destroys every object, newest first, and puts the engine's state back to the editor's defaults.</summary>
        public static void Reset()
        {
            foreach (var gameObject in GameObject.s_all.AsEnumerable().Reverse().ToArray())
            {
                DestroyNow(gameObject);
            }
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            Resources.s_assets.Clear();
            Material.s_all.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Debug.Reset();
            SceneManager.Reset();
            Permission.Reset();
            com.evritra.xrtoolkit.plugin.DeviceManager.GlassConnected = false;
            RenderTexture.active = null;
        }

        /// <summary>The scripts of this moment, each checked for being active and enabled as it is reached.</summary>
        private static IEnumerable<MonoBehaviour> ActiveBehaviours() =>
            GameObject.s_all.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<MonoBehaviour>()).ToArray().Where(b => b.isActiveAndEnabled);

        private static void Send(Component component, string message, params object[] args)
        {
            if (!(component is MonoBehaviour) || component._destroyed)
            {
                return;
            }
            var key = (component.GetType(), message);
            if (!s_messages.TryGetValue(key, out var method))
            {
                for (var type = component.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethods(Declared).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                s_messages[key] = method;
            }
            try
            {
                method?.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, the exception is logged and the frame goes on.
                Console.WriteLine($"[Exception] {e.InnerException}");
            }
        }

        internal static Component NewComponent(Type type, GameObject gameObject)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = gameObject;
            return component;
        }

        /// <summary>Awake once, then OnEnable while enabled.</summary>
        internal static void Wake(Component component)
        {
            if (!component._awoken)
            {
                component._awoken = true;
                Send(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.isActiveAndEnabled && !behaviour._enableCalled)
            {
                behaviour._enableCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Sleep(Component component)
        {
            if (component is Behaviour behaviour && behaviour._enableCalled)
            {
                behaviour._enableCalled = false;
                Send(behaviour, "OnDisable");
            }
        }

        /// <summary>Wakes or puts to sleep an object that became active or inactive, and its active children.</summary>
        internal static void Activate(GameObject gameObject, bool active)
        {
            foreach (var component in gameObject._components.ToArray())
            {
                if (active) Wake(component); else Sleep(component);
            }
            foreach (var child in gameObject.transform._children.ToArray().Where(child => child.gameObject.activeSelf))
            {
                Activate(child.gameObject, active);
            }
        }

        internal static void DestroyLater(Object obj) => s_destroyQueue.Add(obj);

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform._children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var component in gameObject._components.ToArray())
                {
                    Kill(component);
                }
                gameObject.transform._parent?._children.Remove(gameObject.transform);
                GameObject.s_all.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                Kill(component);
                component.gameObject._components.Remove(component);
            }
            obj._destroyed = true;
        }

        private static void Kill(Component component)
        {
            Sleep(component);
            if (component._awoken)
            {
                Send(component, "OnDestroy");
            }
            component._destroyed = true;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in s_coroutines.ToArray())
            {
                if (coroutine._done || !coroutine._owner || !coroutine._owner.gameObject.activeInHierarchy)
                {
                    s_coroutines.Remove(coroutine);
                    continue;
                }
                // Apart from WaitForEndOfFrame and WaitUntil, any yielded value resumes on the
                // next frame here, while Unity waits out a yielded WaitForSeconds and waits for a
                // yielded coroutine to finish.
                var wait = coroutine._routine.Current;
                if (wait is WaitForEndOfFrame)
                {
                    if (endOfFrame)
                    {
                        coroutine.MoveNext();
                    }
                }
                else if (!endOfFrame && coroutine._frame < Time.frameCount && (!(wait is WaitUntil until) || until._predicate()))
                {
                    coroutine.MoveNext();
                }
            }
        }

        /// <summary>
        /// Instantiate: clones the hierarchy, copies serialized fields (public or [SerializeField], not [NonSerialized]) with
        /// references into the hierarchy pointed at the clones, names the root "(Clone)" and wakes it when active.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(source, map);
            foreach (var pair in map.Where(pair => pair.Key is Component && !(pair.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            if (clone.activeInHierarchy)
            {
                Activate(clone, true);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform.GetType()) { layer = source.layer, tag = source.tag };
            clone.SetActive(source.activeSelf);
            map[source] = clone;
            var transform = clone.transform;
            map[source.transform] = transform;
            transform.localPosition = source.transform.localPosition;
            transform.localRotation = source.transform.localRotation;
            transform.localScale = source.transform.localScale;
            foreach (var component in source._components.Skip(1))
            {
                var copy = NewComponent(component.GetType(), clone);
                clone._components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform._children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(transform, false);
            }
            return clone;
        }

        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Transform); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Declared).Where(f => (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))))
                {
                    field.SetValue(target, MapValue(field.GetValue(source), map));
                }
            }
            if (source is Behaviour behaviour)
            {
                ((Behaviour)target)._enabled = behaviour._enabled;
            }
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out var clone) ? clone : obj;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(MapValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            // Lists and other non-Object references come back as the same instance, so the clone
            // and its source share them, while Unity's Instantiate gives the clone its own copy of
            // each serialized value.
            return value;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>The frame step: the host may set it; it is never zero.</summary>
        public static float deltaTime { get; set; } = 1f / 60f;
        /// <summary>
        /// Nothing here reads timeScale, and deltaTime keeps the host's value unscaled, while in
        /// Unity deltaTime is read-only and already multiplied by timeScale.
        /// </summary>
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            time = 0;
            frameCount = 0;
            deltaTime = 1f / 60f;
            timeScale = 1f;
        }
    }
}
