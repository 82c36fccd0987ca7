// Stand-in for UnityEngine.MonoBehaviour: the base of the game's scripts, which receive messages by
// name (see Messages) and start and stop coroutines (see Scheduler).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        /// <summary>Starts the IEnumerator method of that name (any access), passing value if it takes a parameter.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = null;
            for (var t = GetType(); t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == methodName && mi.GetParameters().Length <= 1 && typeof(IEnumerator).IsAssignableFrom(mi.ReturnType)) { m = mi; break; }
            if (m == null)
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                object v = value;
                if (v == null) v = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                else if (!pt.IsInstanceOfType(v) && v is IConvertible) v = Convert.ChangeType(v, pt);
                args = new[] { v };
            }
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            return Scheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Scheduler.Stop(this, c => c.m_Root == routine);

        public void StopCoroutine(string methodName) => Scheduler.Stop(this, c => c.m_Method == methodName);

        public void StopAllCoroutines() => Scheduler.StopAll(this);
    }
}
