// Stand-in for UnityEngine's MonoBehaviour, coroutines and yield instructions: magic methods (Awake, Start,
// Update, ...) and SendMessage targets are found by name through reflection, private ones included, taking
// the most-derived declaration. The frame loop that drives them is EngineLoop.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        /// <summary>Starts the IEnumerator method of that name, passing value when the method takes a parameter.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName, value, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, Args(m, value));
            return EngineLoop.StartCoroutine(this, routine);
        }

        /// <summary>
        /// StopAllCoroutines is internal here, while Unity's is public, so game code cannot call it
        /// on this stub.
        /// </summary>
        internal void StopAllCoroutines() { foreach (Coroutine c in routines.ToList()) c.Stop(); }

        static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> declared = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

        /// <summary>The overloads (0 or 1 parameter) of the most-derived class that declares the name.</summary>
        static MethodInfo[] Declared(Type type, string name)
        {
            return declared.GetOrAdd((type, name), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == key.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
                    if (ms.Length > 0) return ms;
                }
                return new MethodInfo[0];
            });
        }

        internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
        {
            MethodInfo[] ms = Declared(type, name);
            if (ms.Length == 0) return null;
            MethodInfo one = ms.FirstOrDefault(m => m.GetParameters().Length == 1 &&
                (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            MethodInfo none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            return hasValue ? (one ?? none ?? ms[0]) : (none ?? ms[0]);
        }

        static object[] Args(MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0) return null;
            Type pt = ps[0].ParameterType;
            if (value != null && !pt.IsInstanceOfType(value) && value is IConvertible && pt.IsPrimitive)
                value = Convert.ChangeType(value, pt, System.Globalization.CultureInfo.InvariantCulture);
            if (value == null && pt.IsValueType) value = Activator.CreateInstance(pt);
            return new[] { value };
        }

        /// <summary>Calls the named method if the object has one; exceptions are logged as Unity does.</summary>
        internal static object CallMessage(MonoBehaviour mb, string name, object value, bool hasValue = true)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, value, hasValue);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, Args(m, value));
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unity's CustomYieldInstruction implements IEnumerator; this one does not, so it cannot be
    /// enumerated, and Coroutine.Ready only polls keepWaiting.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal double resumeAt;
        internal int lastFrame = -1;
        internal bool done;

        internal Coroutine() { }

        internal void Stop()
        {
            done = true;
            owner?.routines.Remove(this);
        }

        internal bool Ready()
        {
            switch (waitFor)
            {
                case WaitForSeconds _: return EngineLoop.time + 1e-6 >= resumeAt;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        /// <summary>Runs the routine to its next yield (a yielded IEnumerator runs nested).</summary>
        internal void Step()
        {
            lastFrame = EngineLoop.frameCount;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = y;
                if (y is WaitForSeconds w) resumeAt = EngineLoop.time + w.seconds;
                return;
            }
            Stop();
        }
    }

    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// Only a one-type constructor exists here; Unity's RequireComponent also takes two or three
    /// types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public readonly Type m_Type0; public RequireComponent(Type type) { m_Type0 = type; } }
    /// <summary>
    /// The tooltip text is dropped, whereas Unity's TooltipAttribute keeps it in a public tooltip
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
