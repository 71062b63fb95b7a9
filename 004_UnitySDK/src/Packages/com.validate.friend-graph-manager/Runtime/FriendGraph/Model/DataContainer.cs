/*
 * Generic list holders used by the paged models. Data returns a new list cast to the interface
 * type on every read, while GetConcreteData returns the stored list itself. RangedDataContainer
 * adds a page start, a page size and a stored total, and replaces the default Total, which counts
 * the list.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using System.Collections.Generic;

namespace FriendGraph.Model
{
    [Serializable]
    public class DataContainer<T_Concrete, T_Interface> : IDatas<T_Interface>, IDatasTotal, IConcreteDatas<T_Concrete> where T_Concrete : T_Interface
    {
        public DataContainer()
        {
            data = new List<T_Concrete>();
        }

        [SerializeField]
        protected List<T_Concrete> data;

        public List<T_Interface> Data => data.ConvertAll((from) => { return (T_Interface)from; });

        /// <summary>
        /// In the base, Total counts the list: 3 stored items give 3. Its setter discards the
        /// value, so only RangedDataContainer's override keeps an assigned total.
        /// </summary>
        public virtual int Total { get => Data.Count; protected set { } }

        public List<T_Concrete> GetConcreteData()
        {
            return data;
        }

        /// <summary>
        /// Keeps the given list reference. A null list makes later Data and Total reads throw
        /// NullReferenceException.
        /// </summary>
        public void SetConcreteData(List<T_Concrete> concretes)
        {
            data = concretes;
        }
    }

    [Serializable]
    public class DataContainer<T_Concrete> : DataContainer<T_Concrete, T_Concrete>
    {
        public DataContainer() : base()
        {

        }
    }

    [Serializable]
    public class RangedDataContainer<T_Concrete, T_Interface> : DataContainer<T_Concrete, T_Interface>, IDataRange where T_Concrete : T_Interface
    {
        [SerializeField]
        protected int total;

        [SerializeField]
        protected int size;

        [SerializeField]
        protected int from;

        public new int From { get => from; protected set => from = value; }
        public new int Size { get => size; protected set => size = value; }
        public override int Total { get => total; protected set => total = value; }
    }
}
