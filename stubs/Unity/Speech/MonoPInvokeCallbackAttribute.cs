// Stand-in for Unity's AOT.MonoPInvokeCallbackAttribute: marks methods that native code calls back (no effect under .NET).
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
