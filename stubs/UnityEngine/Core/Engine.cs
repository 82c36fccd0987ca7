// Stand-in for the Unity player loop and the scene files, driven by the host: Frame runs one frame
// (scene activation, Start, engine ticks, physics, Update, coroutines, LateUpdate, end-of-frame
// coroutines, destroys, input), and the host supplies the scenes (SceneBuilder), prefab table and
// array lengths, and sends application events and button or animation-event calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Engine components implementing this are ticked each frame before Update while active and enabled.</summary>
    internal interface IEngineTick
    {
        void EngineTick(float deltaTime);
    }

    public static class Engine
    {
        /// <summary>Builds a scene's root objects (CreateRoot, new GameObject) when the scene of that name loads.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Prefab path -> component type name, for prefabs whose component is not named like the path's last segment.</summary>
        public static readonly Dictionary<string, string> PrefabTypes = new Dictionary<string, string>();

        /// <summary>Called with (path, prefab) after a prefab asset is built and filled.</summary>
        public static Action<string, GameObject> PrefabSetup;

        /// <summary>Resources folder path -> asset names, for Resources.LoadAll.</summary>
        public static readonly Dictionary<string, string[]> ResourceLists = new Dictionary<string, string[]>();

        /// <summary>Where Debug.Log output and scene changes ("[scene] name") go.</summary>
        public static Action<string> Log = Console.WriteLine;

        /// <summary>Fills the null serialized component and GameObject fields under root (see Filler).</summary>
        public static void Fill(GameObject root, bool sceneLookup) => Filler.Fill(root, sceneLookup);

        /// <summary>Registers the length Fill gives the array or list field of that component type (and subclasses).</summary>
        public static void SetLength(Type componentType, string field, int length) => Filler.Lengths[(componentType, field)] = length;

        /// <summary>The root objects of the loaded scenes, DontDestroyOnLoad ones included, in creation order.</summary>
        public static IEnumerable<GameObject> Roots => World.Roots();

        /// <summary>A new root object named name holding a new T, in the scene being built (Awake comes after
        /// the whole scene is built and filled) or else in the active scene (filled, then Awake at once).</summary>
        public static T CreateRoot<T>(string name) where T : Component => (T)CreateRoot(typeof(T), name);

        public static Component CreateRoot(Type componentType, string name)
        {
            var building = World.Building != null;
            var go = new GameObject(name, building ? World.Building : null);
            var c = go.AddComponent(componentType);
            if (!building)
            {
                go.m_Scene = World.Active;
                Filler.Fill(go, true);
                World.RefreshActive(go);
            }
            return c;
        }

        /// <summary>Loads the named scene at once (the first scene), as LoadSceneAsync does on a later frame.</summary>
        public static void StartScene(string name) => World.LoadScene(name, true);

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            Guard(SceneManager.ProcessPending);
            RunStarts();
            foreach (var c in World.Components.ToArray())
                if (c is IEngineTick tick && !c.m_Destroyed && c.m_GameObject.m_Notified && (!(c is Behaviour b) || b.enabled))
                    Guard(() => tick.EngineTick(Time.deltaTime));
            Guard(() => Physics2D.Simulate(Time.deltaTime));
            Broadcast("Update");
            Scheduler.RunFrame();
            Broadcast("LateUpdate");
            Scheduler.RunEndOfFrame();
            World.ProcessDestroys();
            Guard(Input.EndFrame);
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Start for every enabled behaviour on an active object that has not started yet.</summary>
        static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                bool any = false;
                foreach (var c in World.Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Started && mb.m_EnabledNotified && !mb.m_Destroyed)
                    {
                        mb.m_Started = true;
                        any = true;
                        Messages.Send(mb, "Start");
                    }
                if (!any) return;
            }
        }

        static void Broadcast(string message)
        {
            foreach (var c in World.Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Started && mb.m_EnabledNotified && !mb.m_Destroyed) Messages.Send(mb, message);
        }

        /// <summary>Sends OnApplicationPause(paused) to the behaviours of active objects.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var c in World.Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject.m_Notified) Messages.Send(mb, "OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationQuit to the behaviours of active objects, then unloads every scene.</summary>
        public static void Quit()
        {
            foreach (var c in World.Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject.m_Notified) Messages.Send(mb, "OnApplicationQuit");
            World.UnloadAll();
        }

        /// <summary>Invokes method (any access) on the most recently created component of that type name (or
        /// a subclass) on an active object, converting args to its parameter types; returns what happened.
        /// Throws InvalidOperationException / MissingMethodException when there is no such object or method.</summary>
        public static string CallOnActive(string typeName, string method, string[] args)
        {
            Component target = null;
            for (int i = World.Components.Count - 1; i >= 0 && target == null; i--)
            {
                var c = World.Components[i];
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy && NamedLike(c.GetType(), typeName)) target = c;
            }
            if (target == null) throw new InvalidOperationException($"no active object has a {typeName}");
            return Call(target, method, args);
        }

        /// <summary>Invokes method (any access) on target, as CallOnActive does.</summary>
        public static string Call(Component target, string method, string[] args)
        {
            args ??= new string[0];
            foreach (var m in Methods(target.GetType(), method))
            {
                var ps = m.GetParameters();
                if (args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.HasDefaultValue)) continue;
                var values = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                {
                    if (i < args.Length) ok = TryConvert(args[i], ps[i].ParameterType, out values[i]);
                    else values[i] = ps[i].DefaultValue;
                }
                if (!ok) continue;
                object result;
                try { result = m.Invoke(target, values); }
                catch (TargetInvocationException e)
                {
                    var inner = e.InnerException ?? e;
                    Debug.LogException(inner);
                    return $"{target.GetType().Name}.{method} on {target.name} threw {inner.GetType().Name}: {inner.Message}";
                }
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
                var text = $"called {target.GetType().Name}.{method} on {target.name}";
                return m.ReturnType == typeof(void) || result is IEnumerator ? text : $"{text} -> {result ?? "null"}";
            }
            throw new MissingMethodException($"{target.GetType().Name} has no method {method} taking ({string.Join(", ", args)})");
        }

        /// <summary>Whether t, or a base class below MonoBehaviour, has that name or full name.</summary>
        public static bool NamedLike(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (t.Name == name || t.FullName == name) return true;
            return false;
        }

        static IEnumerable<MethodInfo> Methods(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition) yield return m;
        }

        static bool TryConvert(string s, Type t, out object value)
        {
            value = null;
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string)) { value = s; return true; }
            if (t == typeof(int) && int.TryParse(s, NumberStyles.Integer, inv, out var i)) { value = i; return true; }
            if (t == typeof(long) && long.TryParse(s, NumberStyles.Integer, inv, out var l)) { value = l; return true; }
            if (t == typeof(float) && float.TryParse(s, NumberStyles.Float, inv, out var f)) { value = f; return true; }
            if (t == typeof(double) && double.TryParse(s, NumberStyles.Float, inv, out var d)) { value = d; return true; }
            if (t == typeof(bool))
            {
                if (bool.TryParse(s, out var b)) { value = b; return true; }
                if (s == "0" || s == "1") { value = s == "1"; return true; }
                return false;
            }
            if (t.IsEnum)
            {
                if (long.TryParse(s, NumberStyles.Integer, inv, out var n)) { value = Enum.ToObject(t, n); return true; }
                if (Enum.TryParse(t, s, true, out var e)) { value = e; return true; }
            }
            return false;
        }

        /// <summary>Clears everything: objects (they read as null afterwards), scenes, coroutines, time, caches,
        /// PlayerPrefs in memory, and the host's tables and callbacks (Log goes back to the console).</summary>
        public static void Reset()
        {
            World.Reset();
            Scheduler.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Time.Reset();
            StandInModules.Reset();
            Filler.Lengths.Clear();
            PrefabTypes.Clear();
            ResourceLists.Clear();
            SceneBuilder = null;
            PrefabSetup = null;
            Log = Console.WriteLine;
        }
    }
}
