// Stand-in for Object.Instantiate: copies a GameObject hierarchy with its components. The engine's own
// component classes get every instance field copied; the game's scripts get their serialized fields
// copied (deep for [Serializable] data, arrays and lists), their other fields start as their constructor
// sets them, as in Unity. References to objects inside the copied hierarchy point to the copies. The
// clone is named "<name>(Clone)" and gets Awake/OnEnable once placed, if active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Implemented by engine components that need their own copy of shared state after cloning.</summary>
    internal interface IStandInClone
    {
        void OnCloned();
    }

    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>position/rotation given: a root at that pose; parent given: under it with the original's
        /// local values; neither: a root at the original's world pose.</summary>
        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (sourceGo == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                (copy as IStandInClone)?.OnCloned();
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(sourceGo, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            foreach (var clone in map.Values)
                if (clone is IStandInClone s)
                {
                    try { s.OnCloned(); } catch (Exception e) { Debug.LogException(e); }
                }

            root.name = sourceGo.name + "(Clone)";
            var t = root.m_Transform;
            if (parent != null) t.AttachRaw(parent);
            else
            {
                root.m_Scene = World.CurrentScene;
                t.localPosition = position ?? sourceGo.m_Transform.position;
                t.localRotation = rotation ?? sourceGo.m_Transform.rotation;
            }
            World.RefreshActive(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, (SceneData)null) { tag = source.tag, layer = source.layer };
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.m_Transform.CopyLocal(source.m_Transform);
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            foreach (var c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                World.Attach(go, copy);
                map[c] = copy;
            }
            foreach (var child in source.m_Transform.m_Children)
                CopyTree(child.m_GameObject, map).m_Transform.AttachRaw(go.m_Transform);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                if (t.Assembly == Serializer.EngineAssembly)
                {
                    foreach (var f in t.GetFields(Declared)) f.SetValue(to, Shared(f.GetValue(from), map));
                }
                else
                {
                    foreach (var f in t.GetFields(Declared))
                        if (Array.IndexOf(Serializer.Fields(from.GetType()), f) >= 0)
                            f.SetValue(to, Deep(f.GetValue(from), map, 0));
                }
            }
        }

        /// <summary>Engine fields: Objects remapped, arrays and lists of Objects copied with remapping, the rest shared.</summary>
        static object Shared(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return Remap(o, map);
            if (v == null) return null;
            var element = Serializer.CollectionElement(v.GetType());
            if (element == null || !typeof(Object).IsAssignableFrom(element)) return v;
            return CopyCollection(v, element, item => Remap((Object)item, map));
        }

        /// <summary>Serialized script data: Objects remapped, [Serializable] data, arrays and lists copied.</summary>
        static object Deep(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return Remap(o, map);
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return v;
            var element = Serializer.CollectionElement(t);
            if (element != null) return CopyCollection(v, element, item => Deep(item, map, depth + 1));
            if (t.IsValueType || depth > 7 || !Serializer.IsSerializableType(t, false)) return v;
            var copy = Serializer.Create(t);
            foreach (var f in Serializer.Fields(t)) f.SetValue(copy, Deep(f.GetValue(v), map, depth + 1));
            return copy;
        }

        static Object Remap(Object o, Dictionary<Object, Object> map) =>
            !ReferenceEquals(o, null) && map.TryGetValue(o, out var clone) ? clone : o;

        static object CopyCollection(object v, Type element, Func<object, object> copyItem)
        {
            var items = (IList)v;
            if (v is Array)
            {
                var array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(copyItem(items[i]), i);
                return array;
            }
            var list = (IList)Activator.CreateInstance(v.GetType());
            foreach (var item in items) list.Add(copyItem(item));
            return list;
        }
    }
}
