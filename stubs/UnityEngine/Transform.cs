// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy, local/world position and scale, UI rect size.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> Children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return (object)parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToArray().GetEnumerator();
        }

        public Vector3 lossyScale
        {
            get
            {
                if ((object)parentTransform == null)
                {
                    return localScale;
                }
                return Vector3.Scale(parentTransform.lossyScale, localScale);
            }
        }

        public Vector3 position
        {
            get
            {
                if ((object)parentTransform == null)
                {
                    return localPosition;
                }
                // World position here only adds the parent's scaled offset and has no rotation,
                // while Unity's position also applies the parents' rotations.
                return parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                if ((object)parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                localPosition = Divide(value - parentTransform.position, parentTransform.lossyScale);
            }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Vector3 worldScale = lossyScale;
            if ((object)parentTransform != null)
            {
                parentTransform.Children.Remove(this);
            }
            parentTransform = newParent;
            if ((object)newParent != null)
            {
                newParent.Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = (object)newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }
            // No OnTransformParentChanged message is sent here, while Unity sends it to the
            // scripts of the moved object.
            World.RefreshSubtree(gameObject);
        }

        public void SetAsFirstSibling()
        {
            if ((object)parentTransform != null)
            {
                parentTransform.Children.Remove(this);
                parentTransform.Children.Insert(0, this);
            }
        }

        public void SetAsLastSibling()
        {
            if ((object)parentTransform != null)
            {
                parentTransform.Children.Remove(this);
                parentTransform.Children.Add(this);
            }
        }

        public int GetSiblingIndex()
        {
            return (object)parentTransform == null ? 0 : parentTransform.Children.IndexOf(this);
        }

        // Replaces a plain Transform in the hierarchy (used when an object becomes a UI object).
        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localScale = old.localScale;
            parentTransform = old.parentTransform;
            if ((object)parentTransform != null)
            {
                parentTransform.Children[parentTransform.Children.IndexOf(old)] = this;
            }
            Children = old.Children;
            foreach (Transform child in Children)
            {
                child.parentTransform = this;
            }
        }

        internal void DetachFromParent()
        {
            if ((object)parentTransform != null)
            {
                parentTransform.Children.Remove(this);
                parentTransform = null;
            }
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        private Vector2 size;

        public Vector2 sizeDelta
        {
            get { return size; }
            set
            {
                if (size.x == value.x && size.y == value.y)
                {
                    return;
                }
                size = value;
                World.SendToObject(gameObject, "OnRectTransformDimensionsChange");
            }
        }

        public Rect rect
        {
            // The rect is always centred, at half the size each way, and matches sizeDelta. In
            // Unity, rect depends on the pivot and the anchors, and sizeDelta is the size only
            // when the anchors meet.
            get { return new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(value, size.y) : new Vector2(size.x, value);
        }
    }
}
