// Stand-in for UnityEngine's GameObject, Component, Behaviour and Transform: the scene hierarchy,
// active state (Awake/OnEnable/OnDisable as objects become active or inactive), component lookup and
// SendMessage. Positions are plain numbers: nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject?.transform; } }

        internal virtual void ResetForClone() { destroyed = false; m_gameObject = null; }

        public Component GetComponent(Type type) { return m_gameObject?.GetComponent(type); }
        public T GetComponent<T>() { return m_gameObject == null ? default(T) : m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject == null ? new T[0] : m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject == null ? default(T) : m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject == null ? new T[0] : m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { m_gameObject?.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject?.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject?.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }

        internal virtual void OnEnabledChanged() { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool inScene = true;
        internal Func<GameObject> prefabBuilder;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineLoop.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }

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
            if (type == typeof(Transform)) return transform;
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

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, found, includeInactive);
        }

        public void SendMessage(string methodName) { Send(methodName, null, false); }

        public void SendMessage(string methodName, object value) { Send(methodName, value, true); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true); }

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

        /// <summary>Setting the parent keeps the local position, rotation and scale (SetParent(p, false)).</summary>
        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, false); }
        }

        public void SetParent(Transform value) { SetParent(value, true); }

        /// <summary>With worldPositionStays the world position and rotation are kept (not the scale).</summary>
        public void SetParent(Transform value, bool worldPositionStays)
        {
            if (ReferenceEquals(value, m_parent)) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            m_parent?.children.Remove(this);
            m_parent = value;
            value?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (value != null && value.gameObject.inScene != go.inScene) EngineLoop.SetInScene(go, value.gameObject.inScene);
            if (was != go.activeInHierarchy) EngineLoop.ActiveChanged(go, !was);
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

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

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
