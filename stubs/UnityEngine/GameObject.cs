// Stand-in for UnityEngine's GameObject, Component, Behaviour and Transform: the scene hierarchy,
// active state (Awake when an object is first active, coroutines stop when it goes inactive), component
// lookup and SendMessage. Positions are plain numbers: nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject?.transform; } }

        public T GetComponent<T>() { return m_gameObject == null ? default(T) : m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject == null ? default(T) : m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject == null ? new T[0] : m_gameObject.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName) { m_gameObject?.SendMessage(methodName); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled { get { return enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool inScene = true;
        internal Func<GameObject> prefabBuilder;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineLoop.Register(this);
        }


        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfField) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, !was);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            components.Add(c);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb) EngineLoop.Added(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>The components of active objects, this one and those below it.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, found);
        }

        public void SendMessage(string methodName) { Send(methodName, null, false); }

        public void SendMessage(string methodName, object value) { Send(methodName, value, true); }

        /// <summary>Calls methodName (with no parameter, or with value) on every MonoBehaviour of this object;
        /// a missing receiver is not an error.</summary>
        void Send(string methodName, object value, bool hasValue)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
                MonoBehaviour.CallMessage(mb, methodName, value, hasValue);
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform() { }

        /// <summary>Setting the parent keeps the local position, rotation and scale.</summary>
        public Transform parent
        {
            get { return m_parent; }
            // Assigning parent in Unity keeps the world position, rotation and scale by changing
            // the local values; here the local values stay, so the object moves in world space
            // under a parent whose transform is not the identity.
            set
            {
                if (ReferenceEquals(value, m_parent)) return;
                GameObject go = gameObject;
                bool was = go.activeInHierarchy;
                m_parent?.children.Remove(this);
                m_parent = value;
                value?.children.Add(this);
                if (value != null && value.gameObject.inScene != go.inScene) EngineLoop.SetInScene(go, value.gameObject.inScene);
                if (was != go.activeInHierarchy) EngineLoop.ActiveChanged(go, !was);
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }
    }
}
