/*
 * Pairs IDatas over IChat with IDataRange, adding no members of its own.
 */
namespace FriendGraph
{
    public interface IChats : IDatas<IChat>, IDataRange
    {
    }
}
