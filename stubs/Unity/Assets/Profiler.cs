// Stand-in for UnityEngine.Profiling: the namespace the code imports (no profiler here).
namespace UnityEngine.Profiling
{
    public static partial class Profiler
    {
    }
}
