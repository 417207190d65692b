namespace Evritra.XR.Core
{
    using UnityEngine;

    /// <summary>
    /// The receiver that the controller device calls. It hands the connection state, the orientation,
    /// the keys and the battery on to InputDataManager, whether or not it is enabled.
    /// </summary>
    public class ControllerInput : MonoBehaviour, IControllerInputEvent
    {
        public void OnBatteryChanged(float percent, bool charging)
        {
            InputDataManager.Instance.SetBattery(percent, charging);
        }

        public void OnConnectionStateChanged(int connState)
        {
            InputDataManager.Instance.SetConnectionState(connState);
        }

        /// <summary>
        /// The quaternion comes as x, y, z, w.
        /// </summary>
        public void OnQuaternionChanged(float[] quaternion, int paramInt)
        {
            InputDataManager.Instance.SetQuaternion(quaternion);
        }

        public void OnSingleKeyDown(int keycode)
        {
            InputDataManager.Instance.SetKeyState(KeyEventState.SingleDown);
        }

        public void OnSingleKeyUp(int keycode)
        {
            InputDataManager.Instance.SetKeyState(KeyEventState.SingleUp);
        }

        public void OnKeyLongPress(int keycode)
        {
            InputDataManager.Instance.SetKeyState(KeyEventState.LongPress);
        }

        public void OnKeyDoubleClick(int keycode)
        {
            InputDataManager.Instance.SetKeyState(KeyEventState.DoubleClick);
        }
    }
}
