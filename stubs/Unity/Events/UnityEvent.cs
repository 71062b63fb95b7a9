// Stand-in for UnityEngine.Events: UnityEvent (runtime and persistent listeners) and the UnityAction delegates.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        /// <summary>Listeners wired in a prefab or scene (copied by Instantiate, targets remapped).</summary>
        internal readonly List<Delegate> m_Persistent = new List<Delegate>();
        /// <summary>Persistent listeners wired with a fixed argument (a one-parameter method), called with it.</summary>
        internal readonly List<KeyValuePair<Delegate, object>> m_PersistentWithArgument = new List<KeyValuePair<Delegate, object>>();
        /// <summary>Listeners added by AddListener.</summary>
        internal readonly List<Delegate> m_Runtime = new List<Delegate>();
        /// <summary>
        /// Runtime listeners that Instantiate copied from the original (those whose target was inside the copied
        /// hierarchy, remapped to the copy). When a script adds the same listener again (as its Awake did on the
        /// original), the copy gives way so that it is called once.
        /// </summary>
        internal readonly List<Delegate> m_Copied = new List<Delegate>();

        public void RemoveAllListeners()
        {
            m_Runtime.Clear();
            m_Copied.Clear();
        }

        /// <summary>Adds a persistent listener (what the inspector wires; the prefab loader uses it).</summary>
        internal void AddPersistent(Delegate listener) => m_Persistent.Add(listener);

        protected void AddCall(Delegate listener)
        {
            if (listener == null) return;
            int copied = m_Copied.FindIndex(d => d.Equals(listener));
            if (copied >= 0)
            {
                m_Runtime.Remove(m_Copied[copied]);
                m_Copied.RemoveAt(copied);
            }
            m_Runtime.Add(listener);
        }

        protected void RemoveCall(Delegate listener)
        {
            int i = m_Runtime.FindIndex(d => d.Equals(listener));
            if (i >= 0) m_Runtime.RemoveAt(i);
        }

        protected void InvokeCalls(params object[] args)
        {
            List<KeyValuePair<Delegate, object[]>> all = new List<KeyValuePair<Delegate, object[]>>();
            foreach (Delegate d in m_Persistent) all.Add(new KeyValuePair<Delegate, object[]>(d, args));
            foreach (KeyValuePair<Delegate, object> p in m_PersistentWithArgument) all.Add(new KeyValuePair<Delegate, object[]>(p.Key, new[] { p.Value }));
            foreach (Delegate d in m_Runtime) all.Add(new KeyValuePair<Delegate, object[]>(d, args));
            foreach (KeyValuePair<Delegate, object[]> call in all)
            {
                try
                {
                    call.Key.DynamicInvoke(call.Value);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        /// <summary>The delegate type a persistent listener of this event takes.</summary>
        internal abstract Type ListenerType { get; }

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeCalls();
        internal override Type ListenerType => typeof(UnityAction);
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeCalls(arg0);
        internal override Type ListenerType => typeof(UnityAction<T0>);
    }
}
