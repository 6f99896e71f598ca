// Stand-in for UnityEngine.Object: names, Unity's "fake null" after Destroy, Destroy/DestroyImmediate,
// Instantiate (a registered prefab is built again; any other GameObject is cloned), and the scene searches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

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

        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (IsNull(this) && other is Object o && IsNull(o)); }

        public override int GetHashCode() { return GetInstanceID(); }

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

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>No scenes are ever unloaded here, so every object already survives.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneGameObject(go);
            if (original is Component c)
            {
                GameObject copy = CloneGameObject(c.gameObject);
                return copy.GetComponent(c.GetType());
            }
            Object clone = (Object)original.MemberwiseClone();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            Object clone = Instantiate(original);
            GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
            if (go != null) go.transform.parent = parent;
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        static GameObject CloneGameObject(GameObject original)
        {
            GameObject copy;
            if (original.prefabBuilder != null)
            {
                copy = original.prefabBuilder();
                copy.prefabBuilder = original.prefabBuilder;
                copy.name = original.name + "(Clone)";
                copy.SetActive(true);
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (Object o in map.Values.ToList())
            {
                if (!(o is Component) || o is Transform) continue;
                for (Type t = o.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.FieldType.IsValueType || f.IsInitOnly) continue;
                        if (f.GetValue(o) is Object v && map.TryGetValue(v, out Object mapped)) f.SetValue(o, mapped);
                    }
                }
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            dst.activeSelfField = false;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var cc = (Component)c.MemberwiseClone();
                cc.ResetForClone();
                dst.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.activeSelfField = child.gameObject.activeSelf;
                cg.transform.parent = dst.transform;
            }
            return dst;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineLoop.SceneObjects)
            {
                if (type.IsInstanceOfType(go)) found.Add(go);
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
    }
}
