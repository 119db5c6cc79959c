// Stand-in for Unity's Transform and RectTransform: parent/children in order, local position/rotation/scale, UI size.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return m_Parent; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        internal List<Transform> Siblings { get { return m_Parent != null ? m_Parent.m_Children : gameObject.m_Scene ? Engine.roots : null; } }

        /// <summary>
        /// worldPositionStays is ignored: local values stay unchanged, while Unity, given true,
        /// recomputes them to keep the world pose.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Siblings?.Remove(this);
            m_Parent = parent;
            if (parent != null) SetScene(parent.gameObject.m_Scene);
            Siblings?.Add(this);
            gameObject.Refresh();
        }

        internal void SetScene(bool scene)
        {
            gameObject.m_Scene = scene;
            foreach (var c in m_Children) c.SetScene(scene);
        }

        public int GetSiblingIndex() { return Siblings?.IndexOf(this) ?? 0; }

        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (s == null) return;
            s.Remove(this);
            s.Insert(System.Math.Clamp(index, 0, s.Count), this);
        }

        /// <summary>
        /// Adds along the parent's axes; Unity's Translate moves along the object's own axes.
        /// </summary>
        public void Translate(Vector3 translation) { localPosition = localPosition + translation; }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }
}
