// Stand-in for UnityEngine.Component and Behaviour: what is attached to a GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        internal static Component Create(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        private static readonly Dictionary<Type, bool> s_NeedsRect = new Dictionary<Type, bool>();

        internal static bool NeedsRectTransform(Type type)
        {
            lock (s_NeedsRect)
            {
                if (!s_NeedsRect.TryGetValue(type, out bool needs))
                {
                    needs = false;
                    foreach (RequireComponent rc in type.GetCustomAttributes<RequireComponent>(true))
                    {
                        needs |= rc.m_Type0 == typeof(RectTransform) || rc.m_Type1 == typeof(RectTransform) || rc.m_Type2 == typeof(RectTransform);
                    }
                    s_NeedsRect[type] = needs;
                }
                return needs;
            }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if ((object)m_GameObject != null && !m_GameObject.m_IsAsset) Player.RefreshBehaviour(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && (object)m_GameObject != null && !m_Destroyed && m_GameObject.activeInHierarchy;
    }
}
