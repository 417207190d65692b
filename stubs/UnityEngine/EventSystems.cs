// Stand-in for Unity's UI package: the event system, its input modules, raycasters and pointer events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public RaycastResult pointerCurrentRaycast;
        public GameObject pointerEnter;
        public GameObject pointerPress;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public int index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    /// <summary>Takes part in EventSystem.RaycastAll while it is active and enabled.</summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class PhysicsRaycaster : BaseRaycaster
    {
        public override Camera eventCamera => GetComponent<Camera>();

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var ray = eventCamera.ScreenPointToRay(eventData.position);
            // Only the nearest hit is added, on all layers, while Unity's PhysicsRaycaster adds
            // every hit along the ray and filters by its event mask and the camera's culling mask.
            if (Physics.Raycast(ray, out var hit, eventCamera.farClipPlane, ~0))
            {
                resultAppendList.Add(new RaycastResult { gameObject = hit.transform.gameObject, module = this, distance = hit.distance, worldPosition = hit.point, screenPosition = eventData.position, index = resultAppendList.Count });
            }
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

        public EventSystem eventSystem => GetComponent<EventSystem>();

        /// <summary>Called by the EventSystem once a frame while this module is the enabled one.</summary>
        public abstract void Process();

        /// <summary>Sends exit to the old target and its parents, and enter to the new one and its parents, up to their common root.</summary>
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            var oldTarget = currentPointerData.pointerEnter;
            if (oldTarget == newEnterTarget)
            {
                return;
            }
            var commonRoot = oldTarget && newEnterTarget ? oldTarget.GetComponentsInParent<Transform>().FirstOrDefault(t => newEnterTarget.transform.IsChildOf(t)) : null;
            foreach (var t in oldTarget ? oldTarget.GetComponentsInParent<Transform>().TakeWhile(t => t != commonRoot) : Enumerable.Empty<Transform>())
            {
                ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
            }
            currentPointerData.pointerEnter = newEnterTarget;
            foreach (var t in newEnterTarget ? newEnterTarget.GetComponentsInParent<Transform>().TakeWhile(t => t != commonRoot) : Enumerable.Empty<Transform>())
            {
                ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
            }
        }
    }

    /// <summary>Unity's default module; the toolkit only removes it.</summary>
    public class StandaloneInputModule : BaseInputModule
    {
        /// <summary>
        /// Process does nothing in this stub, while Unity's module reads the mouse, touches and the
        /// submit and cancel buttons and sends pointer events.
        /// </summary>
        public override void Process() { }
    }

    public class EventSystem : UIBehaviour
    {
        protected virtual void Update()
        {
            gameObject.GetComponents<BaseInputModule>().FirstOrDefault(module => module.isActiveAndEnabled)?.Process();
        }

        /// <summary>Every active and enabled raycaster appends its hits to the cleared list.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // The results stay in the order the raycasters append them, while Unity's RaycastAll
            // sorts them by module, sorting layer, depth and distance.
            raycastResults.Clear();
            foreach (var raycaster in Object.FindObjectsOfType<BaseRaycaster>().Where(r => r.isActiveAndEnabled))
            {
                raycaster.Raycast(eventData, raycastResults);
            }
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);

        private static T[] Handlers<T>(GameObject target) =>
            target ? target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray() : new T[0];

        /// <summary>Calls the functor on each active handler of T on the target; false when it has none.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            // An exception from a handler leaves this loop and skips the remaining handlers, while
            // Unity catches and logs it for each handler and goes on.
            foreach (var handler in handlers)
            {
                functor(handler, eventData);
            }
            return handlers.Length > 0;
        }

        /// <summary>Executes on the first object from root upwards that handles T, and returns it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var handler = GetEventHandler<T>(root);
            Execute(handler, eventData, callbackFunction);
            return handler;
        }

        /// <summary>The first object from root upwards with an active handler of T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler =>
            root ? root.GetComponentsInParent<Transform>().Select(t => t.gameObject).FirstOrDefault(go => Handlers<T>(go).Length > 0) : null;
    }
}
