// Stand-in for UnityEngine.Object: engine objects that compare equal to null once destroyed.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_NextInstanceId;
        private int m_InstanceID = -Interlocked.Increment(ref s_NextInstanceId);
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get => this is Component c && (object)c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            set
            {
                if (this is Component c && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value;
                else m_Name = value ?? "";
            }
        }

        public int GetInstanceID() => m_InstanceID;

        /// <summary>Sets up an object made without its constructor (RuntimeHelpers.GetUninitializedObject).</summary>
        internal void InitUninitialized()
        {
            if (m_InstanceID == 0) m_InstanceID = -Interlocked.Increment(ref s_NextInstanceId);
            if (m_Name == null) m_Name = "";
        }

        internal Object CloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = -Interlocked.Increment(ref s_NextInstanceId);
            copy.m_Destroyed = false;
            return copy;
        }

        public override string ToString() => IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && m_Destroyed;
        }

        internal static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x);
            bool yNull = !IsAlive(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        // Destroy: at the end of the frame (or after t seconds of game time).
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Player.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => Player.DestroyNow(obj);
        /// <summary>
        /// This has an empty body and does nothing, unlike Unity, which keeps the target's root
        /// GameObject alive when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // Instantiate: a deep copy of the hierarchy; references inside it point at the copies.
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, new Pose(position, rotation));

        // Find: objects of the scene (prefab assets are not in the scene).
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (Object o in Player.FindObjects(type, includeInactive)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Player.FindObjects(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
    }

    public partial struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
    }
}
