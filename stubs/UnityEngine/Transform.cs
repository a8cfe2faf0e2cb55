// Stand-in for the Unity engine's Transform: a local pose under a parent, world pose derived
// from it, and the children found by name or index.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private Quaternion _localRotation = Quaternion.identity;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        // Multiplying by identity turns a zero quaternion into identity.
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value * Quaternion.identity; } }

        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
                localScale = value == null ? s : new Vector3(s.x / value.lossyScale.x, s.y / value.lossyScale.y, s.z / value.lossyScale.z);
            }
        }

        internal void Detach() { if (_parent != null) _parent.children.Remove(this); _parent = null; }
        internal void AttachTo(Transform parent) { _parent = parent; parent.children.Add(this); }

        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition) + _parent.position; }
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 v = Quaternion.Inverse(_parent.rotation) * (value - _parent.position), s = _parent.lossyScale;
                localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public void Translate(Vector3 translation) { position += TransformDirection(translation); }

        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException in this stub, where
        /// Unity throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Only a direct child whose name matches exactly is found here; Unity's Transform.Find
        /// also follows a slash-separated path such as "a/b" down the hierarchy.
        /// </summary>
        public Transform Find(string name) { return children.Find(c => c.name == name); }
        public Transform FindChild(string name) { return Find(name); }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
