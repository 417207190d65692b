/*
 * Chooses between gaze, controller and mouse input for a scene object that persists across scene
 * loads. Awake makes sure an EventSystem exists and registers one input module per input type.
 * InitializeInteractionContext must then be called: it locates the "Main Camera", wires the data
 * manager, cursor and canvases, and selects the first input type. SwitchInputType does the actual
 * switch. It enables the matching module, input component, cursor or controller object and
 * raycasters, then raises InputModuleTypeChanged. Static members share camera, cursor timing and
 * mode with other components such as GazeInput. On Android, LateUpdate follows controller
 * connection changes by switching between controller and gaze.
 */
namespace Evritra.XR.Core
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.SceneManagement;

    [DisallowMultipleComponent]
    public class InteractionContext : Singleton<InteractionContext>
    {
        private const string TAG = "InteractionContext:: ";

        [SerializeField]
        private GameObject _gazeCursorPrefab;
        [SerializeField]
        private GameObject _controllerPrefab;

        public bool EnableDebug = false;

        /// <summary>
        /// Current cursor fill duration. 
        /// </summary>
        public static float CursorFillDuration = 1.0F;

        /// <summary>
        /// Current cursor fill animation delay.
        /// </summary>
        public static float CursorTriggerAnimDelay = 0;

        /// <summary>
        /// Input module changed notification.
        /// </summary>
        public UnityEventExtension.UnityEvent1 InputModuleTypeChanged = new UnityEventExtension.UnityEvent1();

        public GameObject GazeCursorObj { get; private set; } = null;

        [Tooltip("Controller line default distance.")]
        [SerializeField]
        public float ControllerLineDefaultDistance = 2f;

        public GameObject ControllerObj { get; private set; } = null;

        [Tooltip("Controller default offset from camera.")]
        [SerializeField]
        public Vector3 ControllerDefaultOffset = new Vector3(0F, -0.5F, 0F);

        /// <summary>
        /// controller on hand.
        /// </summary>
        public bool ControllerConnected { get; private set; } = false;

        public static Camera MainCamera { get; set; }

        public static Transform MainCameraTransform { get; set; }

        public static InteractionType InteractionType { get; set; }

        /// <summary>
        /// Current input module type.
        /// </summary>
        public static InputModuleType CurrentInputModuleType { get; set; } = InputModuleType.MouseInput;

        /// <summary>
        /// Set in Awake from PlatformSettings. It decides whether a controller module, controller
        /// input and connection listener are created, and whether the mobile gyro is skipped.
        /// </summary>
        public static bool IsA3Device { get; set; } = false;

        /// <summary>
        /// Becomes true only at the end of a successful InitializeInteractionContext and is cleared
        /// again in OnDestroy.
        /// </summary>
        public static bool InitializeDone = false;

        /// <summary>
        /// Recomputed every LateUpdate. It is true while Time.time is still before the deadline set
        /// by DelayTriggerClick.
        /// </summary>
        internal bool DelayGazeTrigger { get; private set; } = false;

        public GazeMode CurGazeMode { get; set; }

        /// <summary>
        /// True only when CurGazeMode is RepeatedGaze.
        /// </summary>
        internal bool RepeatlyGaze { get { return CurGazeMode == GazeMode.RepeatedGaze; } }

        public float ResumeEventTriggerTime { get { return _resumeEventTriggerTime; } }

        public static bool AutoTriggerPointerEvent { get; set; } = true;

        public static System.Action OnInitialize;

        private InputDataManager _inputDataManager;
        private Evritra.XR.Core.MobileGyroController _gyroController;
        private Evritra.XR.Core.MouseLook _mouseLook;
        /// <summary>
        /// Raised by the controller connection listener and consumed once in LateUpdate on Android,
        /// so the input switch happens in the frame loop and not inside the callback.
        /// </summary>
        private bool _controllerConnectedChange = false;

        /// <summary>
        /// Holds at most one module per type. Dictionary.Add throws on a repeated key, so
        /// AttachInputModuleToEventSystem is only run again while this map is empty.
        /// </summary>
        private Dictionary<InputModuleType, BaseInputModule> _inputModules = new Dictionary<InputModuleType, BaseInputModule>();

        /// <summary>
        /// Raycaster array of all scenes.
        /// </summary>
        private BaseRaycaster[] _raycasterArray = null;

        private float _resumeEventTriggerTime = 0F;

        private GazeInput _gazeInput;
        private ControllerInput _controllerInput;
        private AndroidTouchInput _touchInput;

        [Obfuscation(Exclude = true)]
        protected override void Awake()
        {
            // When Instance already resolves to an object, this returns before base.Awake, so this
            // component sets up no event system or modules.
            if (Instance)
            {
                return;
            }
            base.Awake();
            _raycasterArray = Resources.FindObjectsOfTypeAll<BaseRaycaster>();

            // Must run before AttachInputModuleToEventSystem, which creates a
            // ControllerInputModule only when IsA3Device is true.
            IsA3Device = PlatformSettings.IsA3GlassConnected();
            AttachInputModuleToEventSystem();
        }

        [Obfuscation(Exclude = true)]
        protected void Start()
        {
            // Keeps the context across scene loads, alongside the EventSystem that is also marked
            // DontDestroyOnLoad.
            DontDestroyOnLoad(gameObject);
        }

        [Obfuscation(Exclude = true)]
        protected void LateUpdate()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Handles at most one pending change per frame. For example, a disconnect while in
                // Controller mode switches to Gaze, and the flag is then cleared.
                if (_controllerConnectedChange)
                {
                    if (ControllerConnected)
                    {
                        if (CurrentInputModuleType != InputModuleType.Controller)
                        {
                            SwitchInputType(InputModuleType.Controller);
                        }
                    }
                    else
                    {
                        if (CurrentInputModuleType != InputModuleType.Gaze)
                        {
                            SwitchInputType(InputModuleType.Gaze);
                        }
                    }

                    _controllerConnectedChange = false;
                }
            }

            // Example: DelayTriggerClick(0.5F) called at Time.time 10 keeps this true until 10.5.
            DelayGazeTrigger = _resumeEventTriggerTime > Time.time;
        }

        [Obfuscation(Exclude = true)]
        protected void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                if (_inputDataManager)
                {
                    // Only refreshes the stored state. _controllerConnectedChange is not set here,
                    // so LateUpdate will not switch input type because of this read alone.
                    ControllerConnected = _inputDataManager.ControllerConnected;
                }
            }
        }

        [Obfuscation(Exclude = true)]
        protected override void OnDestroy()
        {
            // The static flag is reset so that a later context starts uninitialized. Removing the
            // scene handler is harmless even if it was never added.
            InitializeDone = false;

            //Always unregister listener to activeSceneChanged.
            SceneManager.activeSceneChanged -= OnSceneChanged;
        }

        /// <summary>
        /// Set gaze fill animation duration.
        /// </summary>
        /// <param name="durationInSeconds">duration in seconds.</param>
        public void SetCursorFillDuration(float durationInSeconds)
        {
            // Zero and negative values are rejected with an error, and the previous duration is
            // kept.
            if (durationInSeconds <= 0)
            {
                Debug.LogError("Gaze cursor fill duration can not be below zero.");
                return;
            }

            CursorFillDuration = durationInSeconds;
        }

        [Obsolete("This has been deprecated, please use 'SetCursorFillDuration' instead.")]
        public void SetGazeFillDuration(float durationInSeconds)
        {
            SetCursorFillDuration(durationInSeconds);
        }

        public void SetGazeTriggerAnimDelay(float delayInSeconds)
        {
            // Accepts any value, zero and negative included.
            CursorTriggerAnimDelay = delayInSeconds;
        }

        public void DelayTriggerClick(float delayInSeconds)
        {
            // Stores an absolute deadline. A later call replaces it, even with a shorter delay.
            _resumeEventTriggerTime = Time.time + delayInSeconds;
        }

        public void SetGazeMode(GazeMode mode)
        {
            CurGazeMode = mode;
        }

        public void SetAutoTriggerPointerEvent(bool enable)
        {
            AutoTriggerPointerEvent = enable;
        }

        public bool InitializeInteractionContext(InputModuleType type)
        {
            //Camera.main will call GetObjectsOfType method which will cost about 0.45ms.
            //This makes the HoloLens hard to create hologram.
            var mainCameraObject = GameObject.Find("Main Camera");
            // GameObject.Find only returns active objects, so the camera must be active and named
            // exactly "Main Camera".
            if (!mainCameraObject)
            {
                if (EnableDebug)
                {
                    Debug.LogWarning(TAG + " get camera failed");
                }
                // Returns before any other setup, so InitializeDone stays false and the call can
                // be repeated later.
                return false;
            }

            MainCamera = mainCameraObject.GetComponent<Camera>();
            MainCameraTransform = mainCameraObject.transform;

            // Runs before the type selection below. On IsA3Device with a controller already
            // connected it switches to Controller itself, but the requested type passed to
            // SwitchInputType further down is applied last.
            AttachInputDataManager();

            // Gyro look applies only to a built mobile player in gaze mode that is not IsA3Device;
            // the editor gets mouse look instead.
            if (!Application.isEditor && Application.isMobilePlatform && type == InputModuleType.Gaze && !IsA3Device)
            {
                EnableMobileGyro();
            }

            if (Application.isEditor && type == InputModuleType.Gaze)
            {
                EnableMouseLook();
            }

            if (EnableDebug)
            {
                Debug.Log(TAG + " get camera and transform success.");
            }

            if (type != InputModuleType.Gaze)
            {
                // For non-gaze types, the cursor is found or created hidden under the camera so
                // that a later switch to Gaze can reuse it.
                InitializeGaze(false);
            }

            if (_raycasterArray == null)
            {
                // Normally already filled in Awake; this refills it only when the array is still
                // null.
                _raycasterArray = Resources.FindObjectsOfTypeAll<BaseRaycaster>();
            }

            if (_inputModules.Count < 1)
            {
                // Awake usually registers the modules already; the guard avoids the duplicate-key
                // exception from a second registration.
                AttachInputModuleToEventSystem();
            }

            AttachMainCameraToCanvas();

            SwitchInputType(type);

            //Always check the active scene change event, and then attach bulit-in controller raycaster to all canvas.
            SceneManager.activeSceneChanged += OnSceneChanged;
            // Subscribers are told after the camera, modules and input type are set up, but just
            // before InitializeDone turns true.
            OnInitialize?.Invoke();
            InitializeDone = true;
            return true;
        }

        private void OnSceneChanged(Scene last, Scene current)
        {
            // Only controller mode needs work after a scene change, because canvases in the new
            // scene have no ControllerRaycaster yet.
            if (CurrentInputModuleType == InputModuleType.Controller)
            {
                ActivateRaycaster(InputModuleType.Controller);
            }
        }

        private void EnableMouseLook()
        {
            // Reuses a MouseLook already on this object and only adds one when none is present.
            _mouseLook = transform.GetComponent<MouseLook>();
            if (!_mouseLook)
            {
                _mouseLook = gameObject.AddComponent<MouseLook>();
            }

            _mouseLook.enabled = true;
        }

        private void EnableMobileGyro()
        {
            _gyroController = transform.GetComponent<MobileGyroController>();
            if (!_gyroController)
            {
                _gyroController = gameObject.AddComponent<MobileGyroController>();
            }

            _gyroController.enabled = true;
        }

        private void AttachGazeInput()
        {
            // FindObjectOfType searches the whole scene, so the cached input may live on another
            // object. A new component is added here only when none exists.
            if (_gazeInput == null)
            {
                _gazeInput = FindObjectOfType<GazeInput>();
                if (!_gazeInput)
                {
                    _gazeInput = gameObject.AddComponent<GazeInput>();
                }
            }

            if (_gazeInput)
            {
                _gazeInput.enabled = true;
            }
        }

        private void AttachControllerInput()
        {
            if (_controllerInput == null)
            {
                _controllerInput = FindObjectOfType<ControllerInput>();
                if (!_controllerInput)
                {
                    _controllerInput = gameObject.AddComponent<ControllerInput>();
                }
            }

            if (_controllerInput)
            {
                _controllerInput.enabled = true;
            }
        }

        private void AttachTouchInput()
        {
            if (_touchInput == null)
            {
                _touchInput = FindObjectOfType<AndroidTouchInput>();
                if (!_touchInput)
                {
                    _touchInput = gameObject.AddComponent<AndroidTouchInput>();
                }
            }

            if (_touchInput)
            {
                _touchInput.enabled = true;
            }
        }

        /// <summary>
        /// Please attach InputDataManager before attach receivers.
        /// To initialize controller conntected information.
        /// </summary>
        private void AttachInputDataManager()
        {
            _inputDataManager = transform.GetComponent<InputDataManager>();
            if (!_inputDataManager)
            {
                _inputDataManager = gameObject.AddComponent<InputDataManager>();
            }

            // Only IsA3Device gets controller input and the connection listener; on other devices
            // ControllerConnected stays false.
            if (IsA3Device)
            {
                AttachControllerInput();
                ControllerConnected = _inputDataManager.ControllerConnected;
                if (EnableDebug)
                {
                    Debug.Log(string.Format("{0} Get controller connection state = {1}", TAG, ControllerConnected));
                }

                _inputDataManager.AddConnectionChangeListener((int conState) =>
                {
                    _controllerConnectedChange = true;

                    // STATE_ON_DEVICE_READY is the only connection state treated as connected; every
                    // other value counts as disconnected.
                    ControllerConnected = (conState == (int)ControllerConnectionState.STATE_ON_DEVICE_READY);

                    if (EnableDebug)
                    {
                        Debug.Log(String.Format("{0} controller connected = {1}", TAG, ControllerConnected));
                    }
                });

                // If a controller is already connected at startup, controller mode is selected
                // right away.
                if (ControllerConnected)
                {
                    SwitchInputType(InputModuleType.Controller);
                }
            }
        }

        private void AttachMainCameraToCanvas()
        {
            Array.ForEach(FindObjectsOfType<Canvas>(), item =>
            {
                // Only canvases with no world camera get MainCamera; one already assigned is kept.
                // FindObjectsOfType skips inactive canvases.
                if (!item.worldCamera)
                {
                    item.worldCamera = MainCamera;
                }
            });
        }

        public void SwitchInputType(InputModuleType type)
        {
            // The static type is set first, so anything reading it during the switch already sees
            // the new value.
            CurrentInputModuleType = type;

            ActiveInputModule(type);

            if (EnableDebug)
            {
                Debug.Log(TAG + " SwitchInputType=" + type.ToString());
            }

            // Everything is disabled, then only the chosen input component is re-enabled.
            // MouseInput re-enables none, and touch input is never re-enabled here.
            DisableAllInput();

            switch (type)
            {
                case InputModuleType.Gaze:
                    {
                        AttachGazeInput();
                        InitializeGaze();
                        break;
                    }
                case InputModuleType.Controller:
                    {
                        AttachControllerInput();
                        InitializeController();
                        break;
                    }
                case InputModuleType.MouseInput:
                    {
                        InitializeMouseInput();
                        break;
                    }
            }

            // Raycasters are switched after the cursor objects, and listeners are told last with
            // the type cast to int.
            ActivateRaycaster(type);

            InputModuleTypeChanged?.Invoke((int)type);
        }

        private void DisableAllInput()
        {
            if (_gazeInput)
            {
                _gazeInput.enabled = false;
            }

            if (_controllerInput)
            {
                _controllerInput.enabled = false;
            }

            if (_touchInput)
            {
                _touchInput.enabled = false;
            }

            if (_touchInput)
            {
                _touchInput.enabled = false;
            }
        }

        /// <summary>
        /// Attach/Create GazeInputModule to EventSystem object.
        /// Attach/Create ControllerInputModule to EventSystem object.
        /// </summary>
        private void AttachInputModuleToEventSystem()
        {
            //Handle EventSystem.
            GameObject eventSystem = GameObject.Find("EventSystem");
            // Looks up the event system by name; a new one is created next to this object under
            // the same parent.
            if (!eventSystem)
            {
                eventSystem = new GameObject("EventSystem");
                eventSystem.AddComponent<EventSystem>();
                eventSystem.transform.parent = transform.parent;
            }
            DontDestroyOnLoad(eventSystem);

            //Handle GazeInputModule.
            GazeInputModule gazeInputModule = FindObjectOfType<GazeInputModule>();
            if (!gazeInputModule)
            {
                gazeInputModule = eventSystem.AddComponent<GazeInputModule>();
                if (EnableDebug)
                {
                    Debug.Log(TAG + " add GazeInputModule");
                }
            }
            // Registered under Gaze whether it was found or newly added.
            _inputModules.Add(InputModuleType.Gaze, gazeInputModule);

            //Handle ControllerInputModule.
            ControllerInputModule controllerInputModule = FindObjectOfType<ControllerInputModule>();
            // A controller module is created only on IsA3Device, but one that already exists
            // elsewhere is registered on any device.
            if (IsA3Device && !controllerInputModule)
            {
                controllerInputModule = eventSystem.AddComponent<ControllerInputModule>();
                if (EnableDebug)
                {
                    Debug.Log(TAG + " add ControllerInputModule");
                }
            }

            if (controllerInputModule)
            {
                _inputModules.Add(InputModuleType.Controller, controllerInputModule);
            }

            //Handle StandaloneInputModule;
            StandaloneInputModule[] standardInputModules = FindObjectsOfType<StandaloneInputModule>();
            if (standardInputModules != null && standardInputModules.Length > 0)
            {
                // Every StandaloneInputModule in the scene is destroyed, leaving the MouseInput
                // module registered below to handle mouse events.
                Array.ForEach(standardInputModules, item =>
                {
                    if (item != null)
                    {
                        Destroy(item);
                    }
                });
            }

            //Handle ThinkRealityStandaloneInputModule
            ThinkRealityStandaloneInputModule mouseInputModule = FindObjectOfType<ThinkRealityStandaloneInputModule>();
            if (!mouseInputModule)
            {
                mouseInputModule = eventSystem.AddComponent<ThinkRealityStandaloneInputModule>();
                if (EnableDebug)
                {
                    Debug.Log(TAG + " add ThinkRealityStandaloneInputModule");
                }
            }
            _inputModules.Add(InputModuleType.MouseInput, mouseInputModule);
        }

        private void ActiveInputModule(InputModuleType type)
        {
            // An empty map means Awake registered nothing, so there is nothing to toggle.
            if (_inputModules.Count < 1)
            {
                if (EnableDebug)
                {
                    Debug.Log("InteractionContext::  there is none input module attached.");
                }
                return;
            }

            foreach (var item in _inputModules)
            {
                if (item.Value)
                {
                    // Exactly the module for the requested type ends up enabled. Example:
                    // Controller with no controller module registered leaves all modules disabled.
                    item.Value.enabled = (item.Key == type);
                }
            }
        }

        private void ActivateRaycaster(InputModuleType type)
        {
            //DontDestroyOnLoad object will persist when changing scene,but their CACHED references to raycaster will become missing.
            _raycasterArray = FindObjectsOfType<BaseRaycaster>(true);

            switch (type)
            {
                case InputModuleType.Controller:
                    {
                        Array.ForEach(_raycasterArray, item =>
                        {
                            // In controller mode only ControllerRaycasters stay on. Example: a
                            // canvas with a GraphicRaycaster gets it disabled and a
                            // ControllerRaycaster found or added and enabled. An existing
                            // ControllerRaycaster is reused, so repeated calls do not stack
                            // components.
                            item.enabled = (item is ControllerRaycaster);
                            if (!item.enabled)
                            {
                                if (item.transform.GetComponent<Canvas>())
                                {
                                    //This function could be called multi times when onActiveSceneChanged called,make sure there is none controller raycaster exisits.
                                    ControllerRaycaster controllerRaycaster = item.transform.GetComponent<ControllerRaycaster>();
                                    if (!controllerRaycaster)
                                    {
                                        controllerRaycaster = item.gameObject.AddComponent<ControllerRaycaster>();
                                    }

                                    controllerRaycaster.enabled = true;
                                }
                            }
                        });
                        break;
                    }
                case InputModuleType.Gaze:
                case InputModuleType.MouseInput:
                default:
                    {
                        Array.ForEach(_raycasterArray, item =>
                        {
                            // Gaze, MouseInput and any other value enable only physics and graphic
                            // raycasters, which also switches off every ControllerRaycaster.
                            item.enabled = (item is PhysicsRaycaster || item is UnityEngine.UI.GraphicRaycaster);
                        });
                        break;
                    }
            }
        }

        private void InitializeGaze(bool show = true)
        {
            // The controller model is always hidden, even when the cursor is being created hidden.
            ControllerObj?.SetActive(false);

            if (GazeCursorObj)
            {
                // An already known cursor is shown here even when show is false.
                GazeCursorObj.SetActive(true);
                return;
            }

            // Transform.Find checks only the camera's direct children named "GazeCursor".
            var gazeCursorObj = MainCameraTransform.Find("GazeCursor");
            if (gazeCursorObj)
            {
                GazeCursorObj = gazeCursorObj.gameObject;
                GazeCursorObj.SetActive(show);
                return;
            }

            if (!_gazeCursorPrefab)
            {
                _gazeCursorPrefab = Resources.Load<GameObject>("Prefabs/GazeCursorDefault");
            }

            if (!_gazeCursorPrefab)
            {
                if (EnableDebug)
                {
                    Debug.LogError("Gaze cursor prefab not found of path: Prefabs/GazeCursorDefault");
                }
                return;
            }

            GazeCursorObj = Instantiate(_gazeCursorPrefab);
            // SetParent keeps the world pose the prefab was instantiated with while making it
            // follow the camera.
            GazeCursorObj.transform.SetParent(MainCameraTransform);
            GazeCursorObj.name = "GazeCursor";
            GazeCursorObj.SetActive(show);
        }

        private void InitializeController()
        {
            GazeCursorObj?.SetActive(false);

            // Reuses the existing controller model and leaves its current pose untouched.
            if (ControllerObj != null)
            {
                ControllerObj.SetActive(true);
                return;
            }

            if (!ControllerObj)
            {
                if (_controllerPrefab == null)
                {
                    _controllerPrefab = Resources.Load<GameObject>("Prefabs/Controller");
                }

                if (_controllerPrefab)
                {
                    ControllerObj = Instantiate(_controllerPrefab);
                    if (ControllerObj)
                    {
                        ControllerObj.name = "Controller";
                    }
                    else
                    {
                        Debug.LogError("InteractionContext::  instantiate controller object failed.");
                        return;
                    }
                }
                else
                {
                    Debug.LogError("InteractionContext::  cannot find Controller prefab.");
                    return;
                }
            }

            // A new controller model is left unparented at world (0, -0.5, 0) with identity
            // rotation and unit scale.
            ControllerObj.transform.position = new Vector3(0F, -0.5F, 0F);
            ControllerObj.transform.rotation = Quaternion.Euler(0, 0, 0);
            ControllerObj.transform.localScale = Vector3.one;
            ControllerObj.SetActive(true);
        }

        private void InitializeMouseInput()
        {
            // Mouse mode shows neither the controller model nor the gaze cursor.
            ControllerObj?.SetActive(false);
            GazeCursorObj?.SetActive(false);
        }
    }
}
