// Stand-in for Unity's script messages: methods such as Awake, Update or OnTriggerEnter2D are found by
// name (any access, anywhere in the class chain, cached per type) and called; an exception thrown by
// one is logged and does not stop the caller, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most derived method of that name taking no parameter or one, or null.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) { found = m; break; }
                if (found != null) break;
            }
            cache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the message on the behaviour if it has it; an IEnumerator result starts as a coroutine.</summary>
        internal static void Send(MonoBehaviour target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            Invoke(target, m, args);
        }

        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                var result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
