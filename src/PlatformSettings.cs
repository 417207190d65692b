/*
 * Picks which serialized platform configuration applies to the running device, and exposes its
 * interaction type, UI scale and Z positions as static properties. Awake registers the singleton
 * and then calls GetPlatformConfig. In the editor it selects the config by EditorPlatform. On
 * devices it first matches SystemInfo.deviceModel against each entry's DeviceModel patterns, then
 * falls back by runtime platform. The static properties read the resolved Platform and use the
 * class constants while it is null. Start then passes the interaction type to InteractionContext.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Evritra.XR.Core
{
#pragma warning disable 649

    /// <summary>
    /// Runs in edit mode too, so Awake and OnRenderObject fire outside play mode, and Awake guards
    /// its play-only steps with Application.isPlaying.
    /// </summary>
    [ExecuteAlways]
    public class PlatformSettings : Singleton<PlatformSettings>
    {
        /// <summary>
        /// These fallbacks apply only while Platform is unresolved. PlatformConfig's fields start
        /// from the same values.
        /// </summary>
        private const TargetPlatform DefaultPlatform = TargetPlatform.Desktop;
        private const InteractionType DefaultInteractionType = InteractionType.Gaze;
        private const float DefaultScale = 1.0f;
        private const float DefaultPosZ = 2.5f;
        private const float DefaultReticlePosZ = 2.49f;
        /// <summary>
        /// One frame at 60 frames per second, in seconds (1/60 ≈ 0.01667).
        /// </summary>
        public const float FrameDelay = 0.01667f;
     
        /// <summary>
        /// Set only by the GetPlatformConfig overloads. It stays null when no entry matched, and
        /// the properties below then return their default constants.
        /// </summary>
        public static PlatformConfig Platform { get; private set; }

        /// <summary>
        /// Returns Gaze whenever no instance exists, even in the editor. With an instance, the
        /// editor uses EditorInteraction whatever Platform holds, and a device uses the resolved
        /// config's type, or Gaze when Platform is null.
        /// </summary>
        public static InteractionType InteractionType => Instance ?
            Application.isEditor ? Instance.EditorInteraction : Platform?.InteractionType ?? DefaultInteractionType
            : InteractionType.Gaze;

        public static float Scale => Platform?.Scale ?? DefaultScale;

        public static float PositionZ => Platform?.PositionZ ?? DefaultPosZ;

        public static float ReticlePositionZ => Platform?.ReticleZ ?? DefaultReticlePosZ;
        /// <summary>
        /// Example: at Time.timeScale 0.5 this is 0.01667 × 0.5 = 0.008335 seconds, and at
        /// timeScale 0 it is 0.
        /// </summary>
        public static float ScaledFrameDelay => FrameDelay * Time.timeScale;

        /// <summary>
        /// Read only when Application.isEditor is true, in place of device-model matching.
        /// </summary>
        [Tooltip("Select platform type for Unity Editor."), Obfuscation(Exclude = true, Feature = "renaming")]
        [SerializeField]
        public TargetPlatform EditorPlatform;

        [Tooltip("Select interaction type for Unity Editor."), Obfuscation(Exclude = true, Feature = "renaming")]
        [SerializeField]
        public InteractionType EditorInteraction;

        /// <summary>
        /// The string keys are never read during resolution, which scans only the values.
        /// </summary>
        [Header("Platform Configurations"), SerializeField, Obfuscation(Exclude = true, Feature = "renaming")]
        public PlatformConfigs Platforms;

        /// <summary>
        /// Cached by IsA3GlassConnected: each object is looked up until obtained and then reused by
        /// every later call.
        /// </summary>
        private static AndroidJavaObject _activity, _devMgrInst;

        [Serializable]
        public class PlatformConfig
        {
            [Tooltip("Select platform type.")]
            public TargetPlatform PlatformType;

            /// <summary>
            /// Each entry is tried both as a regular expression and as an exact string. An
            /// unanchored pattern matches anywhere in the model name.
            /// </summary>
            [Header("Platform Matching"), Tooltip("Device model could be matched by full text or regular expression.")]
            public string[] DeviceModel;

            [Tooltip("Set camera rig name."), Header("Camera Rig")]
            public string CameraRigName;

            [Tooltip("Select interaction type for current platform.")]
            public InteractionType InteractionType;

            [Header("UI"), Tooltip("UI canvas scale value for current platform.")]
            public float Scale = DefaultScale;

            [Tooltip("UI canvas position Z value for current platform.")]
            public float PositionZ = DefaultPosZ;

            [Tooltip("Deprecated, would be removed in next release.")]
            public float ReticleZ = DefaultReticlePosZ;
        }

        [Serializable]
        public class PlatformConfigs : SerializableDictionary<string, PlatformConfig> { }

        [Obfuscation(Exclude = true)]
        protected override void Awake()
        {
            // In play mode a second copy destroys itself before anything else runs, so the first
            // instance and its resolved Platform remain.
            if (Application.isPlaying && Instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            // In edit mode an existing Instance skips registration and resolution, but the logging
            // settings below still apply.
            if (!Instance)
            {
                base.Awake();
                GetPlatformConfig();
            }

            // Debug builds show the developer console and log everything. Other builds keep only
            // warnings and errors.
            Debug.developerConsoleVisible = Debug.isDebugBuild;
            Debug.unityLogger.filterLogType = Debug.isDebugBuild ? LogType.Log : LogType.Warning;

            if (!Application.isPlaying)
            {
                return;
            }
            // Transform.Find looks up a direct child by this exact name.
            var cameraRig = transform.Find("CameraRigPlaceholder");
            if (!cameraRig)
            {
                Debug.LogError("Unable to find the CameraRigPlaceholder, it is not a child of the Context.");
                return;
            }
            CameraRigPlaceholder rigPlaceholder = cameraRig.GetComponent<CameraRigPlaceholder>();
            if (!rigPlaceholder)
            {
                Debug.LogError("Unable to find the CameraRigPlaceholder Component, it is not assigned.");
                return;
            }
           
            // Runs after GetPlatformConfig, so Platform is already resolved when the placeholder
            // initializes.
            rigPlaceholder.Initialize();
            
            // Reached only when the placeholder was found. Start calls DontDestroyOnLoad again
            // when an InteractionContext exists.
            DontDestroyOnLoad(gameObject);
        }

        [Obfuscation(Exclude = true)]
        protected void Start()
        {
            // Without an InteractionContext, Start neither initializes input nor marks the object
            // persistent.
            if (!InteractionContext.Instance)
            {
                return;    
            }
            // Gaze maps to the gaze input module and Touch to mouse input. Any other value leaves
            // the context uninitialized.
            switch (InteractionType)
            {
                case InteractionType.Gaze:
                    InteractionContext.Instance.
                        InitializeInteractionContext(InputModuleType.Gaze);
                    break;
                case InteractionType.Touch:
                    InteractionContext.Instance.
                        InitializeInteractionContext(InputModuleType.MouseInput);
                    break;
            }
            
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Returns false off Android or when the device manager could not be obtained. Otherwise it
        /// asks the Java manager for the glass connection state on every call.
        /// </summary>
        public static bool IsA3GlassConnected()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return false;
            }

            // The current activity is the argument to the manager's getInstance, so it is fetched
            // first.
            if (_activity == null)
            {
                // Obtain current activity instance from unity player
                _activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                    .GetStatic<AndroidJavaObject>("currentActivity");
            }

            // Skipped once the manager is cached, so later calls only make the state query.
            if (_activity != null && _devMgrInst == null)
            {
                // Obtain singleton instance from DeviceManager
                var devControllerClass = new AndroidJavaClass("com.evritra.xrtoolkit.plugin.DeviceManager");
                if (devControllerClass != null)
                {
                    _devMgrInst = devControllerClass.CallStatic<AndroidJavaObject>("getInstance", _activity);
                }
            }

            return _devMgrInst != null && _devMgrInst.Call<bool>("getOBGlassConnectionState");
        }

        private static void GetPlatformConfig()
        {
            // Without an instance or a Platforms dictionary, Platform stays null and the static
            // properties use their defaults.
            if (!Instance || Instance.Platforms == null)
            {
                Debug.LogWarning($"[{nameof(PlatformSettings)}::{nameof(GetPlatformConfig)}] No Platform Settings available");
                return;
            }
            
            if (Application.isEditor)
            {
                // In the editor the device model is ignored, and only EditorPlatform selects the
                // config.
                GetPlatformConfig(Instance.EditorPlatform);
            }
            else
            {
                // The model match is tried before any runtime-platform fallback.
                GetPlatformConfig(SystemInfo.deviceModel);

                // A model match is final unless its type is the one gated by IsA3GlassConnected
                // and that call returns false. Then the fallback below runs, and if it finds no
                // entry, Platform keeps the model match.
                if (Platform != null && (Platform.PlatformType != TargetPlatform.ThinkRealityA3 || IsA3GlassConnected()))
                {
                    return;
                }

                // Android and iOS fall back to Handheld, the three WSA player architectures share
                // one target, and any other runtime platform falls back to Desktop.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        GetPlatformConfig(TargetPlatform.Handheld);
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        GetPlatformConfig(TargetPlatform.Handheld);
                        break;
                    case RuntimePlatform.WSAPlayerX86:
                    case RuntimePlatform.WSAPlayerX64:
                    case RuntimePlatform.WSAPlayerARM:
                        GetPlatformConfig(TargetPlatform.HoloLens);
                        break;
                    default:
                        Debug.Log($"[{nameof(PlatformSettings)}::{nameof(GetPlatformConfig)}] Defaulting to Platform [{nameof(TargetPlatform.Desktop)}] " +
                            $"for Runtime Platform [{Application.platform}]");
                        GetPlatformConfig(TargetPlatform.Desktop);
                        break;
                }
            }

            // Platform is null here only when the editor selection, or both the model match and
            // the fallback, found no entry.
            if (Platform != null)
            {
                return;
            }
            Debug.LogError($"[{nameof(PlatformSettings)}::{nameof(GetPlatformConfig)}] Platform could not be resolved");
        }

        /// <summary>
        /// Scans every config of the requested type and keeps the last one that applies, because
        /// the loop never breaks. An entry with an empty DeviceModel list applies to any device. A
        /// non-empty list must match the current model.
        /// </summary>
        private static void GetPlatformConfig(TargetPlatform targetPlatform)
        {
            var deviceName = SystemInfo.deviceModel;
            foreach (var platformConfig in Instance.Platforms.Values)
            {
                if (platformConfig == null || platformConfig.PlatformType != targetPlatform)
                {
                    continue;
                }

                // An empty list marks the entry as unrestricted, so it counts as mapped.
                var isMapped = platformConfig.DeviceModel.Length == 0;

                if (platformConfig.DeviceModel.Length != 0)
                {
                    for (var i = 0; i < platformConfig.DeviceModel.Length; i++)
                    {
                        var regex = new Regex(platformConfig.DeviceModel[i]);
                        // The model qualifies if the pattern matches anywhere or the string is
                        // equal. For example, pattern "^Model" matches the model name "Model X1".
                        if (!regex.IsMatch(deviceName) && platformConfig.DeviceModel[i] != deviceName)
                        {
                            continue;
                        }
                        isMapped = true;
                        break;
                    }
                }

                if (platformConfig.DeviceModel.Length != 0 & !isMapped)
                {
                    continue;
                }
                Debug.Log($"[{nameof(PlatformSettings)}::{nameof(GetPlatformConfig)}] " +
                    $"Detected Platform [{platformConfig.PlatformType}] for Device Name [{SystemInfo.deviceModel}]");
                Platform = platformConfig;
            }
        }

        /// <summary>
        /// Returns at the first match in dictionary value order and ignores the entry's platform
        /// type. Entries with a null list or blank patterns are skipped, so they can be chosen only
        /// by the type-based overload.
        /// </summary>
        private static void GetPlatformConfig(string deviceName)
        {
            foreach (var platformConfig in Instance.Platforms.Values)
            {
                if (platformConfig?.DeviceModel == null)
                {
                    continue;
                }
                for (int i = 0; i < platformConfig.DeviceModel.Length; i++)
                {
                    var configDeviceName = platformConfig.DeviceModel[i];
                    // An empty pattern would match every model name, so skipping it keeps such
                    // entries from claiming any device.
                    if (string.IsNullOrEmpty(configDeviceName))
                    {
                        continue;
                    }
                    var regex = new Regex(configDeviceName);
                    
                    if (!regex.IsMatch(deviceName) && configDeviceName != deviceName)
                    {
                        continue;
                    }
                    Debug.Log($"[{nameof(PlatformSettings)}::{nameof(GetPlatformConfig)}] " +
                        $"Detected Platform [{platformConfig.PlatformType}] for Device Mapping [{configDeviceName} - {SystemInfo.deviceModel}]");
                    Platform = platformConfig;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the configured entries only in the Windows editor. Elsewhere it returns an empty
        /// array, and it returns null when Platforms itself is null.
        /// </summary>
        public PlatformConfig[] GetPlatforms()
        {
            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                return new PlatformConfig[0];
            }

            return Platforms?.Values.ToArray();
        }
        /// <summary>
        /// Also runs in edit mode. In the Windows editor it re-registers this object as Instance
        /// whenever the static is empty. It calls only base.Awake, so neither platform resolution
        /// nor rig setup happens here.
        /// </summary>
        private void OnRenderObject()
        {
            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                return;
            }
            if (Instance)
            {
                return;
            }

            base.Awake();
        }
    }
}
