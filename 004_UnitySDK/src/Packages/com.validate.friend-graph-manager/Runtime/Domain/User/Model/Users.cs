/*
 * Paged container of user relationships, with an IBusinessUser view built as a new list on each
 * read.
 */
using System;
using FriendGraph.Business;
using System.Collections.Generic;
using FriendGraph.Strategy;

namespace FriendGraph.Model
{
    [Serializable]
    public class Users : RangedDataContainer<UserRelationship, IUserRelationship>, IUsers, IBusinessUsers
	{
		List<IBusinessUser> IDatas<IBusinessUser>.Data
        {
			get
            {
				return Data.ConvertAll((a) => {
					return a as IBusinessUser;
				});
            }
        }
	}
}
