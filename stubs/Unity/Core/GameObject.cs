// Stand-in for UnityEngine.GameObject: a named node of the scene holding components.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Player.BuildingAsset, false, null) { }

        public GameObject(string name, params Type[] components) : this(name, Player.BuildingAsset, false, components) { }

        internal GameObject(string name, bool asset, bool detached, Type[] components)
        {
            m_Name = name ?? "";
            m_IsAsset = asset;
            bool rect = false;
            if (components != null) foreach (Type t in components) rect |= typeof(RectTransform).IsAssignableFrom(t) || Component.NeedsRectTransform(t);
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset && !detached) Player.AddRoot(m_Transform);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
                }
            }
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return !m_Destroyed;
            }
        }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any int is stored as the layer here, unlike Unity, which rejects a value outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as a tag here, and CompareTag only compares strings, unlike Unity,
        /// where setting or comparing a tag not defined in the project's tag list raises an error.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }

        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            // On a destroyed object this stub returns silently, unlike Unity, which throws
            // MissingReferenceException.
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            Player.RefreshActive(this);
        }

        public Component AddComponent(Type componentType)
        {
            // A destroyed object gives null here without a message, unlike Unity, which throws
            // MissingReferenceException.
            if (m_Destroyed) return null;
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent failed: '" + componentType + "' is not a component type that can be added to " + m_Name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) ConvertToRectTransform();
                return m_Transform;
            }
            if (componentType.GetCustomAttribute<DisallowMultipleComponent>(true) != null && GetComponent(componentType) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + m_Name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && GetComponent(req) == null) AddComponent(req);
                }
            }
            if (Component.NeedsRectTransform(componentType) && !(m_Transform is RectTransform)) ConvertToRectTransform();
            Component c = Component.Create(componentType);
            AttachComponent(c);
            if (!m_IsAsset)
            {
                Player.RegisterComponent(c);
                if (c is Behaviour b) Player.RefreshBehaviour(b);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        internal void ConvertToRectTransform()
        {
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            List<Transform> siblings = Player.SiblingList(old);
            if (siblings != null)
            {
                int i = siblings.IndexOf(old);
                if (i >= 0) siblings[i] = rt;
            }
            m_Components[0] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T t) return t;
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T t) results.Add(t);
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (T t in Collect<T>(includeInactive, true)) return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => new List<T>(Collect<T>(includeInactive, true)).ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in Collect<Component>(includeInactive, true))
            {
                if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            foreach (T t in Collect<T>(includeInactive, false)) return t;
            return default;
        }

        private IEnumerable<T> Collect<T>(bool includeInactive, bool down)
        {
            if (down)
            {
                Stack<Transform> stack = new Stack<Transform>();
                stack.Push(m_Transform);
                while (stack.Count > 0)
                {
                    Transform t = stack.Pop();
                    GameObject go = t.m_GameObject;
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (!c.m_Destroyed && c is T hit) yield return hit;
                    }
                    for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
                }
            }
            else
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                {
                    GameObject go = t.m_GameObject;
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (!c.m_Destroyed && c is T hit) yield return hit;
                    }
                }
            }
        }

        // Find: an active GameObject by name, or by path from a root ("Root/Child", "/Root/Child").
        public static GameObject Find(string name) => Player.FindGameObject(name);
    }
}
