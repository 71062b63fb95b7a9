// Stand-in for UnityEngine.MonoBehaviour: script components with messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal Messages m_Messages;
        internal bool m_Awoken;
        internal bool m_EnabledState;
        internal bool m_Started;

        public MonoBehaviour()
        {
            m_Messages = Messages.For(GetType());
        }

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return Player.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine) => Player.StopCoroutines(this, c => routine != null && c.m_Routine == routine);

        public void StopCoroutine(Coroutine routine) => Player.StopCoroutines(this, c => routine != null && c == routine);


        public void StopAllCoroutines() => Player.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Player.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            Player.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName) => Player.CancelInvoke(this, methodName);
    }

    public partial class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
