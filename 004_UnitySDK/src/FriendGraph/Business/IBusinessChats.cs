/*
 * Joins IDatas over IBusinessChat with IDataRange and declares no members.
 */
namespace FriendGraph.Business
{
    public interface IBusinessChats : IDatas<IBusinessChat>, IDataRange
    {
    }
}
