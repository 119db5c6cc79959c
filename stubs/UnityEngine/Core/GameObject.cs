// Stand-in for Unity's GameObject: components, active state with the life cycle it drives, Find over the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_Active = true, m_Scene, m_WasActive;
        Transform m_Transform;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            m_Name = name;
            m_Scene = !asset;
            // Every GameObject here gets a RectTransform, while Unity's constructor gives a new
            // GameObject a plain Transform.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (m_Scene)
            {
                Engine.roots.Add(m_Transform);
                Refresh();
            }
        }

        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && m_Scene && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Refresh();
        }

        // Brings the life cycle in line with activeInHierarchy for this object and its children.
        internal void Refresh()
        {
            bool now = activeInHierarchy;
            if (now != m_WasActive)
            {
                m_WasActive = now;
                foreach (var c in m_Components.ToArray())
                {
                    if (m_WasActive != now) break;
                    if (now) Engine.Activate(c); else Engine.Deactivate(c);
                }
            }
            foreach (var t in m_Transform.m_Children.ToArray()) t.gameObject.Refresh();
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (m_WasActive) Engine.Activate(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in m_Components) if (!c.m_Destroyed && c is T t) l.Add(t);
            return l.ToArray();
        }

        internal void SendMessageToBehaviours(string method)
        {
            foreach (var c in m_Components.ToArray()) if (c is MonoBehaviour b && !b.m_Destroyed) Engine.Call(b, method);
        }

        public static GameObject Find(string name)
        {
            // A name containing '/' is matched whole here, while Unity treats it as a path through
            // the hierarchy.
            foreach (var t in Engine.Hierarchy(true)) if (t.gameObject.m_Name == name) return t.gameObject;
            return null;
        }
    }
}
