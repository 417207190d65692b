/*
 * Static polling helpers report whether a press started or ended in the current frame. Joystick
 * button 0, Return and keypad Enter are checked first, and a key event returns true without
 * looking at touches.
 */
namespace Evritra.XR.Core
{
    using UnityEngine;

    public class TouchInput
    {
        public static bool TouchStart()
        {
            if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                return true;
            }
            else if (Input.touchCount > 0)
            {
                // Only touch index 0 counts, and only its Began phase returns true; Moved or
                // Stationary return false.
                return Input.GetTouch(0).phase == TouchPhase.Began;
            }
            return false;
        }

        public static bool TouchEnd()
        {
            if (Input.GetKeyUp(KeyCode.JoystickButton0) || Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                return true;
            }
            else if (Input.touchCount > 0)
            {
                // Mirrors TouchStart: true only when the first touch reports Ended in this frame.
                return Input.GetTouch(0).phase == TouchPhase.Ended;
            }
            return false;
        }
    }
}
