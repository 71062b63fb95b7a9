// Stand-in for UnityEngine.ScriptableObject: data assets created by CreateInstance.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        private bool m_Enabled;

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.SendCreate();
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>Awake and OnEnable, as Unity sends them when an instance is created or loaded.</summary>
        internal void SendCreate()
        {
            Messages.Invoke(Messages.Find(GetType(), "Awake", 0), this);
            m_Enabled = true;
            Messages.Invoke(Messages.Find(GetType(), "OnEnable", 0), this);
        }

        internal void SendDestroy()
        {
            if (m_Enabled) Messages.Invoke(Messages.Find(GetType(), "OnDisable", 0), this);
            m_Enabled = false;
            Messages.Invoke(Messages.Find(GetType(), "OnDestroy", 0), this);
        }
    }
}
