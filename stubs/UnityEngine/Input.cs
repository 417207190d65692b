// Stand-in for the Unity engine: Input as the host sets it for a frame, the gyroscope and the cursor.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// These members are numbered 0 to 3 here, not with Unity's key code values, so compare
        /// them only by name.
        /// </summary>
        Return,
        KeypadEnter,
        JoystickButton0,
        Menu
    }

    public enum TouchPhase
    {
        Began,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled;
        /// <summary>The device's orientation, set by the host.</summary>
        public Quaternion attitude = Quaternion.identity;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    /// <summary>The host fills KeysDown, KeysUp, MouseButtonsDown, MouseButtonsUp, Axes and Touches for the next frame; they clear after it.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
        public static readonly HashSet<int> MouseButtonsDown = new HashSet<int>();
        public static readonly HashSet<int> MouseButtonsUp = new HashSet<int>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static readonly List<Touch> Touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static bool compensateSensors { get; set; }
        public static int touchCount => Touches.Count;

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => KeysUp.Contains(key);
        public static bool GetMouseButtonDown(int button) => MouseButtonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => MouseButtonsUp.Contains(button);
        /// <summary>
        /// An axis name that is not set gives 0 in this stub, while Unity throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out var value) ? value : 0f;
        public static Touch GetTouch(int index) => Touches[index];

        internal static void EndFrame()
        {
            KeysDown.Clear();
            KeysUp.Clear();
            MouseButtonsDown.Clear();
            MouseButtonsUp.Clear();
            Axes.Clear();
            Touches.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
            gyro = new Gyroscope();
            compensateSensors = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
