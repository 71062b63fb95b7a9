/*
 * Paged user result whose nested Data splits relationships into three lists: all, online and
 * same-location.
 */
using System.Collections.Generic;

namespace FriendGraph
{
    public interface IFiltedUsers : IDataRange
    {
        public interface IFiltedUsersData
        {
            IList<IUserRelationship> All { get; }
            IList<IUserRelationship> Online { get; }
            IList<IUserRelationship> SameLocation { get; }
        }

        IFiltedUsersData Data { get; }
    }
}
