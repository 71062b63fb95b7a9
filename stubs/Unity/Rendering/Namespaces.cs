// Stand-in of Unity.Burst, UnityEngine.Profiling and Unity.Collections.LowLevel.Unsafe, named in model files' usings.
namespace Unity.Burst
{
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Method)]
    public partial class BurstCompileAttribute : System.Attribute
    {
    }
}

namespace UnityEngine.Profiling
{
    public static partial class Profiler
    {
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static partial class UnsafeUtility
    {
    }
}
