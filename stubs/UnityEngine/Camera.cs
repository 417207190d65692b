// Stand-in for the Unity engine: Camera (a perspective projection onto the screen), Canvas, LineRenderer and box physics.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        private float HalfHeight => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        private static float Aspect => (float)Screen.width / Screen.height;

        /// <summary>Pixels from the bottom-left corner; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var y = local.y / (local.z * HalfHeight);
            var x = local.x / (local.z * HalfHeight * Aspect);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var x = (position.x / Screen.width * 2f - 1f) * HalfHeight * Aspect;
            var y = (position.y / Screen.height * 2f - 1f) * HalfHeight;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingLayerID;
        public int sortingOrder;
    }

    /// <summary>Keeps the positions of the line; nothing is drawn.</summary>
    public class LineRenderer : Component
    {
        private Vector3[] _positions = new Vector3[2];

        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class BoxCollider : Component
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Transform transform;
    }

    public static class Physics
    {
        /// <summary>The nearest BoxCollider on an active object of a masked layer that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                // In the box's space a world distance t along the ray is the parameter t of the mapped line.
                var origin = box.transform.InverseTransformPoint(ray.origin) - box.center;
                var direction = box.transform.InverseTransformPoint(ray.origin + ray.direction) - box.transform.InverseTransformPoint(ray.origin);
                float near = 0f, far = Math.Min(maxDistance, hitInfo.transform ? hitInfo.distance : float.MaxValue);
                var o = new[] { origin.x, origin.y, origin.z };
                var d = new[] { direction.x, direction.y, direction.z };
                var h = new[] { box.size.x * 0.5f, box.size.y * 0.5f, box.size.z * 0.5f };
                for (var i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f)
                    {
                        if (Math.Abs(o[i]) > h[i]) near = float.MaxValue;
                        continue;
                    }
                    float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    hitInfo = new RaycastHit { point = ray.GetPoint(near), distance = near, transform = box.transform };
                }
            }
            return hitInfo.transform;
        }
    }

    public static class LayerMask
    {
        /// <summary>Knows the built-in layers Default (0) and UI (5).</summary>
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "UI" ? 5 : -1;

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }
}
