// Stand-in for Unity's start-up hook: runs [RuntimeInitializeOnLoadMethod] methods of every loaded assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class RuntimeInitializer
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

        /// <summary>Loads the assemblies the program references (recursively), then calls the methods in Unity's load order.</summary>
        public static void Run()
        {
            LoadReferences();
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (s_Methods == null || assemblies.Length != s_AssemblyCount)
            {
                s_AssemblyCount = assemblies.Length;
                s_Methods = new List<KeyValuePair<RuntimeInitializeLoadType, MethodInfo>>();
                foreach (Assembly a in assemblies)
                {
                    if (!References(a)) continue;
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
            foreach (RuntimeInitializeLoadType type in Order)
            {
                foreach (KeyValuePair<RuntimeInitializeLoadType, MethodInfo> p in s_Methods)
                {
                    if (p.Key == type) Messages.Invoke(p.Value, null);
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
