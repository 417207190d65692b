// Stand-in for the Unity engine: Transform, the hierarchy with local and world poses.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }

        public int childCount => _children.Count;

        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException; Unity throws its
        /// own exception for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => _children[index];

        public Vector3 position
        {
            get => _parent != null ? _parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => _parent != null ? _parent.rotation * localRotation : localRotation;
            set => localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, localScale) : localScale;

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent != null ? _parent.TransformPoint(inParent) : inParent;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = _parent != null ? _parent.InverseTransformPoint(point) : point;
            var local = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        /// <summary>Keeps the world pose unless worldPositionStays is false; moving under an inactive parent deactivates.</summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            var wasActive = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = parent != null ? parent.lossyScale : Vector3.one;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                Engine.Activate(gameObject, !wasActive);
            }
        }

        /// <summary>A direct child by name.</summary>
        public Transform Find(string name) => _children.Find(child => child.name == name);

        public void DetachChildren()
        {
            foreach (var child in _children.ToArray())
            {
                child.SetParent(null);
            }
        }

        /// <summary>True for the transform itself and for any of its ancestors.</summary>
        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t._parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
