/*
 * Sends a screen-space cursor position to the gaze input module once per frame. Initialize looks
 * for a GazeInputModule in the scene and keeps it as the event target. Until one is found, Update
 * retries Initialize each frame and sends nothing. Once ready, Update sends the point one unit in
 * front of the main camera on WSA ARM players, and the fixed screen center on other platforms,
 * with a zero third argument.
 */
namespace Evritra.XR.Core
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class GazeInput : MonoBehaviour
    {
        private Vector2 _screenPosition = Vector2.zero;
        private Camera _gazeScreenPositionCamera;
        private float _halfScreenWidth = Screen.width * 0.5F;
        private float _halfScreenHeight = Screen.height * 0.5F;
        private Vector2 _screenCenter;
        private bool _initializeDone = false;
        private bool _holoLens2Device;
        private IGazeInputEvent _gazeInputEvent;

        public void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (_initializeDone)
            {
                return;
            }

            _screenCenter = new Vector2(_halfScreenWidth, _halfScreenHeight);

            var gazeInputModule = FindObjectOfType<GazeInputModule>();
            if (null == gazeInputModule)
            {
                return;
            }

            _gazeInputEvent = gazeInputModule;

            // Only WSA ARM players take the camera projection path in GetGazeScreenPosition; every
            // other platform gets _screenCenter.
            _holoLens2Device = RuntimePlatform.WSAPlayerARM == Application.platform;
            _initializeDone = true;
        }

        private Vector2 GetGazeScreenPosition()
        {
            if (_holoLens2Device)
            {
                // The camera is fetched lazily because InteractionContext.MainCamera is only
                // assigned when InitializeInteractionContext runs, and that may happen after this
                // component starts updating.
                if (null == _gazeScreenPositionCamera && null != InteractionContext.MainCamera)
                {
                    _gazeScreenPositionCamera = InteractionContext.MainCamera;
                }

                if (null != _gazeScreenPositionCamera)
                {
                    // Projects the world point one unit along the camera's forward axis, so the
                    // cursor follows the camera's own view direction and not a fixed pixel.
                    return _gazeScreenPositionCamera.WorldToScreenPoint(_gazeScreenPositionCamera.transform.position + _gazeScreenPositionCamera.transform.forward);
                }
            }

            // Reached off WSA ARM, or while no main camera is known yet.
            return _screenCenter;
        }

        public void Update()
        {
            // The first frames return early without calling OnCursorPosition, so _gazeInputEvent
            // is never used while it is still null.
            if (!_initializeDone)
            {
                Initialize();
                return;
            }

            _screenPosition = GetGazeScreenPosition();
            _gazeInputEvent.OnCursorPosition(_screenPosition.x, _screenPosition.y, 0);
        }
    }
}
