// Stand-in for Unity's script messages: finds Awake, Start, Update... by name, as Unity does by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal sealed partial class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();

        /// <summary>[DefaultExecutionOrder] of the type: lower runs Start/Update earlier.</summary>
        public int Order;

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;

        public static Messages For(Type type)
        {
            lock (s_Cache)
            {
                if (!s_Cache.TryGetValue(type, out Messages m))
                {
                    m = new Messages
                    {
                        Awake = Find(type, "Awake", 0),
                        OnEnable = Find(type, "OnEnable", 0),
                        Start = Find(type, "Start", 0),
                        Update = Find(type, "Update", 0),
                        LateUpdate = Find(type, "LateUpdate", 0),
                        FixedUpdate = Find(type, "FixedUpdate", 0),
                        OnDisable = Find(type, "OnDisable", 0),
                        OnDestroy = Find(type, "OnDestroy", 0),
                        OnApplicationQuit = Find(type, "OnApplicationQuit", 0),
                        OnApplicationPause = Find(type, "OnApplicationPause", 1),
                        OnApplicationFocus = Find(type, "OnApplicationFocus", 1),
                        Order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0,
                    };
                    s_Cache[type] = m;
                }
                return m;
            }
        }

        /// <summary>The most derived instance method of that name taking argCount parameters (any access).</summary>
        public static MethodInfo Find(Type type, string name, int argCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount) return m;
                }
            }
            return null;
        }

        /// <summary>Calls a message; exceptions are logged as Unity does and the frame goes on.</summary>
        public static object Invoke(MethodInfo method, object target, object[] args = null)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Player.ReportException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Player.ReportException(e);
            }
            return null;
        }

        /// <summary>Calls a message on a behaviour; a returned IEnumerator runs as a coroutine (Start, OnEnable...).</summary>
        public static void Send(MonoBehaviour target, MethodInfo method)
        {
            if (method == null) return;
            object result = Invoke(method, target);
            if (result is IEnumerator routine && method.ReturnType == typeof(IEnumerator)) Player.StartCoroutine(target, routine);
        }
    }
}
