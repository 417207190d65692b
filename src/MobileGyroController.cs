/*
 * Turns the device gyroscope's attitude into a smoothed rotation for the main camera on each
 * frame. Each time the reference is unset (at start or after Recenter), the first frame whose
 * attitude angles are all nonzero captures the converted attitude as the new reference. From then
 * on, the camera turns toward the start rotation combined with the attitude relative to that
 * reference. Releasing the Menu key recenters. When PlatformSettings.IsA3GlassConnected returns
 * true, the camera is left untouched.
 */
namespace Evritra.XR.Core
{
    using System.Reflection;
    using UnityEngine;

    public class MobileGyroController : Singleton<MobileGyroController>
    {
        [Obfuscation(Exclude = true, Feature = "renaming")]
        [SerializeField]
        [Range(0, 1)]
        private float _smoothingFactor = 0.2f;

        private bool _recenter = false;
        private Quaternion _startRotation;

        private Quaternion _transformedQuaternion = Quaternion.identity;

        private bool GyroEnabled(Vector3 rotation)
        {
            if (!Input.gyro.enabled)
                Input.gyro.enabled = true;
            // Any Euler component that is exactly zero counts as the gyro not yet reporting, so
            // that frame is not used as the reference.
            return rotation.x != 0 && rotation.y != 0 && rotation.z != 0;
        }

        private Quaternion Transformed(Quaternion attitude)
        {
            // Negating z and w gives the same rotation as negating x and y, which mirrors the
            // attitude into the camera's axis convention.
            return new Quaternion(attitude.x, attitude.y, -attitude.z, -attitude.w);
        }

        [Obfuscation(Exclude = true)]
        protected void Start()
        {
            Input.compensateSensors = true;
            // This rotation stays fixed for the component's lifetime, and Recenter does not change
            // it.
            _startRotation = InteractionContext.MainCameraTransform.rotation;
        }

        private Quaternion Normalized()
        {
            // On the frame the reference is captured, the result is identity, so the camera aims
            // at exactly _startRotation.
            return Quaternion.Inverse(_transformedQuaternion) * Transformed(Input.gyro.attitude);
        }

        protected void Update()
        {
            if (Input.GetKeyUp(KeyCode.Menu))
            {
                Recenter();
            }

            var attitude = Input.gyro.attitude;
            var extraRotation = attitude.eulerAngles;
            if (!_recenter && GyroEnabled(extraRotation))
            {
                _recenter = true;
                _transformedQuaternion = Transformed(attitude);
            }

            if (!PlatformSettings.IsA3GlassConnected())
            {
                // The result depends on frame rate: with 0.2, each frame covers a fifth of the
                // remaining angle, 1 snaps at once, and 0 never moves the camera.
                InteractionContext.MainCameraTransform.rotation = Quaternion.Slerp(InteractionContext.MainCameraTransform.rotation, _startRotation * Normalized(),
                    _smoothingFactor);
            }
        }

        public void Recenter()
        {
            _recenter = false;
        }
    }
}
