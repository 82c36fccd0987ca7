// Stand-in for UnityEngine.Resources: the project's Resources folder never came with the scripts, so a
// prefab path gives a prefab asset built once (a GameObject named after the path's last segment with the
// component of that name, or the one Engine.PrefabTypes names, its fields filled, then Engine.PrefabSetup),
// and art and sound paths give blank placeholder assets named after the last segment.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), Object> assets = new Dictionary<(Type, string), Object>();
        static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        /// <summary>"Texture..." paths give a Sprite, "Sounds..." an AudioClip, others a prefab.</summary>
        public static Object Load(string path)
        {
            if (path.StartsWith("Texture")) return Asset(EngineType("UnityEngine.Sprite"), path);
            if (path.StartsWith("Sounds")) return Asset(EngineType("UnityEngine.AudioClip"), path);
            return Prefab(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            var t = typeof(T);
            if (t == typeof(Object)) return (T)Load(path);
            if (t == typeof(GameObject)) return (T)(Object)Prefab(path);
            if (typeof(Component).IsAssignableFrom(t)) return Prefab(path).GetComponent<T>();
            return (T)Asset(t, path);
        }

        /// <summary>The assets the host lists for that folder in Engine.ResourceLists (none otherwise).</summary>
        public static Object[] LoadAll(string path)
        {
            path = path.TrimEnd('/');
            if (!Engine.ResourceLists.TryGetValue(path, out var names) || names == null) return new Object[0];
            return names.Select(n => Load(path + "/" + n)).Where(o => o != null).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Completed();

        internal static bool IsAsset(GameObject go) => prefabs.ContainsValue(go);

        internal static void Reset()
        {
            foreach (var a in assets.Values) if (a != null) a.m_Destroyed = true;
            prefabs.Clear();
            assets.Clear();
            componentTypes.Clear();
        }

        static string LastSegment(string path) => path.TrimEnd('/').Split('/').Last();

        static Type EngineType(string fullName) => typeof(Object).Assembly.GetType(fullName);

        static Object Asset(Type type, string path)
        {
            if (type == null) return null;
            if (!assets.TryGetValue((type, path), out var asset) || Object.IsNull(asset))
                assets[(type, path)] = asset = Placeholder.Create(type, LastSegment(path));
            return asset;
        }

        static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out var prefab) && prefab) return prefab;
            var name = LastSegment(path);
            Type type;
            if (Engine.PrefabTypes.TryGetValue(path, out var typeName))
            {
                type = string.IsNullOrEmpty(typeName) ? null : ComponentType(typeName);
                if (type == null && !string.IsNullOrEmpty(typeName)) Debug.LogWarning($"Resources: no component type '{typeName}' for prefab '{path}'");
            }
            else type = ComponentType(name);
            prefab = new GameObject(name, (SceneData)null);
            if (type != null) prefab.AddComponent(type);
            prefabs[path] = prefab;
            Engine.Fill(prefab, false);
            Engine.PrefabSetup?.Invoke(path, prefab);
            return prefab;
        }

        /// <summary>A concrete component type with that simple (or full) name in the loaded assemblies,
        /// MonoBehaviours of the game first.</summary>
        internal static Type ComponentType(string name)
        {
            if (componentTypes.TryGetValue(name, out var found)) return found;
            var candidates = new List<Type>();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                        candidates.Add(t);
            }
            found = candidates.OrderBy(t => typeof(MonoBehaviour).IsAssignableFrom(t) ? 0 : 1)
                              .ThenBy(t => t.Assembly == typeof(Object).Assembly ? 1 : 0).FirstOrDefault();
            if (found != null) componentTypes[name] = found;
            return found;
        }
    }
}
