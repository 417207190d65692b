/*
 * Stores the controller reports that ControllerInput forwards. A connection state or an
 * orientation sample goes straight to its listeners, while the key state, battery level and
 * charging flag are only kept for callers to read. A repeated report is stored and raised again.
 */
namespace Evritra.XR.Core
{
    using System.Reflection;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Keeps what the controller last reported through ControllerInput: its connection state, key state
    /// and battery. Listeners hear each connection state and each orientation sample.
    /// </summary>
    public class InputDataManager : Singleton<InputDataManager>
    {
        [Tooltip("Hand the controller's raw orientation to the controller model.")]
        [SerializeField, Obfuscation(Exclude = true, Feature = "renaming")]
        public bool UseRawDataInController = true;

        private readonly UnityEventExtension.UnityEvent1 _connectionChanged = new UnityEventExtension.UnityEvent1();
        private readonly UnityEventExtension.UnityEvent2 _quaternionChanged = new UnityEventExtension.UnityEvent2();
        /// <summary>
        /// This starts as STATE_INVALID, so ControllerConnected stays false until a ready state is
        /// reported.
        /// </summary>
        private int _connectionState = (int)ControllerConnectionState.STATE_INVALID;

        /// <summary>
        /// True while the last connection state is STATE_ON_DEVICE_READY.
        /// </summary>
        public bool ControllerConnected => _connectionState == (int)ControllerConnectionState.STATE_ON_DEVICE_READY;

        /// <summary>
        /// This starts as SingleUp, so ControllerInputModule sees no key held until SingleDown
        /// arrives; each state stays until the next one replaces it.
        /// </summary>
        internal KeyEventState KeyState { get; private set; } = KeyEventState.SingleUp;

        public float BatteryPercent { get; private set; }

        public bool Charging { get; private set; }

        public void AddConnectionChangeListener(UnityAction<int> listener)
        {
            _connectionChanged.AddListener(listener);
        }

        public void AddQuaternionChangeListener(UnityAction<float[]> listener)
        {
            _quaternionChanged.AddListener(listener);
        }

        public void RemoveQuaternionListener(UnityAction<float[]> listener)
        {
            _quaternionChanged.RemoveListener(listener);
        }

        internal void SetConnectionState(int connState)
        {
            // The state is stored before the listeners run, so a listener that reads
            // ControllerConnected already sees the new value.
            _connectionState = connState;
            _connectionChanged.Invoke(connState);
        }

        internal void SetQuaternion(float[] quaternion)
        {
            // Samples are not kept: only the listeners registered at this moment receive the
            // array, in x, y, z, w order.
            _quaternionChanged.Invoke(quaternion);
        }

        internal void SetKeyState(KeyEventState state)
        {
            KeyState = state;
        }

        internal void SetBattery(float percent, bool charging)
        {
            BatteryPercent = percent;
            Charging = charging;
        }
    }
}
