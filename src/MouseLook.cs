namespace Evritra.XR.Core
{
    using UnityEngine;
    using System.Reflection;

    public class MouseLook : Singleton<MouseLook>
    {
        [SerializeField]
        [Obfuscation(Exclude = true)]
        private float _speed = 2.0f;

        private float _horizonMovement;
        private float _verticalMovement;
        private Quaternion _cameraRotation;
        private Vector3 _tempVec3 = Vector3.zero;

        [Obfuscation(Exclude = true)]
        protected void Start()
        {
            // Locked keeps the pointer centered so Mouse X and Mouse Y keep reporting deltas at
            // the screen edge.
            Cursor.lockState = CursorLockMode.Locked;

            // Hide cursor
            Cursor.visible = false;

            _cameraRotation = Camera.main.transform.rotation;
        }

        [Obfuscation(Exclude = true)]
        protected void Update()
        {
            UpdateCameraRotation();
        }

        internal void UpdateCameraRotation()
        {
            // Axis values are per-frame deltas scaled by _speed, e.g. 0.5 with speed 2 turns 1
            // degree.
            _horizonMovement = _speed * Input.GetAxis("Mouse X");// mouse X horizontal
            _verticalMovement = _speed * Input.GetAxis("Mouse Y");// mouse Y vertical

            _cameraRotation = Camera.main.transform.rotation;
            // Upward mouse movement gives positive Mouse Y, so it is negated to pitch up. Adding
            // Euler angles works because roll stays zero, which holds while pitch is kept within
            // straight up and straight down.
            _tempVec3 = _cameraRotation.eulerAngles + Quaternion.Euler(-_verticalMovement, _horizonMovement, 0).eulerAngles;
            _tempVec3.x = Mathf.Clamp(Mathf.DeltaAngle(0, _tempVec3.x), -90, 90);

            Camera.main.transform.rotation = Quaternion.Euler(_tempVec3.x, _tempVec3.y, _tempVec3.z);
        }
    }
}
