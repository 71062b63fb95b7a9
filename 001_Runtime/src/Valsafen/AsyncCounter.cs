/*
 * An integer counter whose changes all go through Interlocked, so concurrent updates are not lost.
 * Increment and Decrement return the value after the change.
 */
using System.Threading;

namespace Valsafen
{
    /// <summary>
    /// 异步计数器的简化实现
    /// </summary>
    public class AsyncCounter
    {
        private int _count;

        public int Count => _count;

        public int Increment()
        {
            return Interlocked.Increment(ref _count);
        }

        public int Decrement()
        {
            return Interlocked.Decrement(ref _count);
        }

        public void Reset()
        {
            Interlocked.Exchange(ref _count, 0);
        }
    }
}
