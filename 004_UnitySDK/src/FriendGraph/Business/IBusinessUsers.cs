/*
 * Joins IDatas over IBusinessUser with IDataRange and declares no members.
 */
namespace FriendGraph.Business
{
    public interface IBusinessUsers : IDatas<IBusinessUser>, IDataRange
    {
    }
}
