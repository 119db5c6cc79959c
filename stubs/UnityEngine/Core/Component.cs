// Stand-in for Unity's Component, Behaviour and MonoBehaviour (coroutines; life cycle messages are called by Engine).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        // Once destroyed, a component's gameObject and transform throw, as Unity's do.
        public GameObject gameObject
        {
            get
            {
                if (m_Destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
                return m_GameObject;
            }
        }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        /// <summary>
        /// Unlike gameObject, these lookups do not check m_Destroyed on this component, so they
        /// still answer after it is destroyed, while Unity throws MissingReferenceException when a
        /// destroyed component is used this way.
        /// </summary>
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        // Called when the GameObject first becomes active in the scene, where a MonoBehaviour gets Awake.
        internal virtual void OnEngineAwake() { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour b && m_Awoken && m_GameObject != null && m_GameObject.m_WasActive)
                    Engine.Call(b, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_Destroyed)
            {
                throw new NullReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            }
            if (!gameObject.activeInHierarchy)
            {
                Engine.ReportError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartRoutine(this, routine);
        }
    }
}
