// Stand-in for UnityEngine.GameObject: name, tag, layer, active state (SetActive sends OnEnable/OnDisable
// through the hierarchy), components (AddComponent runs Awake/OnEnable at once on an active object) and
// Find. Every object here carries a RectTransform (a Transform with the UI rect fields), since no scene
// file says which objects are UI objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly Transform m_Transform;
        internal bool m_ActiveSelf = true;
        /// <summary>Whether Awake/OnEnable have been sent for the current active state.</summary>
        internal bool m_Notified;
        /// <summary>The scene of a root object; null for prefab assets and objects not yet placed.</summary>
        internal SceneData m_Scene;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, World.CurrentScene)
        {
            World.RefreshActive(this);
        }

        /// <summary>An object in the given scene (null: an asset or an object not yet placed) that has had no messages yet.</summary>
        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            m_Scene = scene;
            World.Objects.Add(this);
            m_Transform = new RectTransform();
            World.Attach(this, m_Transform);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public int layer { get; set; }

        public string tag
        {
            get => m_Tag;
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        /// <summary>The scene this object belongs to (its root's).</summary>
        internal SceneData SceneRef => m_Transform.m_Parent != null ? m_Transform.m_Parent.m_GameObject.SceneRef : m_Scene;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy =>
            m_ActiveSelf && (m_Transform.m_Parent != null ? m_Transform.m_Parent.m_GameObject.activeInHierarchy : m_Scene != null && m_Scene.Loaded);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            World.RefreshActive(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError($"AddComponent: '{componentType}' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(componentType, true);
            World.Attach(this, c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        /// <summary>This object's components and its descendants', depth first; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || ActiveInOwnHierarchy()) CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        bool ActiveInOwnHierarchy()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
            return true;
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> into)
        {
            foreach (var c in go.m_Components) if (c is T t) into.Add(t);
            foreach (var child in go.m_Transform.m_Children)
                if (includeInactive || child.m_GameObject.m_ActiveSelf) CollectInChildren(child.m_GameObject, includeInactive, into);
        }

        /// <summary>The first component of type T on this object or its ancestors, active objects only.</summary>
        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.ActiveInOwnHierarchy()) continue;
                var c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>The first active object in the loaded scenes with that name (or path "a/b").</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var parts = name.TrimStart('/').Split('/');
            foreach (var go in World.Objects.ToArray())
            {
                if (go.m_Destroyed || go.SceneRef == null || !go.activeInHierarchy || go.name != parts[0]) continue;
                if (parts.Length == 1) return go;
                var t = go.m_Transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        // ---- messages from the physics stand-in ----

        /// <summary>Calls the named method (0 or 1 parameter) on every MonoBehaviour of this active object.
        /// As in Unity, trigger and collision messages reach disabled behaviours too.</summary>
        internal void SendStandInMessage(string methodName, object arg)
        {
            if (m_Destroyed || !activeInHierarchy) return;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) Messages.Send(mb, methodName, arg);
        }
    }
}
