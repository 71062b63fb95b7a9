/*
 * IDatas pairs a Total with a typed List; IConcreteDatas reads and replaces a list of concrete
 * items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace FriendGraph
{
    public interface IDatas<T> : IDatasTotal
    {
        List<T> Data { get; }
    }

    public interface IConcreteDatas<T_Concrete>
    {
        List<T_Concrete> GetConcreteData();

        void SetConcreteData(List<T_Concrete> concretes);
    }
}
