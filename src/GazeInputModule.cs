namespace Evritra.XR.Core
{
    using System;
    using System.Reflection;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Works the UI by gaze: GazeInput sends the gaze point, which is raycast each frame. While the
    /// same target stays hit the cursor fills and then clicks it; TouchInput presses and clicks at once.
    /// The ICursorStateChanged components on the context's GazeCursorObj hear the cursor's state.
    /// </summary>
    public class GazeInputModule : PointerInputModuleBase, IGazeInputEvent
    {
        private Vector2 _cursorPosition;
        private float _gazeTime;
        private bool _dwellClicked;

        public void OnCursorPosition(float x, float y, float z)
        {
            _cursorPosition = new Vector2(x, y);
        }

        public override void Process()
        {
            var lastTarget = PointerData.pointerEnter;
            var raycast = UpdatePointer(_cursorPosition);
            var target = raycast.gameObject;

            if (target != lastTarget)
            {
                if (lastTarget)
                {
                    NotifyCursor(cursor => cursor.OnCursorExit(lastTarget, raycast.worldPosition, IsReactable(lastTarget)));
                }
                if (target)
                {
                    var clickable = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) != null;
                    NotifyCursor(cursor => cursor.OnCursorEnter(target, raycast.worldPosition, IsReactable(target), clickable));
                }
                _gazeTime = 0;
                _dwellClicked = false;
            }
            else if (target)
            {
                NotifyCursor(cursor => cursor.OnCursorHover(target, raycast.worldPosition, IsReactable(target)));
                Dwell(target);
            }

            if (!target)
            {
                NotifyCursor(cursor => cursor.OnCursorIdle());
            }

            if (TouchInput.TouchStart())
            {
                Press(target);
            }
            if (TouchInput.TouchEnd())
            {
                Release(target);
            }
        }

        /// <summary>
        /// The fill waits CursorTriggerAnimDelay, then runs for CursorFillDuration. When full it clicks
        /// once, or at every fill with RepeatedGaze, while AutoTriggerPointerEvent is on and the
        /// context's DelayGazeTrigger is off.
        /// </summary>
        private void Dwell(GameObject target)
        {
            _gazeTime += Time.deltaTime;
            var fill = Mathf.Clamp01((_gazeTime - InteractionContext.CursorTriggerAnimDelay) / InteractionContext.CursorFillDuration);
            NotifyCursor(cursor => cursor.OnCursorDwell(fill));

            var context = InteractionContext.Instance;
            if (fill < 1f || (_dwellClicked && !context.RepeatlyGaze) || !InteractionContext.AutoTriggerPointerEvent || context.DelayGazeTrigger)
            {
                return;
            }
            Press(target);
            Release(target);
            if (context.RepeatlyGaze)
            {
                _gazeTime = 0;
            }
            else
            {
                _dwellClicked = true;
            }
        }

        private static bool IsReactable(GameObject target)
        {
            return ExecuteEvents.GetEventHandler<IEventSystemHandler>(target) != null;
        }

        private static void NotifyCursor(Action<ICursorStateChanged> notify)
        {
            var cursor = InteractionContext.Instance ? InteractionContext.Instance.GazeCursorObj : null;
            if (!cursor)
            {
                return;
            }
            Array.ForEach(cursor.GetComponents<ICursorStateChanged>(), notify);
        }

        [Obfuscation(Exclude = true)]
        protected override void OnEnable()
        {
            NotifyCursor(cursor => cursor.OnCursorEnabled());
        }

        [Obfuscation(Exclude = true)]
        protected override void OnDisable()
        {
            base.OnDisable();
            NotifyCursor(cursor => cursor.OnCursorDisabled());
        }
    }
}
