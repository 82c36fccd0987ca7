// Stand-in for UnityEngine.Object: name, hideFlags, a destroyed object reads as null (==, !=, bool),
// Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType and Instantiate.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID;

        string m_Name = "";
        internal int m_InstanceID = ++s_NextInstanceID;
        internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";

        public int GetInstanceID() => m_InstanceID;

        /// <summary>
        /// Gives the name alone, unlike Unity, whose ToString adds the type in brackets after the
        /// name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_InstanceID;

        /// <summary>True for a null reference and for an object that has been destroyed.</summary>
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = ++s_NextInstanceID;
            return copy;
        }

        public static void Destroy(Object obj) => World.Destroy(obj);

        public static void DontDestroyOnLoad(Object target) => World.DontDestroyOnLoad(target);

        /// <summary>The first-created active object of that type in the loaded scenes, or null.</summary>
        public static Object FindObjectOfType(Type type) => World.FindActive(type).FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object => World.FindActive(typeof(T)).Cast<T>().ToArray();

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, null, null);

        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Instantiate(original, null, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);
    }
}
