/*
 * Joins IDatas over IUserRelationship with IDataRange and declares no members.
 */
namespace FriendGraph
{
    public interface IUsers : IDatas<IUserRelationship>, IDataRange
    {
    }
}
