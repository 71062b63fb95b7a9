// Stand-in for Unity's start-up hook: runs [RuntimeInitializeOnLoadMethod] methods of every loaded assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static partial class RuntimeInitializer
    {
        private static List<KeyValuePair<RuntimeInitializeLoadType, MethodInfo>> s_Methods;
        private static int s_AssemblyCount;

        private static readonly RuntimeInitializeLoadType[] Order =
        {
            RuntimeInitializeLoadType.SubsystemRegistration,
            RuntimeInitializeLoadType.AfterAssembliesLoaded,
            RuntimeInitializeLoadType.BeforeSplashScreen,
            RuntimeInitializeLoadType.BeforeSceneLoad,
            RuntimeInitializeLoadType.AfterSceneLoad
        };

        private static bool s_BeforeSceneRan;
        private static bool s_AfterSceneRan;

        /// <summary>Called by Player.Reset: the methods run again after it.</summary>
        public static void Rearm()
        {
            s_BeforeSceneRan = false;
            s_AfterSceneRan = false;
        }

        /// <summary>
        /// SubsystemRegistration, AfterAssembliesLoaded, BeforeSplashScreen and BeforeSceneLoad methods: at the first
        /// MonoBehaviour added or the first frame after Reset, whichever comes first (before any script's Awake).
        /// </summary>
        public static void RunBeforeScene()
        {
            if (s_BeforeSceneRan) return;
            s_BeforeSceneRan = true;
            Scan();
            for (int i = 0; i < Order.Length - 1; i++) RunKind(Order[i]);
        }

        /// <summary>AfterSceneLoad methods: at the first frame after Reset.</summary>
        public static void RunAfterScene()
        {
            RunBeforeScene();
            if (s_AfterSceneRan) return;
            s_AfterSceneRan = true;
            RunKind(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        private static void RunKind(RuntimeInitializeLoadType type)
        {
            foreach (KeyValuePair<RuntimeInitializeLoadType, MethodInfo> p in s_Methods.ToArray())
            {
                if (p.Key == type) Messages.Invoke(p.Value, null);
            }
        }

        /// <summary>Loads the assemblies the program references (recursively) and finds the methods.</summary>
        private static void Scan()
        {
            LoadReferences();
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (s_Methods != null && assemblies.Length == s_AssemblyCount) return;
            s_AssemblyCount = assemblies.Length;
            s_Methods = new List<KeyValuePair<RuntimeInitializeLoadType, MethodInfo>>();
            foreach (Assembly a in assemblies)
            {
                if (a.IsDynamic || !References(a)) continue;
                foreach (Type t in Types(a))
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                        {
                            s_Methods.Add(new KeyValuePair<RuntimeInitializeLoadType, MethodInfo>(attr.loadType, m));
                        }
                    }
                }
            }
        }

        private static bool References(Assembly a)
        {
            if (a == typeof(RuntimeInitializer).Assembly) return true;
            return a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine");
        }

        private static IEnumerable<Type> Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static readonly HashSet<string> s_Visited = new HashSet<string>();

        internal static void LoadReferences()
        {
            Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                Assembly a = queue.Dequeue();
                if (a.IsDynamic || !s_Visited.Add(a.FullName)) continue;
                foreach (AssemblyName name in a.GetReferencedAssemblies())
                {
                    if (name.Name.StartsWith("System", StringComparison.Ordinal) || name.Name.StartsWith("Microsoft", StringComparison.Ordinal) || name.Name == "netstandard" || name.Name == "mscorlib") continue;
                    if (s_Visited.Contains(name.FullName)) continue;
                    try
                    {
                        queue.Enqueue(Assembly.Load(name));
                    }
                    catch (Exception)
                    {
                        s_Visited.Add(name.FullName);
                    }
                }
            }
        }
    }
}
