/*
 * Pools HashSet instances in a ConcurrentBag: the constructor pre-fills initialCapacity sets, Rent
 * takes one or creates a new set when the bag is empty, and Return clears a set before putting it
 * back.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Valsafen
{
    public class HashSetPool<T>
    {
        readonly ConcurrentBag<HashSet<T>> m_Pool;
        /// <summary>
        /// Used as the capacity of every HashSet the pool creates.
        /// </summary>
        readonly int m_DefaultStringBuilderSize;

        public HashSetPool(int initialCapacity, int defaultStringBuilderSize)
        {
            m_DefaultStringBuilderSize = defaultStringBuilderSize;
            m_Pool = new ConcurrentBag<HashSet<T>>();
            for (int i = 0; i < initialCapacity; i++)
            {
                m_Pool.Add(new HashSet<T>(m_DefaultStringBuilderSize));
            }
        }

        public HashSet<T> Rent()
        {
            if (m_Pool.TryTake(out var stringBuilder))
            {
                return stringBuilder;
            }

            return new HashSet<T>(m_DefaultStringBuilderSize);
        }

        public void Return(HashSet<T> hashSet)
        {
            hashSet.Clear();
            m_Pool.Add(hashSet);
        }
    }
}
