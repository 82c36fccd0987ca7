// Stand-in for the engine's object registry: the loaded scenes, every GameObject and component in
// creation order, activation messages (Awake, OnEnable, OnDisable), Destroy at the end of the frame
// (OnDisable, OnDestroy) and the scene switch that LoadSceneAsync and the host ask for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A scene as the engine holds it; roots point to it, children take their root's.</summary>
    internal sealed class SceneData
    {
        internal readonly string Name;
        internal bool Loaded;
        internal SceneData(string name) { Name = name; }
    }

    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        internal static SceneData Active;
        internal static SceneData DontDestroy;
        internal static SceneData Building;

        /// <summary>Where a new GameObject goes: the scene being built, else the active scene.</summary>
        internal static SceneData CurrentScene => Building ?? Active;

        internal static void Reset()
        {
            foreach (var c in Components) c.m_Destroyed = true;
            foreach (var g in Objects) g.m_Destroyed = true;
            Objects.Clear();
            Components.Clear();
            Scenes.Clear();
            pendingDestroy.Clear();
            Building = null;
            DontDestroy = new SceneData("DontDestroyOnLoad") { Loaded = true };
            Active = new SceneData("") { Loaded = true };
            Scenes.Add(Active);
            Scenes.Add(DontDestroy);
        }

        static World() => Reset();

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            Components.Add(c);
            if (go.m_Notified) Activate(c);
        }

        // ---- activation ----

        /// <summary>Sends Awake/OnEnable or OnDisable to the objects under go whose active state changed.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now != go.m_Notified)
            {
                go.m_Notified = now;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (go.m_Notified != now) break;
                    if (now) Activate(c); else Deactivate(c);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray()) RefreshActive(child.gameObject);
        }

        static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            var mb = c as MonoBehaviour;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (mb != null)
                {
                    Messages.Send(mb, "Awake");
                    if (!c.gameObject.m_Notified || c.m_Destroyed) return;
                }
            }
            if ((c is not Behaviour b || b.enabled) && !c.m_EnabledNotified)
            {
                c.m_EnabledNotified = true;
                if (mb != null) Messages.Send(mb, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb) Scheduler.StopAll(mb);
            if (!c.m_EnabledNotified) return;
            c.m_EnabledNotified = false;
            if (c is MonoBehaviour m) Messages.Send(m, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || !b.m_Awoken || b.m_GameObject == null || !b.m_GameObject.m_Notified) return;
            if (b.enabled && !b.m_EnabledNotified)
            {
                b.m_EnabledNotified = true;
                if (b is MonoBehaviour mb) Messages.Send(mb, "OnEnable");
            }
            else if (!b.enabled && b.m_EnabledNotified)
            {
                b.m_EnabledNotified = false;
                if (b is MonoBehaviour mb) Messages.Send(mb, "OnDisable");
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead."); return; }
            var go = obj as GameObject ?? (obj as Component)?.m_GameObject;
            if (go != null && go.SceneRef == null && Resources.IsAsset(go.m_Transform.root.gameObject))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Component c) DestroyComponent(c);
            else o.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
                if (g.m_Notified)
                {
                    g.m_Notified = false;
                    foreach (var c in g.m_Components.ToArray()) Deactivate(c);
                }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb) { Scheduler.StopAll(mb); if (c.m_Awoken) Messages.Send(mb, "OnDestroy"); }
                    c.m_Destroyed = true;
                    Components.Remove(c);
                }
            var parent = go.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.m_Transform);
            foreach (var g in all) { g.m_Destroyed = true; Objects.Remove(g); }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.m_Transform.m_Children) Collect(child.gameObject, into);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_GameObject == null || c is Transform) return;
            if (c.m_EnabledNotified) Deactivate(c);
            if (c is MonoBehaviour mb) { Scheduler.StopAll(mb); if (c.m_Awoken) Messages.Send(mb, "OnDestroy"); }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
            Components.Remove(c);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (Object.IsNull(go)) return;
            if (go.m_Transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            if (go.m_Scene != null) go.m_Scene = DontDestroy;
        }

        // ---- queries ----

        /// <summary>Components (or GameObjects) of the type on active objects of the loaded scenes, in creation order.</summary>
        internal static IEnumerable<Object> FindActive(Type type)
        {
            // Results keep creation order, and code may come to rely on that order. Unity
            // documents no order for FindObjectsOfType, so that reliance holds only in this stub.
            if (type == typeof(GameObject))
                return Objects.Where(g => !g.m_Destroyed && g.activeInHierarchy).ToArray();
            return Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy).ToArray();
        }

        internal static IEnumerable<GameObject> Roots() =>
            Objects.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent == null && g.m_Scene != null && Scenes.Contains(g.m_Scene)).ToArray();

        // ---- scenes ----

        /// <summary>Unloads the other scenes (Single) and builds the named one through the host's SceneBuilder.</summary>
        internal static void LoadScene(string name, bool single)
        {
            if (single)
            {
                foreach (var root in Roots().Where(r => r.m_Scene != DontDestroy).ToArray()) DestroyNow(root);
                Scenes.RemoveAll(s => s != DontDestroy);
            }
            var scene = new SceneData(name);
            Scenes.Add(scene);
            if (single) Active = scene;
            Building = scene;
            try
            {
                Engine.SceneBuilder?.Invoke(name);
                foreach (var root in Roots().Where(r => r.m_Scene == scene).ToArray()) Filler.Fill(root, true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Building = null;
            }
            scene.Loaded = true;
            Time.LevelLoaded();
            Engine.Log?.Invoke("[scene] " + name);
            foreach (var root in Roots().Where(r => r.m_Scene == scene).ToArray()) RefreshActive(root);
        }

        internal static void UnloadAll()
        {
            foreach (var root in Roots().ToArray()) DestroyNow(root);
            Scenes.RemoveAll(s => s != DontDestroy);
        }
    }
}
