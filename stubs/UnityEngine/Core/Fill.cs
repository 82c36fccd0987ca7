// Stand-in for the scene and prefab files' references: fills the null serialized fields of the game's
// components. A field of a game script type (or Camera) takes an object of that type from the same root
// hierarchy, else (scene objects) from the loaded scenes; any other component or GameObject field, and
// anything not found, gets a new child object named after the field holding a new component, which is
// filled in turn (depth 4 at most). Arrays and lists get the length registered with Engine.SetLength
// (else empty), their Object elements new children "<field>[i]" or placeholder assets. Null strings
// become "" and null [Serializable] data a new instance, as Unity's serializer leaves them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Filler
    {
        const int MaxDepth = 4;
        internal static readonly Dictionary<(Type, string), int> Lengths = new Dictionary<(Type, string), int>();

        internal static void Fill(GameObject root, bool sceneLookup) => FillTree(root, root, sceneLookup, 0);

        static void FillTree(GameObject go, GameObject root, bool lookup, int depth)
        {
            var children = go.m_Transform.m_Children.ToArray();
            foreach (var c in go.m_Components.ToArray()) FillComponent(c, root, lookup, depth);
            foreach (var child in children) FillTree(child.m_GameObject, root, lookup, depth);
        }

        static void FillComponent(Component c, GameObject root, bool lookup, int depth)
        {
            if (depth > MaxDepth || c.m_Destroyed || c is Transform) return;
            foreach (var f in Serializer.Fields(c.GetType()))
            {
                var ft = f.FieldType;
                var value = f.GetValue(c);
                if (IsReference(ft))
                {
                    if (Object.IsNull(value as Object)) f.SetValue(c, Resolve(ft, f.Name, c, root, lookup, depth));
                }
                else if (Serializer.CollectionElement(ft) is Type element)
                {
                    if (value == null) f.SetValue(c, NewCollection(ft, element, Length(c.GetType(), f.Name), f.Name, c, root, lookup, depth));
                    else if (IsReference(element)) FillNullElements((IList)value, element, f.Name, c, root, lookup, depth);
                }
                else if (value == null && ft == typeof(string)) f.SetValue(c, "");
                else if (value == null && CanCreateData(ft)) f.SetValue(c, Serializer.Create(ft));
            }
        }

        static bool IsReference(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        static bool CanCreateData(Type t) =>
            !t.IsValueType && !typeof(Object).IsAssignableFrom(t) && Serializer.HasParameterlessConstructor(t);

        static int Length(Type type, string field)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (Lengths.TryGetValue((t, field), out var n)) return n;
            return 0;
        }

        /// <summary>Game script types (and Camera) are shared with objects that already exist; engine types never.</summary>
        static bool Shareable(Type t) => !Serializer.IsEngineObjectType(t) || t.FullName == "UnityEngine.Camera";

        static Object Resolve(Type type, string fieldName, Component owner, GameObject root, bool lookup, int depth)
        {
            if (type != typeof(GameObject) && type.IsAbstract) return null;
            if (type != typeof(GameObject) && Shareable(type))
            {
                var found = FindIn(root, type, owner) ?? (lookup ? FindInScenes(type, owner) : null);
                if (found != null) return found;
            }
            return NewChild(owner, fieldName, type, root, lookup, depth);
        }

        static Component FindIn(GameObject go, Type type, Component exclude)
        {
            foreach (var c in go.m_Components)
                if (type.IsInstanceOfType(c) && c != exclude && !c.m_Destroyed) return c;
            foreach (var child in go.m_Transform.m_Children)
            {
                var found = FindIn(child.m_GameObject, type, exclude);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>An object of that type in the loaded scenes (or the one being built), the owner's own scene first.</summary>
        static Component FindInScenes(Type type, Component exclude)
        {
            var scene = exclude.m_GameObject.SceneRef;
            Component other = null;
            foreach (var c in World.Components)
            {
                if (c.m_Destroyed || c == exclude || !type.IsInstanceOfType(c)) continue;
                var s = c.m_GameObject.SceneRef;
                if (s == null || !World.Scenes.Contains(s)) continue;
                if (s == scene) return c;
                other ??= c;
            }
            return other;
        }

        /// <summary>A new child of the owner's object named after the field, holding a new component of that
        /// type (or just the object, or its transform), filled before it is placed (then Awake/OnEnable if active).</summary>
        static Object NewChild(Component owner, string name, Type type, GameObject root, bool lookup, int depth)
        {
            if (type != typeof(GameObject) && type.IsAbstract) return null;
            var go = new GameObject(name, (SceneData)null);
            go.m_Transform.AttachRaw(owner.transform);
            Object result = type == typeof(GameObject) ? go
                : typeof(Transform).IsAssignableFrom(type) ? go.m_Transform
                : go.AddComponent(type);
            FillTree(go, root, lookup, depth + 1);
            World.RefreshActive(go);
            return result;
        }

        static object NewCollection(Type ft, Type element, int n, string field, Component owner, GameObject root, bool lookup, int depth)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            for (int i = 0; i < n; i++) list.Add(NewElement(element, $"{field}[{i}]", owner, root, lookup, depth));
            if (!ft.IsArray) return list;
            var array = Array.CreateInstance(element, n);
            list.CopyTo(array, 0);
            return array;
        }

        static object NewElement(Type element, string name, Component owner, GameObject root, bool lookup, int depth)
        {
            if (IsReference(element)) return NewChild(owner, name, element, root, lookup, depth);
            if (typeof(Object).IsAssignableFrom(element)) return Placeholder.Create(element, name);
            if (element == typeof(string)) return "";
            if (element.IsValueType) return Activator.CreateInstance(element);
            return CanCreateData(element) ? Serializer.Create(element) : null;
        }

        static void FillNullElements(IList items, Type element, string field, Component owner, GameObject root, bool lookup, int depth)
        {
            for (int i = 0; i < items.Count; i++)
                if (Object.IsNull(items[i] as Object)) items[i] = NewChild(owner, $"{field}[{i}]", element, root, lookup, depth);
        }
    }
}
