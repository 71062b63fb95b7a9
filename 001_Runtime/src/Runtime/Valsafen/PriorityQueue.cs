/*
 * Keeps items in a SortedSet of (priority, item) tuples ordered by a float priority, so either end
 * can be peeked or removed. The nested comparer sorts by priority and separates equal priorities
 * by tuple identity, so the same item can sit in the set as several entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ModelLoading
{
    internal class PriorityQueue<T>
    {
        public void Enqueue(T item, float priority)
        {
            items.Add(new Tuple<float, T>(priority, item));
        }

        /// <summary>
        /// On an empty set, Max and Min give null, so every peek and dequeue needs Count() above
        /// zero first.
        /// </summary>
        public T PeekMax()
        {
            return items.Max.Item2;
        }

        public T PeekMin()
        {
            return items.Min.Item2;
        }

        public float MaxPriority()
        {
            return items.Max.Item1;
        }

        public float MinPriority()
        {
            return items.Min.Item1;
        }

        public T DequeueMax()
        {
            var entry = items.Max;
            // Removal goes through the comparer; because the entry is the same tuple object,
            // ReferenceEquals makes it compare as 0 and only that entry is removed.
            items.Remove(entry);
            return entry.Item2;
        }

        public T DequeueMin()
        {
            var entry = items.Min;
            items.Remove(entry);
            return entry.Item2;
        }

        public HashSet<T> ToSet()
        {
            var result = new HashSet<T>();
            foreach (var entry in items)
            {
                result.Add(entry.Item2);
            }
            return result;
        }

        public int Count()
        {
            return items.Count;
        }

        internal SortedSet<Tuple<float, T>> items = new SortedSet<Tuple<float, T>>(new PriorityComparer());

        private class PriorityComparer : Comparer<Tuple<float, T>>
        {
            public override int Compare(Tuple<float, T> lhs, Tuple<float, T> rhs)
            {
                var result = lhs.Item1.CompareTo(rhs.Item1);
                if (result != 0 || ReferenceEquals(lhs, rhs))
                {
                    return result;
                }
                // Equal priorities are ordered by the identity hash of each tuple, so two enqueues
                // with the same priority stay distinct entries.
                return RuntimeHelpers.GetHashCode(lhs).CompareTo(RuntimeHelpers.GetHashCode(rhs));
            }
        }
    }
}
