using System.Text;
using System.Collections.Concurrent;
using UnityEngine;

namespace Valsafen
{
    /// <summary>
    /// Pool of StringBuilders backed by a ConcurrentBag; Rent always returns a builder, creating
    /// one when the pool is empty.
    /// </summary>
    public class StringBuilderPool
    {
        private readonly ConcurrentBag<StringBuilder> _pool;
        readonly int defaultStringBuilderSize;
        public StringBuilderPool(int initialCapacity, int defaultStringBuilderSize)
        {
            this.defaultStringBuilderSize = defaultStringBuilderSize;
            _pool = new ConcurrentBag<StringBuilder>();

            // Pre-populate the pool with some StringBuilders
            for (int i = 0; i < initialCapacity; i++)
            {
                _pool.Add(new StringBuilder(this.defaultStringBuilderSize));
            }
        }
        public StringBuilder Rent()
        {
            if (_pool.TryTake(out var stringBuilder))
            {
                return stringBuilder;
            }

            // If the pool is empty, create a new StringBuilder
            return new StringBuilder(defaultStringBuilderSize);
        }
        /// <summary>
        /// Every returned builder is kept with no upper bound, including ones not rented from this
        /// pool.
        /// </summary>
        public void Return(StringBuilder stringBuilder)
        {
            // Clear the StringBuilder before returning it to the pool
            stringBuilder.Clear();
            _pool.Add(stringBuilder);
        }
    }
}
