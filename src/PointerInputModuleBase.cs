namespace Evritra.XR.Core
{
    using System.Reflection;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// What the gaze, controller and mouse modules share: one pointer raycast each frame, its target
    /// taken with RaycastResultComparerByMinDistance, exit and enter sent as the target changes, move
    /// while the pointer moves over it, and a press that clicks when released over the pressed target.
    /// </summary>
    public abstract class PointerInputModuleBase : BaseInputModule
    {
        private static readonly RaycastResultComparerByMinDistance RaycastComparer = new RaycastResultComparerByMinDistance();

        private static readonly ExecuteEvents.EventFunction<IPointerMoveHandler> PointerMoveHandler =
            (handler, eventData) => handler.OnPointerMove((PointerEventData)eventData);

        private PointerEventData _pointerData;

        protected PointerEventData PointerData => _pointerData ?? (_pointerData = new PointerEventData(eventSystem));

        /// <summary>
        /// Raycasts from the screen position, which a raycaster may move to its hit, and returns the
        /// target's raycast; its gameObject is null when nothing is hit.
        /// </summary>
        protected RaycastResult UpdatePointer(Vector2 position)
        {
            var lastPosition = PointerData.position;
            PointerData.position = position;
            eventSystem.RaycastAll(PointerData, m_RaycastResultCache);
            var raycast = m_RaycastResultCache.MaxOfDefault(RaycastComparer);
            m_RaycastResultCache.Clear();
            PointerData.pointerCurrentRaycast = raycast;

            var target = raycast.gameObject;
            if (target && target == PointerData.pointerEnter && PointerData.position != lastPosition)
            {
                ExecuteEvents.ExecuteHierarchy(target, PointerData, PointerMoveHandler);
            }
            HandlePointerExitAndEnter(PointerData, target);
            return raycast;
        }

        /// <summary>
        /// The pointer leaves its target when the module is turned off.
        /// </summary>
        [Obfuscation(Exclude = true)]
        protected override void OnDisable()
        {
            if (_pointerData != null)
            {
                HandlePointerExitAndEnter(_pointerData, null);
            }
        }

        /// <summary>
        /// Sends pointer down; the object that handles it, or else the target's click handler, is kept
        /// as pressed.
        /// </summary>
        protected void Press(GameObject target)
        {
            PointerData.pointerPress = ExecuteEvents.ExecuteHierarchy(target, PointerData, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
        }

        /// <summary>
        /// Sends pointer up to the pressed object, and click when it is released over that object.
        /// </summary>
        protected void Release(GameObject target)
        {
            var pressed = PointerData.pointerPress;
            PointerData.pointerPress = null;
            ExecuteEvents.Execute(pressed, PointerData, ExecuteEvents.pointerUpHandler);
            if (pressed && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.Execute(pressed, PointerData, ExecuteEvents.pointerClickHandler);
            }
        }
    }
}
