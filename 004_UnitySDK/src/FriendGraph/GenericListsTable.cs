using System;
using System.Collections.Generic;

namespace FriendGraph
{
    /// <summary>
    /// One list per element type: FriendGraphManager's listeners grouped by the delegate interface they registered as.
    /// </summary>
    internal class GenericListsTable
    {
        private readonly Dictionary<Type, object> _lists = new Dictionary<Type, object>();

        public bool ContainsKey<T>()
        {
            return _lists.ContainsKey(typeof(T));
        }

        public void AddEntry<T>(List<T> list)
        {
            _lists[typeof(T)] = list;
        }

        /// <summary>The list kept for T; an empty one when nothing registered as T.</summary>
        public List<T> GetEntry<T>()
        {
            return _lists.TryGetValue(typeof(T), out object list) ? (List<T>)list : new List<T>();
        }

        public void Clear()
        {
            _lists.Clear();
        }
    }
}
