// Stand-in for Unity's serialization rules, shared by JsonUtility, Instantiate and the scene-data fill:
// a field is serialized when it is an instance field, public or [SerializeField], not readonly or
// [NonSerialized], of a serializable type (primitive, string, enum, UnityEngine.Object, a [Serializable]
// class or struct, or a one-dimensional array or List<T> of those). The engine's own Object classes
// (Component, MonoBehaviour, ...) add none.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        /// <summary>True for the stand-in engine's own Object-derived classes.</summary>
        internal static bool IsEngineObjectType(Type t) => t.Assembly == EngineAssembly && typeof(Object).IsAssignableFrom(t);

        /// <summary>The serialized fields of the type, base class fields first.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out var list)) return list;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            var result = new List<FieldInfo>();
            foreach (var t in chain)
            {
                if (IsEngineObjectType(t)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) result.Add(f);
            }
            return fields[type] = result.ToArray();
        }

        static bool IsSerialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && IsSerializableType(f.FieldType, true);

        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
            var element = CollectionElement(t);
            if (element != null) return allowCollection && IsSerializableType(element, false);
            if (t.IsArray || t.IsPointer || t.IsInterface || t.IsAbstract || t == typeof(object) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericTypeDefinition) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The element type of a one-dimensional array or a List&lt;T&gt;, else null.</summary>
        internal static Type CollectionElement(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        /// <summary>A new instance: through a parameterless constructor (any access) when there is one.</summary>
        internal static object Create(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static bool HasParameterlessConstructor(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
    }
}
