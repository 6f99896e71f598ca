// Stand-in for UnityEngine.Object: names, Unity's "fake null" after Destroy, Destroy/DestroyImmediate,
// Instantiate (a registered prefab is built again), and the scene search.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string m_name = "";

        /// <summary>A component's name is its GameObject's name.</summary>
        public string name
        {
            get { return this is Component c && c.m_gameObject != null ? c.m_gameObject.name : m_name; }
            set
            {
                if (this is Component c && c.m_gameObject != null) c.m_gameObject.name = value;
                else m_name = value ?? "";
            }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (IsNull(this) && other is Object o && IsNull(o)); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>Destroys the object at the end of the frame, or t seconds from now.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>No scenes are ever unloaded here, so every object already survives.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Builds a fresh copy of a registered prefab and activates it.</summary>
        public static Object Instantiate(Object original)
        {
            if (!(original is GameObject go) || go.prefabBuilder == null) throw new NotSupportedException("Only registered prefabs can be instantiated.");
            GameObject copy = go.prefabBuilder();
            copy.prefabBuilder = go.prefabBuilder;
            copy.name = go.name + "(Clone)";
            copy.SetActive(true);
            return copy;
        }

        /// <summary>The components of that type on active scene objects.</summary>
        public static Object[] FindSceneObjectsOfType(Type type)
        {
            Component[] found = EngineLoop.SceneObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
            Array arr = Array.CreateInstance(type, found.Length);
            Array.Copy(found, arr, found.Length);
            return (Object[])arr;
        }
    }
}
