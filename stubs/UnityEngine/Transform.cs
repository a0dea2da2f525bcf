// Stand-in for Unity's Transform and RectTransform: hierarchy, sibling order, Find by path, positions and scale (no rotation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> childList = new List<Transform>();
        private Vector3 m_LocalPosition = Vector3.zero;
        private Vector3 m_LocalScale = Vector3.one;
        private Vector3 m_LocalEulerAngles = Vector3.zero;

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        /// <summary>
        /// The value is stored and returned as given but used by no position or scale, whereas in
        /// Unity eulerAngles is the world rotation and turns child positions.
        /// </summary>
        public Vector3 eulerAngles
        {
            get => m_LocalEulerAngles;
            set => m_LocalEulerAngles = value;
        }

        public Quaternion rotation
        {
            // The getter always gives the identity and the setter drops the value, unlike Unity,
            // which keeps the rotation.
            get => Quaternion.identity;
            set { }
        }

        public Vector3 lossyScale => parentValue == null ? m_LocalScale : Vector3.Scale(parentValue.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get => parentValue == null ? m_LocalPosition : parentValue.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 local) => position + Vector3.Scale(lossyScale, local);

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 scale = lossyScale;
            Vector3 d = world - position;
            return new Vector3(scale.x == 0 ? 0 : d.x / scale.x, scale.y == 0 ? 0 : d.y / scale.y, scale.z == 0 ? 0 : d.z / scale.z);
        }

        /// <summary>No rotation is kept: turning towards a target changes nothing.</summary>
        public void LookAt(Transform target, Vector3 worldUp)
        {
        }

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentValue != null)
                {
                    t = t.parentValue;
                }
                return t;
            }
        }

        public int childCount => childList.Count;

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentValue && newParent != null)
            {
                return;
            }
            Vector3 world = position;
            Vector3 worldScale = lossyScale;
            if (parentValue != null)
            {
                parentValue.childList.Remove(this);
            }
            else
            {
                Engine.UnregisterRoot(gameObject);
            }
            parentValue = newParent;
            if (newParent != null)
            {
                newParent.childList.Add(this);
            }
            else
            {
                Engine.RegisterRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
            }
            Engine.Refresh(gameObject);
        }

        public Transform GetChild(int index) => childList[index];

        /// <summary>Finds a descendant by a path of child names ("a/b"), inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.childList)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public int GetSiblingIndex() => parentValue == null ? Engine.RootIndex(gameObject) : parentValue.childList.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A root object's sibling index is left as it is here, while Unity reorders root
            // objects in the scene.
            if (parentValue == null)
            {
                return;
            }
            List<Transform> list = parentValue.childList;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => childList.ToArray().GetEnumerator();

        internal void CopyFrom(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalScale = source.m_LocalScale;
            m_LocalEulerAngles = source.m_LocalEulerAngles;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 offsetMax = this.offsetMax;
                sizeDelta = offsetMax - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 offsetMin = this.offsetMin;
                sizeDelta = value - offsetMin;
                anchoredPosition = offsetMin + Vector2.Scale(sizeDelta, pivot);
            }
        }

        /// <summary>The size: sizeDelta plus the parent's size times the anchors' span; the screen at the root.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = parentValue is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
                float w = sizeDelta.x + parentSize.x * (anchorMax.x - anchorMin.x);
                float h = sizeDelta.y + parentSize.y * (anchorMax.y - anchorMin.y);
                return new Rect(-w * pivot.x, -h * pivot.y, w, h);
            }
        }

        /// <summary>Pins the rect to one edge of its parent at the inset, with the size along that axis.</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool end = edge == Edge.Top || edge == Edge.Right;
            int axis = vertical ? 1 : 0;
            Vector2 min = anchorMin;
            Vector2 max = anchorMax;
            Vector2 size2 = sizeDelta;
            Vector2 position = anchoredPosition;
            if (axis == 0)
            {
                min.x = max.x = end ? 1 : 0;
                size2.x = size;
                position.x = end ? -inset - size * (1 - pivot.x) : inset + size * pivot.x;
            }
            else
            {
                min.y = max.y = end ? 1 : 0;
                size2.y = size;
                position.y = end ? -inset - size * (1 - pivot.y) : inset + size * pivot.y;
            }
            anchorMin = min;
            anchorMax = max;
            sizeDelta = size2;
            anchoredPosition = position;
        }

        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }
    }
}
