namespace Evritra.XR.Core
{
    using UnityEngine;

    /// <summary>
    /// Works the UI with the hand controller: the ControllerRaycasters hit along the controller's ray,
    /// a controller key or TouchInput presses, and the release clicks.
    /// </summary>
    public class ControllerInputModule : PointerInputModuleBase
    {
        /// <summary>
        /// The world point where the controller ray meets its target; Vector3.zero when it meets nothing.
        /// </summary>
        public static Vector3 RaycastingPoint { get; private set; } = Vector3.zero;

        private bool _keyDown;

        public override void Process()
        {
            // The ControllerRaycasters move the position to where the controller ray hits.
            var raycast = UpdatePointer(PointerData.position);
            var target = raycast.gameObject;
            RaycastingPoint = target ? raycast.worldPosition : Vector3.zero;

            var keyDown = InputDataManager.Instance && InputDataManager.Instance.KeyState == KeyEventState.SingleDown;
            if (TouchInput.TouchStart() || (keyDown && !_keyDown))
            {
                Press(target);
            }
            if (TouchInput.TouchEnd() || (!keyDown && _keyDown))
            {
                Release(target);
            }
            _keyDown = keyDown;
        }
    }
}
