// Stand-in for the Unity engine: Application, SystemInfo, Screen, Debug and SceneManager, with values the host sets.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor,
        OSXEditor,
        LinuxEditor,
        WindowsPlayer,
        Android,
        IPhonePlayer,
        WSAPlayerX86,
        WSAPlayerX64,
        WSAPlayerARM
    }

    public static class Application
    {
        /// <summary>Set by the host; the editor by default.</summary>
        public static RuntimePlatform platform { get; set; }
        public static bool isPlaying { get; set; } = true;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

        internal static void Reset()
        {
            platform = RuntimePlatform.WindowsEditor;
            isPlaying = true;
            SystemInfo.deviceModel = "PC";
            Screen.width = 1920;
            Screen.height = 1080;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The host can set the device model in this stub; in Unity it is read-only and comes from
        /// the device.
        /// </summary>
        public static string deviceModel { get; set; } = "PC";
    }

    public static class Screen
    {
        /// <summary>
        /// The host sets the screen size in this stub, while Unity's Screen.width and Screen.height
        /// are read-only sizes of the display.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum LogType
    {
        Error,
        Warning,
        Log
    }

    public class Logger
    {
        /// <summary>Messages less severe than this are dropped.</summary>
        public LogType filterLogType = LogType.Log;
    }

    /// <summary>Writes to the console.</summary>
    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();
        public static bool developerConsoleVisible { get; set; }
        public static bool isDebugBuild { get; set; } = true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);

        private static void Write(LogType type, object message)
        {
            if (type <= unityLogger.filterLogType)
            {
                Console.WriteLine($"[{type}] {message}");
            }
        }

        internal static void Reset()
        {
            unityLogger.filterLogType = LogType.Log;
            developerConsoleVisible = false;
            isDebugBuild = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene s_activeScene = new Scene { name = "SampleScene" };

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => s_activeScene;

        public static Scene CreateScene(string sceneName) => new Scene { name = sceneName };

        /// <summary>Raises activeSceneChanged with the last and the new active scene.</summary>
        public static bool SetActiveScene(Scene scene)
        {
            var last = s_activeScene;
            s_activeScene = scene;
            activeSceneChanged?.Invoke(last, scene);
            // This stub always returns true, while Unity returns false when the scene is not
            // loaded.
            return true;
        }

        internal static void Reset()
        {
            s_activeScene = new Scene { name = "SampleScene" };
            activeSceneChanged = null;
        }
    }
}
