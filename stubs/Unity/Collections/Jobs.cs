// Stand-in of Unity.Jobs (IJobParallelFor scheduled on the thread pool) and the Unity.Collections job attributes.
using System.Threading.Tasks;

namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        internal Task m_Task;

        public bool IsCompleted => m_Task == null || m_Task.IsCompleted;

        /// <summary>Waits until the job has run.</summary>
        public void Complete() => m_Task?.Wait();

    }

    public static partial class IJobParallelForExtensions
    {
        /// <summary>Runs Execute for each index on worker threads; the handle completes when all have run.</summary>
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount) where T : struct, IJobParallelFor
        {
            // innerloopBatchCount is ignored; Unity uses it only to group indices per worker.
            return new JobHandle { m_Task = Task.Run(() => Parallel.For(0, arrayLength, i => jobData.Execute(i))) };
        }
    }
}

namespace Unity.Collections
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed partial class NativeDisableParallelForRestrictionAttribute : System.Attribute
    {
    }
}
