// Stand-in for the Unity engine: Transform and RectTransform (parents' scale and rotation ignored).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform _parent;
        internal List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public Transform FindChild(string name)
        {
            return _children.Find(child => child.name == name);
        }

        public void SetAsFirstSibling()
        {
            // With no parent this throws here; Unity reorders the object among the scene's root
            // objects.
            _parent._children.Remove(this);
            _parent._children.Insert(0, this);
        }

        internal override Component CopyTo(GameObject target)
        {
            var copy = (RectTransform)target.transform;
            var rect = (RectTransform)this;
            copy.localPosition = localPosition;
            copy.localScale = localScale;
            copy.anchorMin = rect.anchorMin;
            copy.anchorMax = rect.anchorMax;
            copy.anchoredPosition = rect.anchoredPosition;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }

        public Vector2 anchorMax { get; set; }

        public Vector2 anchoredPosition { get; set; }
    }
}
